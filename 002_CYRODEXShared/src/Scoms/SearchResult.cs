namespace CYRODEX.Shared.Scoms;

public class SearchResult
{
}
