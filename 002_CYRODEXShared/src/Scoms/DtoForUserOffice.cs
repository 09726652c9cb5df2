namespace CYRODEX.Shared.Scoms;

public class DtoForUserOffice
{
}
