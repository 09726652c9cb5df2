namespace CYRODEX.Shared.Scoms;

public class DtoForBulkStudentImport
{
}
