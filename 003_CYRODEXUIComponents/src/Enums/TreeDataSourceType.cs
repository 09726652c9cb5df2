/*
 * Two tree data source shapes, Referential and Hierarchical; Referential is default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum TreeDataSourceType
    {
        Referential,
        Hierarchical
    }
}
