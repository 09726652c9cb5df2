namespace CYRODEX.UI.Components.Enums
{
    /// <summary>
    /// Constants representing chart types.
    /// </summary>
    public static class ChartType
    {
        /// <summary>
        /// Represents a bar chart.
        /// </summary>
        public const string Bar = "bar";

        /// <summary>
        /// Represents a line chart.
        /// </summary>
        public const string Line = "line";

        /// <summary>
        /// Represents a pie chart.
        /// </summary>
        public const string Pie = "pie";

        /// <summary>
        /// Represents a doughnut chart.
        /// </summary>
        public const string Doughnut = "doughnut";
    }
}
