/*
 * Property bag for one student's attendance row that pairs who marked in and out with the student,
 * class, section and period ids. It holds data only and performs no checks.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForAttendance
{
    public int InBy { get; set; }
    public AttendanceStatusType Status { get; set; }
    /// <summary>
    /// InTime, OutTime and BsDate are kept as strings, so any format rule is enforced by whoever
    /// fills or reads them.
    /// </summary>
    public string InTime { get; set; }
    public int OutBy { get; set; }
    public string OutTime { get; set; }
    public int StudentID { get; set; }
    public int AttendanceId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string RollNo { get; set; }
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public bool IsClassTeacher { get; set; }
    public int ClassId { get; set; }
    public string ClassName { get; set; }
    public int SectionId { get; set; }
    public string SectionName { get; set; }
    public string Heading { get; set; }
    public int GroupID { get; set; }
    public string BsDate { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string Remarks { get; set; }
    public int MonthId { get; set; }
}
