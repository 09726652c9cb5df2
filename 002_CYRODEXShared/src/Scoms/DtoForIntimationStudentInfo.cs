namespace CYRODEX.Shared.Scoms;

/// <summary>
/// One student's part of an intimation: the amount in words and the invoice or receipt header.
/// </summary>
public class DtoForIntimationStudentInfo
{
    public int StudentId { get; set; }
    public string InWords { get; set; }
    public DtoForIntimationMaster IntimationMaster { get; set; }
}
