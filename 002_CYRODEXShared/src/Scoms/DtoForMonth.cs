namespace CYRODEX.Shared.Scoms;

public class DtoForMonth
{
}
