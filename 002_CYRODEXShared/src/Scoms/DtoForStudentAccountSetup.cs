/*
 * Carries one student's fee-account line for an income type in an academic year and office, with
 * its rate, applicability and discount amounts.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentAccountSetup
{
    public int Id { get; set; }
    public int StudentId { get; set; }
    public short IncomeTypeId { get; set; }
    public short AyearId { get; set; }
    public short OfficeId { get; set; }
    public string? AccountName { get; set; }
    public string? Period { get; set; }
    public decimal Rate { get; set; }
    public bool Applicable { get; set; }
    /// <summary>
    /// DiscountPercent and Discount are separate fields, and nothing here derives one from the
    /// other.
    /// </summary>
    public decimal DiscountPercent { get; set; }
    public decimal BondAmount { get; set; }
    public decimal Discount { get; set; }
    public decimal ExtraPlus { get; set; }
    public string? Remarks { get; set; }
}
