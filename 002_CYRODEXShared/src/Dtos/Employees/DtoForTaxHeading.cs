/*
 * Named tax heading for an organization; Required rejects a null or blank TaxHeading, and IsActive
 * starts false.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForTaxHeading
    {
        public Guid HeadingId { get; set; }
        public Guid OrgnId { get; set; }
        [Required]
        public string TaxHeading { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
