/*
 * Wraps a list of student import rows, and that list starts empty rather than null.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBulkStudentImport
{
    public List<DtoForStudentImport> Students { get; set; } = new();
}
