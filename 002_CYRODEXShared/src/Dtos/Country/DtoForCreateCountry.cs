/*
 * Create request for a country; StringLength caps CountryName at 200 and Code at 2 characters, and
 * lets null pass.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Country
{
    public class DtoForCreateCountry
    {
        public int Id { get; set; }
        [StringLength (200)]
        public string CountryName { get; set; }
        [StringLength (2)]
        public string Code { get; set; }
    }
}
