/*
 * Names two aggregation modes, Sum and Average; Sum is the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum AggregateType
    {
        Sum,
        Average
    }
}
