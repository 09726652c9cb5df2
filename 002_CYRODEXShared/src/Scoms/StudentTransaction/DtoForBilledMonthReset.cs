/*
 * One row for a billed-month reset: type, level, month, class, section and student ids, with
 * status, month name, heading, student name and roll number as text.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForBilledMonthReset
{
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public string Status { get; set; }
    public int MonthID { get; set; }
    public string MonthName { get; set; }
    public string Heading { get; set; }
    public int ClassId { get; set; }
    public int SectionID { get; set; }
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public string RollNo { get; set; }
}
