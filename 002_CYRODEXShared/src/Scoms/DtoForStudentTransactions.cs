/*
 * One ledger row for a student: running balance, debit and credit amounts, discount, account and
 * month, reference fields, posting state, transaction type and target, and an attached intimation.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentTransactions
{
    /// <summary>
    /// Balance, DrAmount, CrAmount, Discount and TransactionAmount are decimals, so sums of them
    /// avoid binary floating-point rounding.
    /// </summary>
    public decimal Balance { get; set; }
    public string SaveDate { get; set; }
    public string AccountName { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public decimal Discount { get; set; }
    public string Remarks { get; set; }
    public string Ref { get; set; }
    public string RefNo { get; set; }
    public string MonthName { get; set; }
    public string Key { get; set; }
    public int Id { get; set; }
    public int MasterId { get; set; }
    public int ClassId { get; set; }
    public bool Posted { get; set; }
    public string TransactionType { get; set; }
    /// <summary>
    /// An enum value, which is the enum's zero value when the sender leaves it unset.
    /// </summary>
    public CYRODEX.Shared.Enum.IntimationType IntimationType { get; set; }
    public string Particulars { get; set; }
    public string TransactionTo { get; set; }
    public decimal TransactionAmount { get; set; }
    public bool IsMiscBill { get; set; }
    /// <summary>
    /// FunctionName, Function, Method and Icon are plain strings that this class does not
    /// interpret.
    /// </summary>
    public string FunctionName { get; set; }
    public string Function { get; set; }
    public string Method { get; set; }
    public string Icon { get; set; }
    public DtoForIntimationInfo Intimation { get; set; }
}
