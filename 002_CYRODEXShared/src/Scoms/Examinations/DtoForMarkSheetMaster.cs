/*
 * Summary header of a mark sheet: exam and class names, school and present days, class and section
 * rank, result text, percentage and Gpa.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForMarkSheetMaster
{
    public int ExamTypeId { get; set; }
    public string ExamTypeName { get; set; }
    public string ClassName { get; set; }
    public int SchoolDays { get; set; }
    public int PresentDays { get; set; }
    public int RankClass { get; set; }
    public int RankSec { get; set; }
    public string Result { get; set; }
    public double Percentage { get; set; }
    public double Gpa { get; set; }
    public short YearId { get; set; }
}
