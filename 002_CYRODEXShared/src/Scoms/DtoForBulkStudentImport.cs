namespace CYRODEX.Shared.Scoms;

public class DtoForBulkStudentImport
{
    public string Students { get; set; }
}
