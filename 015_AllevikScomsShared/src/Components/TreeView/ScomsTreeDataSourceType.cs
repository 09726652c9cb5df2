/*
 * How tree view data is given: Referential (0) or Hierarchical (1).
 */
namespace Allevik.Scoms.Shared.Components.TreeView
{
    public enum ScomsTreeDataSourceType
    {
        Referential,
        Hierarchical
    }
}
