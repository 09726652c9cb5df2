/*
 * One subject summary line: subject id and name, a decimal total and result text.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForShortEvaluation
{
    public int SubjectId { get; set; }
    public string SubjectName { get; set; }
    public decimal Total { get; set; }
    public string Result { get; set; }
}
