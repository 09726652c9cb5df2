/*
 * Code-behind for a generic Blazor Gantt chart component. Parents supply the data rows, time
 * headers and callbacks for walking a row hierarchy, plus several string parameters. Row and
 * header values are read by property name through reflection. Two private flags, expansion and
 * grid mode, are flipped by the toggle methods.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Components.GanttChart
{
    public partial class CYRODEXGanttChart<TDataSource, TTimeHeaders>
    {
        [Parameter]
        public List<TDataSource> ExpandedNodes { get; set; } = new List<TDataSource>();

        [Parameter]
        public IEnumerable<TDataSource>? DataCollection { get; set; }

        [Parameter]
        public IEnumerable<TTimeHeaders>? HeaderCollection { get; set; }
        [Parameter]
        public Func<IEnumerable<TDataSource>, string>? GetRootName { get; set; }

        [Parameter]
        public Func<TDataSource, IEnumerable<TDataSource>>? GetChildNodes { get; set; }

        [Parameter]
        public Func<TDataSource, bool>? HasChildNodes { get; set; }


        [Parameter]
        public string? StartDate { get; set; }

        [Parameter]
        public string LeftHeaderName { get; set; }

        [Parameter]
        public string EndDate { get; set; }

        [Parameter]
        public string? HeaderStartTime { get; set; }


        [Parameter]
        public string? HeaderEndTime { get; set; }

        [Parameter]
        public string? SubjectName { get; set; }

        [Parameter]
        public string? ClassName { get; set; }

        [Parameter]
        public string? SectionName { get; set; }


        [Parameter]
        public string? Teacher { get; set; }


        [Parameter]
        public string? PeriodName { get; set; }

        [Parameter]
        public string? TeacherSubjectId { get; set; }

        [Parameter]
        public string? BarColor { get; set; } = "blue";

        /// <summary>
        /// Starts true, so the first ToggleExpansionAsync call sets it to false.
        /// </summary>
        private bool IsExpanded { get; set; } = true;

        [Parameter]
        public bool ShowTeacherName { get; set; }

        [Parameter]
        public RenderFragment? DropDownTemplate { get; set; }

        private bool IsGrid { get; set; } = false;

        protected override void OnInitialized()
        {
            // Null collections become empty lists at initialization, so code enumerating them
            // afterwards doesn't have to check for null.
            DataCollection ??= new List<TDataSource>();
            HeaderCollection ??= new List<TTimeHeaders>();

        }

        /// <summary>
        /// Looks up a public property of TDataSource by case-sensitive name and returns its value
        /// as text. An unknown name or a null property value gives null instead of throwing.
        /// </summary>
        private static string? GetPropertyValue(TDataSource node, string propName)
        {
            var prop = typeof(TDataSource)?.GetProperty(propName);
            return prop?.GetValue(node)?.ToString();
        }

        /// <summary>
        /// Uses the same reflection lookup on header items, so header types need no shared base
        /// type or interface.
        /// </summary>
        private static string? GetHeaderPropertyValue(TTimeHeaders node, string propName)
        {
            var prop = typeof(TTimeHeaders)?.GetProperty(propName);
            return prop?.GetValue(node)?.ToString();
        }

        /// <summary>
        /// Flips IsExpanded. Nothing is awaited here, so the task completes synchronously.
        /// </summary>
        private async Task ToggleExpansionAsync()
        {
           
                if (IsExpanded == true)
                {
                    IsExpanded = false;

                }
                else
                {

                    IsExpanded = true;
                }
        }

        /// <summary>
        /// Flips IsGrid, which starts false, so the first call turns it on.
        /// </summary>
        private async Task GridOrDefaultToggle()
        {
            if (IsGrid == true)
            {
                IsGrid = false;

            }
            else
            {

                IsGrid = true;
            }
        }


    }
}
