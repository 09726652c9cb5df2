
/*
 * Show data as a Grid (0) or a Graph (1).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum ViewType
    {
        Grid,
        Graph
    }
}
