/*
 * Carries one staff member's fund or allowance entry from a form: the account, the amount, the
 * IsPc flag, and the user and date of the change.
 */
namespace CYRODEX.Shared.HRM;

public class FundAllowFormDto
{
    public bool IsPc { get; set; }
    public double AValue { get; set; }
    /// <summary>
    /// Applicable is a bool here but a string in DtoForStaffFA.
    /// </summary>
    public bool Applicable { get; set; }
    public string Type { get; set; }
    public CYRODEX.Shared.Enum.FundAllowTypes AllowTypes { get; set; }
    public int AccountId { get; set; }
    public int mUserId { get; set; }
    public DateTime mDate { get; set; }
    public string AccountNo { get; set; }
    public int StaffId { get; set; }
    public string StaffName { get; set; }
    public string PositionName { get; set; }
}
