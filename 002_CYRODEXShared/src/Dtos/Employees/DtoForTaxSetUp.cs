/*
 * One tax rule under a heading for a year and fiscal year, with minimum and maximum caps for
 * single and married cases and a TaxValue flagged by IsPercent. TaxHeading and FiscalStatus travel
 * with the rule for display.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForTaxSetUp
    {
        public Guid TSId { get; set; }
        public Guid OrgnId { get; set; }
        [Required]
        public Guid HeadingId { get; set; }
        [Required]
        public int YearId { get; set; }
        [Required]
        public int FYId { get; set; }
        /// <summary>
        /// Required cannot fail on these non-nullable numbers and Guids, so an omitted cap reads as
        /// 0 and passes; no attribute checks that each Min is at most its Max.
        /// </summary>
        [Required]
        public double CapForSingleMin { get; set; }
        [Required]
        public double CapForSingleMax { get; set; }
        [Required]
        public double CapForMarriedMin { get; set; }
        [Required]
        public double CapForMarriedMax { get; set; }
        public bool IsPercent { get; set; }
        [Required]
        public double TaxValue { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string TaxHeading {  get; set; }
        public bool FiscalStatus { get; set; }
    }
}
