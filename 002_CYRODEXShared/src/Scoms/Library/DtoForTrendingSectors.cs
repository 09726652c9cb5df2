namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTrendingSectors
{
}
