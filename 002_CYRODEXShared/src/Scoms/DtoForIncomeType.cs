/*
 * Income type definition with an account link and an amount. It also carries flags for monthly,
 * taxable and discount income, an intimation period, a type enum and audit fields.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForIncomeType
{
    public bool IsMonthNeed { get; set; }
    public int Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Id is an int and IncomeTypeId a short; they are separate fields, and nothing here relates
    /// one to the other.
    /// </summary>
    public short IncomeTypeId { get; set; }
    public string AccountName { get; set; }
    public string Year { get; set; }
    public string ClassName { get; set; }
    public string MonthName { get; set; }
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public int ClassID { get; set; }
    public decimal Amount { get; set; }
    public int StudentId { get; set; }
    public short AccountId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public bool IsActive { get; set; }
    public bool IsTaxable { get; set; }
    public bool IsDiscountIncome { get; set; }
    public IntimationPeriod Period { get; set; }
    public IncomeType Type { get; set; }
    /// <summary>
    /// A plain string property that holds no enum value.
    /// </summary>
    public string None { get; set; }
    public int CreatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
}
