/*
 * Header of an issue document, holding its detail lines in IssueDetails. It also carries
 * reference, type, department, student, class, office and year ids, the total and cash amounts,
 * and posting state.
 */
using CYRODEX.Shared.Enum;
using System.Collections.Generic;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForIssueMasters : Tenant.ClientTenant
    {
        public int MasterId { get; set; }
        public string? RefNo { get; set; }
        /// <summary>
        /// The issue type reuses the PurchaseType enum rather than having its own.
        /// </summary>
        public PurchaseType IssueType { get; set; }
        public string? SaveDate { get; set; }
        public short DepartmentId { get; set; }
        public int StudentId { get; set; }
        public decimal Amount { get; set; }
        public string? Remarks { get; set; }
        public bool Posted { get; set; }
        public int VoucherId { get; set; }
        public string? Name { get; set; }
        public short ClassId { get; set; }
        public short IOfficeId { get; set; }
        public short VOfficeId {  get; set; }
        public short FYearId {  get; set; }
        public decimal CashAmount { get; set; }
        /// <summary>
        /// Starts as an empty list so lines can be added without a null check, though the nullable
        /// type still allows null to be assigned.
        /// </summary>
        public List<DtoForIssueDetails>? IssueDetails { get; set; } = new List<DtoForIssueDetails>();
        public int LastUpdatedBy { get; set; }
    }
}
