/*
 * Column settings are plain settable properties that the grid reads: display templates, filter
 * state, sizing, aggregation, and callbacks for header clicks and search changes.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.Grid
{
    /// <summary>
    /// A column of CYRODEXGridView: the row property it shows (Field), its heading and how it is
    /// filtered, sorted, aggregated and exported.
    /// </summary>
    public class GridColumn
    {
        /// <summary>
        /// Each new column gets a fresh Guid string, so two columns with the same Field still have
        /// distinct ids unless one is assigned.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Field { get; set; }
        public string Heading { get; set; }
        public RenderFragment HeadingTemplate { get; set; }
        public RenderFragment<object> Template { get; set; }
        public string Format { get; set; }
        /// <summary>
        /// Columns start visible, sortable and exportable; Filterable and the other flags start
        /// false.
        /// </summary>
        public bool Visibility { get; set; } = true;
        public bool Sortable { get; set; } = true;
        public bool Exportable { get; set; } = true;
        public bool Filterable { get; set; }
        public bool AutoFocus { get; set; }
        /// <summary>
        /// Holds the current filter text for this column and starts null.
        /// </summary>
        public string FilterValue { get; set; }
        public ColumnFilterType ColumnFilterType { get; set; }
        public ColumnAlignment Alignment { get; set; }
        public string Width { get; set; }
        public string MinWidth { get; set; }
        public string MaxWidth { get; set; }
        public bool StopPropagation { get; set; }
        public bool ShowAggregate { get; set; }
        public AggregateType AggregateType { get; set; }
        public RenderFragment<decimal> AggregateTemplate { get; set; }
        public EventCallback OnColumHeaderClicked { get; set; }
        public EventCallback<string> OnSearchFilterChanged { get; set; }
    }
}
