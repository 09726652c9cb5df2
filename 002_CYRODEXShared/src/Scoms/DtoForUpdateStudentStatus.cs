namespace CYRODEX.Shared.Scoms;

public class DtoForUpdateStudentStatus
{
}
