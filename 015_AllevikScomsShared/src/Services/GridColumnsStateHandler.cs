/*
 * Holds a shared list of grid columns and raises OnChange after every replace or update so that
 * subscribers can refresh.
 */
using Allevik.Scoms.Shared.Components.Grid;

namespace Allevik.Scoms.Shared.Services;
public class GridColumnsStateHandler : IDisposable
{

    public event Action? OnChange;

    private readonly List<GridColumn> _gridColumns = [];

    public void SetColumns(List<GridColumn> columns)
    {
        _gridColumns.Clear();
        _gridColumns.AddRange(columns);
        NotifyStateChanged();
    }

    /// <summary>
    /// Returns the live list, not a copy, so edits made through it raise no OnChange.
    /// </summary>
    public List<GridColumn> GetColumns() => _gridColumns;

    public void UpdateColumn(GridColumn column)
    {

        // Columns match on Field; for a match only Visibility is copied, otherwise the new column
        // is appended.
        var existingColumn = _gridColumns.FirstOrDefault(c => c.Field == column.Field);
        if (existingColumn is not null)
        {
            existingColumn.Visibility = column.Visibility;
        }
        else
        {
            _gridColumns.Add(column);
        }
        NotifyStateChanged();
    }

    public void Dispose()
    {
        // Clearing the event drops every subscriber so none is called after disposal.
        OnChange = null;
        _gridColumns.Clear();
    }

    private void NotifyStateChanged() => OnChange?.Invoke();
}
