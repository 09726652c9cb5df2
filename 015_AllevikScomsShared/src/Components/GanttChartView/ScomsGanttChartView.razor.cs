using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Newtonsoft.Json;

namespace Allevik.Scoms.Shared.Components.GanttChartView
{
    /// <summary>                   
    ///  ScomsGanttChartView component is used to display the timeline on the webpage 
    /// </summary>
    public class ScomsGanttChartView<T> : ComponentBase
    {
        #region UI Parameters       
        /// <summary>
        /// Get or Set the data source
        /// </summary>
        [Parameter] public List<T>? DataSource { get; set; }

        /// <summary>
        /// Gets or sets the DOM id for component
        /// </summary>
        [Parameter] public string Id { get; set; }

        /// <summary>
        /// Get or Set the Task name 
        /// </summary>
        [Parameter] public string? TaskName { get; set; }

        /// <summary>
        /// Get or Set the Start date time 
        /// </summary>
        [Parameter] public string? StartDateTime { get; set; }

        /// <summary>
        /// Get or Set the End date time 
        /// </summary>
        [Parameter] public string? EndDateTime { get; set; }

        /// <summary>
        /// Get or Set the duration 
        /// </summary>
        [Parameter] public string? Duration { get; set; }

        /// <summary>
        /// Get or Set the Progress 
        /// </summary>
        [Parameter] public string? Progress { get; set; }

        /// <summary>
        /// Get or Set the parent id 
        /// </summary>
        [Parameter] public string? ParentId { get; set; }

        /// <summary>
        /// Get or Set the Child Content 
        /// </summary>
        [Parameter] public RenderFragment<T>? ChildContent { get; set; }

        /// <summary>
        /// Get or Set the Project starting datetime 
        /// </summary>
        [Parameter]
        public DateTime ProjectStartDateTime { get; set; }

        /// <summary>
        /// Get or Set the project end datetime 
        /// </summary>
        [Parameter]
        public DateTime ProjectEndDateTime { get; set; }


        /// <summary>
        /// Get or Set the DateRange Splitter Type 
        /// </summary>
        [Parameter] public DateRangeSplitterType DateRangeSplitterType { get; set; } = DateRangeSplitterType.Hour;

        /// <summary>
        /// Get or Set the DateTime Format 
        /// </summary>
        [Parameter]
        public string DateTimeFormat { get; set; } = "dd/MM/yyyy";

        /// <summary>
        /// Get or Set the width of the each column and bar
        /// </summary>
        [Parameter] public int UnitWidth { get; set; } = 10;

        /// <summary>
        /// Column Text Template Render Fragment
        /// </summary>
        [Parameter] public RenderFragment<T>? ColumnTextTemplate { get; set; }

        /// <summary>
        /// Bar Text Template Render Fragment
        /// </summary>
        [Parameter] public RenderFragment<T>? BarTextTemplate { get; set; }

        [Parameter] public RenderFragment<T>? BarTitleTemplate { get; set; }


        public List<T> FilteredDataSource { get; set; } = new();

        public List<DateTime> TopTierDateRange { get; set; } = new();

        private DateTime _startFromData, _endFromData;

        #endregion

        #region Life Cycle

        protected override void OnParametersSet()
        {
            DataSource ??= new List<T>();
            // This assigns the same list instance, so changes to one list show in the other.
            FilteredDataSource = DataSource;

            // ProjectStartDateTime is taken from the data only when no value was passed in, since
            // an unset DateTime parameter stays DateTime.MinValue; a date taken from the data is
            // taken again from each new list. Every item must expose the named properties with
            // values whose text DateTime.Parse accepts under the current culture.
            if ((ProjectStartDateTime == DateTime.MinValue || ProjectStartDateTime == _startFromData) && DataSource.Count > 0)
                ProjectStartDateTime = _startFromData = DataSource.Min(x => DateTime.Parse(GetValue(x, StartDateTime).ToString()));

            if ((ProjectEndDateTime == DateTime.MinValue || ProjectEndDateTime == _endFromData) && DataSource.Count > 0)
                ProjectEndDateTime = _endFromData = DataSource.Max(x => DateTime.Parse(GetValue(x, EndDateTime).ToString()));

            // Clearing first keeps the columns from piling up when the parameters are set again.
            TopTierDateRange.Clear();

            // The end date is included, so each column is one step from the project start. For
            // example, Hour mode from 08:00 to 10:00 gives the three columns 08:00, 09:00 and
            // 10:00. An end earlier than the start gives no columns.
            for (DateTime start = ProjectStartDateTime; ProjectStartDateTime != DateTime.MinValue && start <= ProjectEndDateTime;
                 start = AddDateRangeSplitterType(start, DateRangeSplitterType))
            {
                TopTierDateRange.Add(start);
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// The columns are built in OnParametersSet, each time the parameters are set.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each column is UnitWidth wide, so three columns at 10px give 30px.
            var rangeWidth = TopTierDateRange.Count * UnitWidth;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            // The extra 304px covers the fixed 300px name column and a few more pixels beside the
            // timeline.
            builder.AddAttribute(2, "style", $"max-width: {rangeWidth + 304}px;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-body p-0 table-responsive");

            // Header with the name column and one cell per time unit
            builder.OpenElement(5, "div");
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "table mb-0 table-bordered");
            builder.OpenElement(8, "thead");
            builder.OpenElement(9, "tr");
            builder.AddMarkupContent(10,
                "<th class=\"p-0 pe-0 bg-primary \"><div class=\"p-1 text-white d-flex align-items-center justify-content-start\" style=\"min-width: 300px; max-width: 300px; width: 300px; height: 40px;\">Name</div></th>");
            builder.OpenElement(11, "th");
            builder.AddAttribute(12, "class", "p-0 pe-0 bg-primary");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "d-flex");

            foreach (var date in TopTierDateRange)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "text-center text-white d-flex align-items-center justify-content-center");
                builder.AddAttribute(17, "style",
                    $"width: {UnitWidth}px; height: 40px; border-right: 1px solid lightgray; max-width: {UnitWidth}px; min-width: {UnitWidth}px");
                builder.AddContent(18, date.ToString(DateTimeFormat));
                builder.CloseElement();
            }

            builder.CloseElement(); // div.d-flex
            builder.CloseElement(); // th
            builder.CloseElement(); // tr
            builder.CloseElement(); // thead
            builder.CloseElement(); // table
            builder.CloseElement(); // div

            // One row per task with its name and its bar
            builder.OpenElement(20, "div");
            builder.OpenElement(21, "table");
            builder.AddAttribute(22, "class", "table mb-0 table-bordered");
            builder.OpenElement(23, "tbody");

            // The rows come from FilteredDataSource, while the columns were built from DataSource.
            foreach (var item in FilteredDataSource)
            {
                var start = DateTime.Parse(GetValue(item, StartDateTime).ToString());
                var end = DateTime.Parse(GetValue(item, EndDateTime).ToString());

                builder.OpenElement(24, "tr");

                builder.OpenElement(25, "td");
                builder.AddAttribute(26, "class", "ps-0 pe-0");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "p-1");
                builder.AddAttribute(29, "style", "min-width: 300px; max-width: 300px; width: 300px; height: 30px;");
                // Each branch has its own fixed sequence number, so Blazor's diffing can tell the
                // template content from the plain name.
                if (ColumnTextTemplate != null)
                    builder.AddContent(30, ColumnTextTemplate(item));
                else
                    builder.AddContent(31, GetValue(item, TaskName));
                builder.CloseElement(); // div
                builder.CloseElement(); // td

                builder.OpenElement(33, "td");
                builder.AddAttribute(34, "class", "ps-0 pe-0 ms-1");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "d-flex text-white");
                builder.AddAttribute(37, "style", $"height: 30px; width: {rangeWidth}px;");

                builder.OpenElement(38, "div");
                // This spacer pushes the bar right by the time between the project start and the
                // task start. In Hour mode with a project start of 08:00, a task starting at 09:30
                // gets 1.5 × 10 = 15px.
                builder.AddAttribute(39, "style", $"width: {GetWidth(ProjectStartDateTime, start)}px");
                builder.CloseElement();

                object title;
                // Without a template, the tooltip shows the task's start and end in
                // DateTimeFormat.
                if (BarTitleTemplate == null)
                    title = start.ToString(DateTimeFormat) + " - " + end.ToString(DateTimeFormat);
                else
                    title = GetFragmentText(BarTitleTemplate(item));

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "title", title);
                builder.AddAttribute(42, "class", "bg-primary text-center p-1");
                builder.AddAttribute(43, "style", $"cursor: pointer; border-radius: 15px; width: {GetWidth(start, end)}px");
                if (BarTextTemplate != null)
                    builder.AddContent(44, BarTextTemplate(item));
                else
                    builder.AddContent(45, GetValue(item, TaskName));
                builder.CloseElement(); // bar

                builder.CloseElement(); // div.d-flex
                builder.CloseElement(); // td
                builder.CloseElement(); // tr
            }

            builder.CloseElement(); // tbody
            builder.CloseElement(); // table
            builder.CloseElement(); // div
            builder.CloseElement(); // card-body
            builder.CloseElement(); // card
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The property is looked up on the item's runtime type, and the result is null when no
        /// property has that name.
        /// </summary>
        private static object? GetValue(T item, string propertyName)
        {
            return item.GetType().GetProperty(propertyName)?.GetValue(item, null);
        }

        /// <summary>
        /// Collects the text and markup content of a render fragment as plain text.
        /// </summary>
        private static string GetFragmentText(RenderFragment fragment)
        {
            using var fragmentBuilder = new RenderTreeBuilder();
            fragment(fragmentBuilder);
            var frames = fragmentBuilder.GetFrames();
            var text = new System.Text.StringBuilder();
            for (var i = 0; i < frames.Count; i++)
            {
                var frame = frames.Array[i];
                if (frame.FrameType == RenderTreeFrameType.Text)
                    text.Append(frame.TextContent);
                else if (frame.FrameType == RenderTreeFrameType.Markup)
                    text.Append(frame.MarkupContent);
            }
            return text.ToString();
        }

        /// <summary>
        /// AddMonths keeps the day within the target month. Stepping from 31 January by one month
        /// gives the 28th or 29th of February, and later steps keep that day.
        /// </summary>
        private static DateTime AddDateRangeSplitterType(DateTime date, DateRangeSplitterType dateRangeSplitterType) =>
            dateRangeSplitterType switch
            {
                DateRangeSplitterType.Minute => date.AddMinutes(1),
                DateRangeSplitterType.Hour => date.AddHours(1),
                DateRangeSplitterType.Day => date.AddDays(1),
                DateRangeSplitterType.Week => date.AddDays(7),
                DateRangeSplitterType.Month => date.AddMonths(1),
                DateRangeSplitterType.Quarter => date.AddMonths(3),
                DateRangeSplitterType.Year => date.AddYears(1),
                _ => date
            };

        /// <summary>
        /// The result is fractional units multiplied by UnitWidth, and it is negative when endDate
        /// is before startDate. For example, 45 days in Month mode is 1.5 units, which is 15px at
        /// the default width of 10.
        /// </summary>
        private double GetWidth(DateTime startDate, DateTime endDate)
        {
            double totalUnits = 0;

            switch (DateRangeSplitterType)
            {
                case DateRangeSplitterType.Minute:
                    totalUnits = (endDate - startDate).TotalMinutes;
                    break;

                case DateRangeSplitterType.Hour:
                    totalUnits = (endDate - startDate).TotalHours;
                    break;

                case DateRangeSplitterType.Day:
                    totalUnits = (endDate - startDate).TotalDays;
                    break;

                case DateRangeSplitterType.Week:
                    totalUnits = (endDate - startDate).TotalDays / 7.0;
                    break;

                case DateRangeSplitterType.Month:
                    totalUnits = (endDate - startDate).TotalDays / 30.0; // Approximation for a month
                    break;

                case DateRangeSplitterType.Quarter:
                    totalUnits = (endDate - startDate).TotalDays / 90.0; // Approximation for a quarter
                    break;

                case DateRangeSplitterType.Year:
                    totalUnits = (endDate - startDate).TotalDays / 365.0; // Approximation for a year
                    break;
            }

            return totalUnits * UnitWidth;
        }

        #endregion
    }
}
