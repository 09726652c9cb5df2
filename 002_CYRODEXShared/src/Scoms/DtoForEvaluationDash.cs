namespace CYRODEX.Shared.Scoms;

public class DtoForEvaluationDash
{
    public int MasterId { get; set; }
    public int StudentId { get; set; }
    public string StudentName { get; set; }
}
