namespace CYRODEX.Shared.Scoms;

public class DtoForStudentUpgrade
{
    public int StudentId { get; set; }
    public string FromStudentClass { get; set; }
    public string ToStudentClass { get; set; }
}
