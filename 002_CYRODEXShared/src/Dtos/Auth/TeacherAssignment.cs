/*
 * Links a staff member to a subject for one DayId and PeriodId, with from and to times as strings,
 * class-teacher and parent-communication flags, and subject and staff display names.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class TeacherAssignment
{
    public int Id { get; set; }
    public int SubjectId { get; set; }
    public int StaffId { get; set; }
    public string FromTime { get; set; }
    public string ToTime { get; set; }
    public int DayId { get; set; }
    public int PeriodId { get; set; }
    public bool IsClassTeacher { get; set; }
    public bool ParentCommunication { get; set; }
    public string SubjectName { get; set; }
    public string StaffName { get; set; }
}
