/*
 * Pairs a per-student attendance list with present and absent totals per class and section; both
 * lists start null, so readers must check them before use.
 */
using CYRODEX.Shared.Enum;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentAttendanceMatrix
{
    public List<DtoForStudentAttendanceStatus>? StudentInfoes { get; set; }
    public List<AttendanceMatrix>? Matrix { get; set; }
}

public class AttendanceMatrix
{
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public string? ClassName { get; set; }
    public int TotalPresents { get; set; }
    public int TotalAbsents { get; set; }
}
