/*
 * Code-behind for a generic Blazor Gantt chart component. Callers pass row items and time headers
 * as collections, along with delegates that describe the tree of rows. Named fields are read from
 * either item type by reflection, using a property name given as a string. Two private flags hold
 * the view state: whether rows are expanded and whether grid mode is on.
 */
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Shared.Components.GanttChart
{
    public partial class ScomsGanttChart<TDataSource, TTimeHeaders> where TDataSource : class where TTimeHeaders : class
    {
        [Parameter]
        public IEnumerable<TDataSource> DataCollection { get; set; }

        [Parameter]
        public IEnumerable<TTimeHeaders> HeaderCollection { get; set; }

        [Parameter]
        public Func<IEnumerable<TDataSource>, string> GetRootName { get; set; }

        [Parameter]
        public Func<TDataSource, IEnumerable<TDataSource>> GetChildNodes { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is non-null unless a caller passes null explicitly.
        /// </summary>
        [Parameter]
        public List<TDataSource> ExpandedNodes { get; set; } = new List<TDataSource>();

        [Parameter]
        public Func<TDataSource, bool> HasChildNodes { get; set; }

        [Parameter]
        public string StartDate { get; set; }

        [Parameter]
        public string LeftHeaderName { get; set; }

        [Parameter]
        public string EndDate { get; set; }

        [Parameter]
        public string HeaderStartTime { get; set; }

        [Parameter]
        public string HeaderEndTime { get; set; }

        [Parameter]
        public string SubjectName { get; set; }

        [Parameter]
        public string ClassName { get; set; }

        [Parameter]
        public string SectionName { get; set; }

        [Parameter]
        public string Teacher { get; set; }
        [Parameter]
        public string PeriodName { get; set; }

        [Parameter]
        public string TeacherSubjectId { get; set; }

        [Parameter]
        public bool ShowTeacherName { get; set; } = false;

        [Parameter]
        public RenderFragment DropDownTemplate { get; set; }

        /// <summary>
        /// Starts true, so content shows expanded on first render.
        /// </summary>
        private bool IsExpanded { get; set; } = true;

        private bool IsGrid { get; set; } = false;

        /// <summary>
        /// Replaces null collections with empty lists so that enumerating them does not throw. This
        /// runs once, so a null value supplied by a later parameter update is not replaced.
        /// </summary>
        protected override void OnInitialized()
        {
            if (DataCollection == null)
            {
                DataCollection = new List<TDataSource>();
            }

            if (HeaderCollection == null)
            {
                HeaderCollection = new List<TTimeHeaders>();
            }
        }

        /// <summary>
        /// Looks the property up on the declared type TDataSource, not the runtime type. It returns
        /// null if the property is missing or its value is null; otherwise it returns the value's
        /// ToString, so an int 5 gives "5".
        /// </summary>
        static string GetPropertyValue(TDataSource node, string propName)
        {
            var prop = typeof(TDataSource)?.GetProperty(propName);
            var value = prop?.GetValue(node);
            return value?.ToString();
        }
        /// <summary>
        /// Same reflection lookup, applied to header items.
        /// </summary>
        static string GetHeaderPropertyValue(TTimeHeaders node, string propName)
        {
            var prop = typeof(TTimeHeaders)?.GetProperty(propName);
            var value = prop?.GetValue(node);
            return value?.ToString();
        }
        private void ToggleExpansionAsync()
        {
            IsExpanded = !IsExpanded;
        }
        private void GridOrDefaultToggle()
        {
            IsGrid = !IsGrid;
        }

    }
}
