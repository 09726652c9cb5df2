/*
 * Chart kinds as lowercase string constants rather than an enum, so callers compare and pass plain
 * strings.
 */
namespace Allevik.Scoms.Shared.Components.Chart
{
    public static class ScomsChartType
    {
        public const string Bar = "bar";
        public const string Line = "line";
        public const string Pie = "pie";
        public const string Doughnut = "doughnut";
    }
}
