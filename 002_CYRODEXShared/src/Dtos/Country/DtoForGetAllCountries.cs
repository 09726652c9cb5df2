/*
 * Country row as returned in the full list: id, name and code.
 */
namespace CYRODEX.Shared.Dtos.Country
{
    public class DtoForGetAllCountries
    {
        public int Id { get; set; }
        public string CountryName { get; set; }
        public string Code { get; set; }
    }
}
