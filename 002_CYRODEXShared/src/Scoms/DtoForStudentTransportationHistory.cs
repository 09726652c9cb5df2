namespace CYRODEX.Shared.Scoms;

public class DtoForStudentTransportationHistory
{
}
