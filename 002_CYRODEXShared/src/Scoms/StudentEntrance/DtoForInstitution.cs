namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class DtoForInstitution
{
}
