namespace CYRODEX.Shared.Scoms;

public class DtoForEvaluationDash
{
    public int MasterId { get; set; }
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public bool IsIssued { get; set; }
    public bool IsPublished { get; set; }
    public int ParentId { get; set; }
    public string ParentName { get; set; }
}
