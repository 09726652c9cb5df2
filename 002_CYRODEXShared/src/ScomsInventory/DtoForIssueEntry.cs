/*
 * Carries one issue entry for a tenant, with tenant fields inherited from ClientTenant. The master
 * part holds the reference, save date, department, student, amounts and audit fields. The lines of
 * the entry go in IssueDetails.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForIssueEntry : ClientTenant
    {
        public int MasterId { get; set; }
        public string? RefNo { get; set; }
        public string? SaveDate { get; set; }

        public short DepartmentId { get; set; }

        public int StudentId { get; set; }
        public decimal Amount { get; set; }
        public string? Remarks { get; set; }
        public int CreatedBy { get; set; }
        public int ModifiedBy { get; set; }
        public int UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        public int AssetsId { get; set; }
        public int ExpensesId { get; set; }
        public short IncomeId { get; set; }
        public PurchaseType PurchaseType { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add lines without a null check.
        /// </summary>
        public List<DtoForIssueDetails> IssueDetails { get; set; } = new List<DtoForIssueDetails>();
        public short ClassId { get; set; }
        public short IOfficeId { get; set; }
        public short VOfficeId { get; set; }
        /// <summary>
        /// Defaults to zero when no cash part is set.
        /// </summary>
        public decimal CashAmount { get; set; } = 0;
    }
}
