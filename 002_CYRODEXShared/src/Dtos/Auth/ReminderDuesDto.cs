/*
 * A dues reminder row for one student: name, class, section and roll number, father's name, the
 * amount due, a note, and who created it and when.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class ReminderDuesDto
{
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public int RollNo { get; set; }
    /// <summary>
    /// Dues is a double, unlike the decimal amounts used by the accounting DTOs.
    /// </summary>
    public double Dues { get; set; }
    public string FatherName { get; set; }
    public string Note { get; set; }
    public string CreatedDate { get; set; }
    public string CreatedBy { get; set; }
}
