/*
 * One day-book line for an office. It holds credit, debit, discount, total and balance amounts
 * alongside the student and user it concerns.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForDayBook
{
    public string SaveDate { get; set; }
    /// <summary>
    /// Amounts are decimals, so sums stay exact. Nothing here ties Total or Balance to CrAmount,
    /// DrAmount or Discount, so those values must be consistent where they are set.
    /// </summary>
    public decimal CrAmount { get; set; }
    public string Key { get; set; }
    public int UserId { get; set; }
    public string Ref { get; set; }
    public decimal DrAmount { get; set; }
    public decimal Discount { get; set; }
    public int OfficeId { get; set; }
    public string Heading { get; set; }
    public string RefNo { get; set; }
    public decimal Total { get; set; }
    public int MasterId { get; set; }
    public int ClassId { get; set; }
    public int StudentId { get; set; }
    public string UserName { get; set; }
    public string Ledger { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string RollNo { get; set; }
    public string Status { get; set; }
    public decimal Balance { get; set; }
    public string Remarks { get; set; }
}
