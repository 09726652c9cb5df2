/*
 * Per-student deposit totals with parent contact: deposited, withdrawn and balance amounts, all
 * plain values that this class does not compute.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForStudentDepositSummery
{
    public string StudentName { get; set; }
    public string ParentName { get; set; }
    public string ParentMobileNo { get; set; }
    public decimal DepositAmount { get; set; }
    public decimal WithdrawAmount { get; set; }
    public decimal Balance { get; set; }
}
