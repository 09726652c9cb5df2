/*
 * One student's board result in one subject: theory and practical marks, Gpa and grade, absent and
 * failed flags, and roll, symbol and registration numbers, all three as strings.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForBoardStudentMark
{
    public bool Absent { get; set; }
    public decimal TheoryMark { get; set; }
    public decimal Gpa { get; set; }
    public decimal PracticalMark { get; set; }
    public string Grade { get; set; }
    public bool IsFailed { get; set; }
    /// <summary>
    /// RollNo is a string here, whereas BirthdayDto and ReminderDuesDto hold it as a number.
    /// </summary>
    public string RollNo { get; set; }
    public int StudentId { get; set; }
    public int SubjectId { get; set; }
    public string StudentName { get; set; }
    public string BoardSymbolNo { get; set; }
    public string BoardRegNo { get; set; }
}
