/*
 * Holds one tax setting tied to a fiscal year, with audit fields recording who created and updated
 * it.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Tax
{
    public class DtoForTaxConfiguration
    {
        public int TaxId { get; set; }
        public int FiscalYearId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The bounds are inclusive: 0 and 100 pass validation, while 120 or -1 fail.
        /// </summary>
        [Range(0, 100)]
        public double Value { get; set; }
        public string Descriptions { get; set; }
        public bool Status { get; set; }
        public TaxType Type { get; set; }
        public DateTime CreatedOn { get; set; }
        public int CreatedBy { get; set; }
        public DateTime UpdatedOn { get; set; }
        public int UpdatedBy { get; set; }
    }
}
