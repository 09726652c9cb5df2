namespace CYRODEX.Shared.Scoms;

public class DtoForNationality
{
}
