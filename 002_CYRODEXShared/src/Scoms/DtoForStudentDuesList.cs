/*
 * Holds one row of a student dues list: the student's class, section and group names, office,
 * balance and status, roll number, active flag as text, and parent contact.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentDuesList
{
    public int StudentId { get; set; }
    public short ClassId { get; set; }
    public string? Name { get; set; }
    public string? ClassName { get; set; }
    public string? SectionName { get; set; }
    public string? GroupType { get; set; }
    public short OfficeId { get; set; }
    public double Balance { get; set; } = 0;
    public string? Status { get; set; }
    public short RollNo { get; set; }
    public string IsActive { get; set; }
    public string? ParentName { get; set; }
    public string? ParentPhoneNo { get; set; }
}
