/*
 * One period row of a weekly timetable that holds a separate TeacherAssignment list for each day
 * from Sun to Sat.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForTeacherSchedule
{
    public string Period { get; set; }
    public int PeriodId { get; set; }
    /// <summary>
    /// Each day list is null until assigned, so readers check it before iterating.
    /// </summary>
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Sun { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Mon { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Tue { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Wed { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Thu { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Fri { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.TeacherAssignment> Sat { get; set; }
}
