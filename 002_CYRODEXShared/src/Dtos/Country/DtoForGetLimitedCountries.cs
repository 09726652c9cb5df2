/*
 * Reduced country shape carrying only the id and the name.
 */
namespace CYRODEX.Shared.Dtos.Country
{
    public class DtoForGetLimitedCountries
    {
        public int Id { get; set; }
        public string CountryName { get; set; }
    }
}
