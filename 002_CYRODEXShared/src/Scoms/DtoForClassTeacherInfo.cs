/*
 * Assigns a staff member as class teacher for a class and section, along with display names and an
 * email.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForClassTeacherInfo
{
    public short ClassId { get; set; }
    public short StaffId { get; set; }
    public short SectionId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string ClassTeacher { get; set; }
    public string Email { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
}
