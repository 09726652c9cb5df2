/*
 * Single country looked up by id, with its name and code.
 */
namespace CYRODEX.Shared.Dtos.Country
{
    public class DtoForGetCountryById
    {
        public int Id { get; set; }
        public string CountryName { get; set; }
        public string Code { get; set; }
    }
}
