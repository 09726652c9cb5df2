/*
 * Carries a student's current class placement and the target placement for moving up.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentUpgrade
{
    public int StudentId { get; set; }
    public CYRODEX.Shared.Scoms.FromStudentClass FromStudentClass { get; set; }
    public CYRODEX.Shared.Scoms.DtoForStudentDetail ToStudentClass { get; set; }
}
