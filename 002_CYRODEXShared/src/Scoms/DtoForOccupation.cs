namespace CYRODEX.Shared.Scoms;

public class DtoForOccupation
{
}
