using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Components.Grid.Enum;

namespace Allevik.Scoms.Shared.Components.Grid;

/// <summary>
/// A column of ScomsGridView. Declared inside the grid's markup, it adds itself to the grid's
/// Columns; the grid renders the cells, so the column renders nothing itself.
/// </summary>
public class GridColumn : ComponentBase
{
    [CascadingParameter] public IComponent? Grid { get; set; }

    [Parameter] public string? Heading { get; set; }
    [Parameter] public string Field { get; set; } = string.Empty;
    [Parameter] public string? Id { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public string? MinWidth { get; set; }
    [Parameter] public string? MaxWidth { get; set; }
    [Parameter] public string? Format { get; set; }
    [Parameter] public bool Sortable { get; set; }
    [Parameter] public bool Filterable { get; set; }
    [Parameter] public bool AutoFocus { get; set; }
    [Parameter] public bool Exportable { get; set; } = true;
    [Parameter] public bool Visibility { get; set; } = true;
    [Parameter] public bool StopPropagation { get; set; }
    [Parameter] public bool ShowAggregate { get; set; }
    [Parameter] public AggregateType AggregateType { get; set; }
    [Parameter] public ColumnAlignment Alignment { get; set; }
    [Parameter] public ColumnFilterType ColumnFilterType { get; set; }
    [Parameter] public RenderFragment<object>? Template { get; set; }
    [Parameter] public RenderFragment? HeadingTemplate { get; set; }
    [Parameter] public RenderFragment<decimal>? AggregateTemplate { get; set; }
    [Parameter] public EventCallback OnColumHeaderClicked { get; set; }
    [Parameter] public EventCallback<string?> OnSearchFilterChanged { get; set; }

    public string? FilterValue { get; set; }

    /// <summary>The column's search box, once the grid has rendered it.</summary>
    internal ElementReference? FilterInput { get; set; }

    /// <summary>Puts the cursor in the column's search box; a column without one does nothing.</summary>
    public async Task FocusAsync()
    {
        if (FilterInput is { } input) await input.FocusAsync();
    }

    protected override void OnInitialized()
    {
        // The grid is generic, so it is reached through its public Columns and SetColumns.
        var gridType = Grid?.GetType();
        if (gridType?.GetProperty("Columns")?.GetValue(Grid) is not List<GridColumn> columns || columns.Contains(this)) return;
        columns.Add(this);
        gridType.GetMethod("SetColumns")?.Invoke(Grid, [columns]);
    }
}
