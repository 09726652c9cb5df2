namespace CYRODEX.Shared.Scoms;

public class DtoForYear
{
}
