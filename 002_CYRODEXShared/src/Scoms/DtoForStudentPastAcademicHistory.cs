/*
 * Records one past academic result of a student: level, board, marks, percentage, division, year,
 * registration and symbol numbers, whether it is graded by Gpa, and the institution attended.
 */
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentPastAcademicHistory
{
    public int RecNo { get; set; }
    public int StudentId { get; set; }
    public string? ALevel { get; set; }
    public short Iid { get; set; }
    public string? Board { get; set; }
    public float TotalMarks { get; set; }
    public float Percentage { get; set; }
    public string? Division { get; set; }
    public string? Year { get; set; }
    public string? RegNo { get; set; }
    public string? SymbolNo { get; set; }
    public bool IsGpa { get; set; }
    public string? TenantId { get; set; }
    /// <summary>
    /// Starts as a new DtoForInstitution, so a fresh record has an institution object ready to fill
    /// in.
    /// </summary>
    public DtoForInstitution AcademicInstitution { get; set; } = new();
    public bool IsActive { get; set; }
    public int AYearId { get; set; }
}
