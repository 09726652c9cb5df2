/*
 * Input for recording a fee payment from a student, covering amounts, payer, payment channel and
 * cheque details.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForFeeReceivedTransaction
{
    public int StudentId { get; set; }
    /// <summary>
    /// YearId, OfficeId, ClassId and UserId are shorts and cap at 32767, while VOfficeId and
    /// IOfficeId are ints.
    /// </summary>
    public short YearId { get; set; }
    public string StudentName { get; set; }
    public int ConcessionId { get; set; }
    public short OfficeId { get; set; }
    public int VOfficeId { get; set; }
    public int IOfficeId { get; set; }
    public short ClassId { get; set; }
    public short UserId { get; set; }
    /// <summary>
    /// A string login id kept apart from the numeric UserId.
    /// </summary>
    public string LoginUserId { get; set; }
    public string PaidBy { get; set; }
    public string Remarks { get; set; }
    public decimal Rebeat { get; set; }
    public decimal ReceivedAmount { get; set; }
    public int ReceivedThrough { get; set; }
    public string UserName { get; set; }
    public string ChequeDate { get; set; }
    public string ChequeNo { get; set; }
    public string BranchName { get; set; }
    public string CashHead { get; set; }
    public int BkashInfoId { get; set; }
}
