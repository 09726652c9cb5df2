/*
 * Gathers what starting a payment needs: fee received accounts, a short parent profile, remark
 * rules, and a payment calculation with its unpaid accounts. Every member except RemarkRules
 * starts as a new object or an empty list, so only RemarkRules can be null on a fresh instance.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Rules;

namespace CYRODEX.Shared.Scoms;

public class DtoForScomsPaymentInitialization
{
    public List<DtoForFeeReceivedAccount> FeeReceivedAccount { get; set; } = new();
    public DtoForParentShortProfile ParentProfile { get; set; } = new();
    public List<DtoForRule> RemarkRules { get; set; }
    public DtoForPaymentCalculation PaymentCalculation{ get; set; } = new();
}

public class DtoForPaymentCalculation
{
    public decimal DuesAmount { get; set; }
    public decimal Rebeat { get; set; }
    public decimal PayableAmount { get; set; }
    public string Remarks { get; set; }
    public List<DtoForUnPaidAccount> UnPaidAccounts { get; set; } = new();
    public int ClassId { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public int StudentId { get; set; }
}

public class DtoForUnPaidAccount
{
    public int DetailId { get; set; }
    public int MonthId { get; set; }
    public string MonthName { get; set; }
    public string AccountName { get; set; }
    public int IncomeTypeId { get; set; }
    public decimal Balance { get; set; }
    public bool RebeatApplicable { get; set; }
    /// <summary>
    /// The full name ties the type to the enum in CYRODEX.Shared.Enum, whatever else is in scope.
    /// </summary>
    public CYRODEX.Shared.Enum.PaymentStatus PaymentStatus { get; set; }
}
