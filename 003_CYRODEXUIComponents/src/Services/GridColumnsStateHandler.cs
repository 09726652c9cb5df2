/*
 * Keeps the shared list of grid columns and raises OnChange when the list is replaced or a column
 * is updated. Subscribers read the list back through GetColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYRODEX.UI.Components.Components.Grid;


namespace CYRODEX.UI.Components.Services
{
    public class GridColumnsStateHandler
    {
        private readonly List<GridColumn> _gridColumns = new();

        public void SetColumns(List<GridColumn> columns)
        {
            // Copying first matters when the caller passes the list from GetColumns, which is this
            // same list: Clear would otherwise empty the source before AddRange.
            var items = columns.ToList();
            _gridColumns.Clear();
            _gridColumns.AddRange(items);
            NotifyStateChanged();
        }
        public List<GridColumn> GetColumns()
        {
            // Returns the live list, so edits made through it change state without raising
            // OnChange.
            return _gridColumns;
        }
        public void UpdateColumn(GridColumn column)
        {
            // Columns are matched by Field; for a match only Visibility is copied, and an unknown
            // Field is appended.
            var col = _gridColumns
            .FirstOrDefault(c => c.Field == column.Field);
            if (col != null)
            {
                col.Visibility = column.Visibility;
            }
            else
            {
                _gridColumns.Add(column);
            }
            NotifyStateChanged();
        }
        /// <summary>
        /// Drops every OnChange subscriber at once.
        /// </summary>
        public void Dispose()
        {
            if (OnChange != null)
            {
                OnChange = null;
            }
        }
        public event Action? OnChange;

        private void NotifyStateChanged() => OnChange?.Invoke();

    }
}
