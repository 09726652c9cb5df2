/*
 * Holds one student's attendance record: identity, class and section, in and out times, a present
 * flag alongside a typed status, and parent contact details.
 */
using CYRODEX.Shared.Enum;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentAttendanceStatus
{
    public int AttendanceId { get; set; }
    public int StudentId { get; set; }
    public string? StudentName { get; set; }
    public string? ClassName { get; set; }
    /// <summary>
    /// InTime and OutTime are declared non-nullable but have no initial value, so a new instance
    /// holds null here until they are set.
    /// </summary>
    public string InTime { get; set; }
    public string OutTime { get; set; }
    public short RollNo { get; set; }
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    /// <summary>
    /// IsPresent and Status are stored independently, and nothing here keeps them consistent.
    /// </summary>
    public bool IsPresent { get; set; }
    public string? SectionName { get; set; }
    public AttendanceStatusType Status { get; set; }
    public string? ParentName { get; set; }
    public string? MobileNo { get; set; }
}
