/*
 * Assigns a staff member a subject for a class, section, day and period, with times, class-teacher
 * and ParentCommunication flags, and office and year ids.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForTeacherSubject
{
    public int Id { get; set; }
    public short SubjectId { get; set; }
    public string SubjectName { get; set; }
    public short StaffId { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string PeriodName { get; set; }
    /// <summary>
    /// FromTime and ToTime are strings, and no time format is checked here.
    /// </summary>
    public string FromTime { get; set; }
    public string ToTime { get; set; }
    /// <summary>
    /// DayId and PeriodId are enums, so when unset they hold the enum's zero value.
    /// </summary>
    public CYRODEX.Shared.Enum.Days DayId { get; set; }
    public CYRODEX.Shared.Enum.ClassPeriods PeriodId { get; set; }
    public bool IsClassTeacher { get; set; }
    public bool ParentCommunication { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int AyearId { get; set; }
}
