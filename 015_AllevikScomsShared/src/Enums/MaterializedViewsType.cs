/*
 * Two kinds of materialized view: Daily (0) or Monthly (1).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum MaterializedViewsType
    {
        Daily,
        Monthly
    }
}
