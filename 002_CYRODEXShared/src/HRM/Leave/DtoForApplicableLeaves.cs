/*
 * Shows one leave type's balance, applicable and used days, and validity dates as text; Balance is
 * stored on its own, so nothing keeps it equal to ApplicableDays minus UsedDays.
 */
namespace CYRODEX.Shared.HRM.Leave;

public class DtoForApplicableLeaves
{
    public int TypeId { get; set; }
    public int Balance { get; set; }
    public string LeaveType { get; set; }
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public string Applicable { get; set; }
    public int ApplicableDays { get; set; }
    public int UsedDays { get; set; }
}
