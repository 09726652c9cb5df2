namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTrendingBookCategories
{
}
