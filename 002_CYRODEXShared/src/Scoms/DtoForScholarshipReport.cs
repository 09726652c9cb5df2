/*
 * One report row per student and account head, giving class, section, group, roll number, rate,
 * and the discount both as a percent and as an amount.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForScholarshipReport
{
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string Group { get; set; }
    public short RollNo { get; set; }
    public string AccountHead { get; set; }
    public decimal Rate { get; set; }
    public decimal DiscountPercent { get; set; }
    public decimal DiscountAmount { get; set; }
    
}
