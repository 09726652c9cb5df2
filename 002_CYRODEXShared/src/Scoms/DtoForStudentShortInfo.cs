/*
 * Holds a student's id, active flag as text, full name and class name.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentShortInfo
{
    public int StudentId { get; set; }
    public string? IsActive { get; set; }
    public string? FullName { get; set; }
    public string? ClassName { get; set; }
}
