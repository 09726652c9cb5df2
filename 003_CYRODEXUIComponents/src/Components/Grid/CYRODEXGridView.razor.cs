using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Configuration;
using CYRODEX.UI.Components.Enums;
using CYRODEX.UI.Components.Services;
using System.Collections;
using System.Dynamic;
using System.Reflection;

namespace CYRODEX.UI.Components.Components.Grid
{
    /// <summary>
    /// Represents a grid view component for displaying tabular data in CYRODEX UI.
    /// </summary>
    /// <typeparam name="TValue">The type of data in each row of the grid view.</typeparam>
    public partial class CYRODEXGridView<TValue> : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Injects an instance of the GridColumnsStateHandler for managing grid columns state.
        /// </summary>
        [Inject]
        public GridColumnsStateHandler ColumnsStateHandler { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// Expanded rows are tracked by item equality, so rows that compare equal expand together.
        /// </summary>
        public HashSet<TValue> ExpandedRows { get; set; } = new();
        [Parameter]
        public RenderFragment<TValue> DetailTemplate { get; set; }

        [Parameter]
        public bool EnableBorder { get; set; }
        [Parameter]
        public bool EnableStripes { get; set; }

        [Parameter]
        public bool EnableHover { get; set; }
        [Parameter]
        public string SortField { get; set; } = string.Empty;
        [Parameter]
        public SortingMode SortingMode { get; set; } = SortingMode.Ascending;
        [Parameter]
        public RenderFragment<TValue> RowTemplate { get; set; }

        [Parameter]
        public int RowHeight { get; set; } = 30;
        [Parameter]
        public EventCallback<GridColumn> FilterChanged { get; set; }
        [Parameter]
        public Func<Task<IEnumerable<TValue>>> GetData
        {
            get; set;
        }
        [Parameter]
        public IEnumerable<TValue> DataSource { get; set; } = new List<TValue>();
        private IEnumerable<TValue> _previousDataSource = new List<TValue>();

        [Parameter]
        public RenderFragment<TValue> BodyTemplate { get; set; }
        [Parameter]
        public int PageSize { get; set; } = 10;

        [Parameter]
        public RenderFragment HeadingTemplate { get; set; }

        [Parameter]
        public bool EnableSorting { get; set; }
        [Parameter]
        public string Height { get; set; } = "auto";
        [Parameter]
        public string SpinnerContainerHeight { get; set; } = "300px";

        [Parameter]
        public string MaxHeight { get; set; } = "auto";

        [Parameter]
        public RenderFragment GridHeaderContainer { get; set; }

        [Parameter]
        public bool EnableSerialNumberColumn { get; set; }
        [Parameter]
        public List<GridColumn> Columns { get; set; } = new();
        [Parameter]
        public string EmptyMessage { get; set; } = "No records to display";
        [Parameter]
        public bool TextWrap { get; set; } = true;

        [Parameter]
        public bool EnablePagination { get; set; }

        [Parameter]
        public EventCallback<TValue> OnRowClicked { get; set; }

        [Parameter]
        public EventCallback<GridSort> OnSort { get; set; }

        [Parameter]
        public Func<TValue, string> SetGridRowColor { get; set; }

        [Parameter]
        public bool DynamicColumns { get; set; }

        [Parameter]
        public TValue SelectedRow { get; set; }

        /// <summary>
        /// Each instance gets a distinct Id by default, which scopes the height CSS class to this
        /// grid.
        /// </summary>
        [Parameter]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Parameter]
        public bool EnableDynamicPagination { get; set; }
        [Parameter]
        public int TotalRows { get; set; }
        [Parameter]
        public int CurrentPage { get; set; }
        [Parameter]
        public int? TotalPages { get; set; }
        [Parameter]
        public EventCallback<int> OnPageChanged { get; set; }
        [Parameter]
        public string ThemeColor { get; set; } = UiConfig.Color?.ThemeColor;
        [Parameter]
        public string Json { get; set; }
        [Parameter]
        public bool AllowColumnsSelection { get; set; }
        [Parameter]
        public bool EnableMultiExpansion { get; set; }

        [Parameter]
        /// Gets or sets the footer item template used in grid view. This template is rendered once in the footer row.
        public RenderFragment FooterItemTemplate { get; set; }

        public IEnumerable<TValue> FilteredDataSource { get; set; } = new List<TValue>();
        public IEnumerable<TValue> SortedDataSource { get; set; } = new List<TValue>();
        private IEnumerable<TValue> ItemList = new List<TValue>();

        private int _currentPage = 1;

        private readonly int _pagerSize = 5;

        private int _startPage = 1;
        private int _endPage;

        /// <summary>
        /// Gets or sets a value indicating whether the initialization of a component or process 
        /// has completed successfully. This property can be used to determine if the setup is done
        /// and all necessary resources are ready.
        /// </summary>
        private bool _initialized;

        private ElementReference filterInput;

        private List<int> PageSizeList { get; } = new List<int>();

        /// Calculates the total number of pages available based on the data source.
        /// This property is used for pagination in the grid view.
        private int _totalPages;

        /// <summary>
        /// Gets or sets a value indicating whether to show the header logo in the columns filter dialog.
        /// </summary>
        [Parameter]
        public bool ShowLogoInColumnFilter { get; set; }

        /// <summary>
        /// Gets or sets the URL for the column filter blade icon.
        /// </summary>
        [Parameter]
        public string ColumnFilterBladeIconUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to display the columns selection dialog.
        /// </summary>
        public bool ShowColumnsSelectionDialog { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to show the spinner indicator.
        /// </summary>

        public bool ShowSpinner { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // The spinner is shown while the loader runs, and the loaded data replaces any
            // DataSource passed in.
            if (GetData != null)
            {
                ShowSpinner = true;

                // Await the task from GetData() before assigning to DataSource
                DataSource = await GetData().ConfigureAwait(false);

                ShowSpinner = false;
            }
        }
        /// <summary>
        /// Asynchronously refreshes the data source by invoking the GetData function 
        /// and updates the DataSource property with the newly retrieved data.
        /// </summary>
        /// <returns>
        /// A Task that represents the asynchronous operation.
        /// </returns>
        public async Task RefreshDataAsync()
        {
            if (GetData != null)
            {
                ShowSpinner = true;

                // Await the task from GetData() before assigning to DataSource
                DataSource = await GetData().ConfigureAwait(false);

                ShowSpinner = false;
            }
            // A refresh always re-renders, even when there is no loader.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles parameter changes for the component, calculates total pages,
        /// generates pagination list, and invokes state update.
        /// </summary>
        protected override void OnParametersSet()
        {
            DataSource ??= new List<TValue>();
            // The snapshot below is a copied list, so an in-place change to the caller's
            // collection still counts as new data. When the items match the snapshot element by
            // element, the method returns early, and paging, sorting and the generated columns
            // stay as they were.
            if (DataSource.SequenceEqual(_previousDataSource)) { return; }
            if (DynamicColumns)
            {
                // Generated columns take their names from the first item's runtime properties. An
                // empty source leaves no columns.
                Columns?.Clear();

                var value = DataSource.FirstOrDefault();
                var properties = value?.GetType().GetProperties();

                Columns = properties?.Select(x => new GridColumn
                {
                    Heading = x.Name,
                    Field = x.Name,
                }).ToList() ?? new();
            }
            _previousDataSource = DataSource.ToList();
            FilteredDataSource = DataSource;
            SortedDataSource = DataSource;
            // With pagination off, the page size becomes the full row count so one page holds
            // every row. An empty source gives 1 rather than 0, which keeps the page-count
            // division below from dividing by zero.
            PageSize = EnablePagination ? PageSize : DataSource.Any() ? DataSource.Count() : 1;
            ItemList = DataSource.Take(PageSize);

            if (!string.IsNullOrWhiteSpace(SortField))
            {
                SortedDataSource = SortingMode switch
                {
                    SortingMode.Ascending => FilteredDataSource.OrderBy(item => GetFieldValue(item, SortField)),
                    SortingMode.Descending => FilteredDataSource.OrderByDescending(item => GetFieldValue(item, SortField)),
                    _ => FilteredDataSource
                };
                ItemList = SortedDataSource.Take(PageSize);
            }
            if (EnableDynamicPagination && TotalPages.HasValue)
            {
                // A page count supplied by the caller takes precedence in server-driven paging.
                // Otherwise the count comes from TotalRows, or from the local row count.
                _totalPages = TotalPages.Value;
            }
            else
            {
                var rowCount = EnableDynamicPagination ? TotalRows : DataSource.Count();
                // Pages are rounded up: 23 rows at a page size of 10 give 3 pages, and 0 rows give
                // 0 pages.
                _totalPages = (int)Math.Ceiling(rowCount / (decimal)PageSize);
            }

            // Handle pagination
            _currentPage = EnableDynamicPagination ? CurrentPage : 1;
            // The pager shows at most _pagerSize (5) number buttons. With more pages than that,
            // the window resets to 1..5; otherwise it covers 1.._totalPages.
            _startPage = 1;
            _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;

            GeneratePageSizeList();
        }

        /// <summary> 
        /// Retrieves the value of the specified field from the given item. 
        /// </summary> 
        /// <param name="item">The object from which to retrieve the field value.</param> 
        /// <param name="field">The name of the field whose value is to be retrieved.</param> 
        /// <returns>The value of the specified field, or null if the field does not exist or the item is null.</returns> 
        private static object GetFieldValue(TValue item, string field)
        {
            if (item is IDictionary<string, object> dictionary)
            {
                if (!dictionary.TryGetValue(field, out var value))
                {
                    return null;
                }
                return value;
            }
            // A dictionary item yields null for a missing key, while a property lookup yields an
            // empty string for a missing property or a null value. Sorting and filtering therefore
            // see "" for such cells on ordinary objects.
            return item?.GetType()?.GetProperty(field)?.GetValue(item) ?? string.Empty;
        }

        /// <summary>
        /// Invokes an asynchronous operation to handle grid row clicks by setting the currently selected row.
        /// </summary>
        /// <param name="value">The data value associated with the clicked grid row.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task HandleRowClickedAsync(TValue value)
        {
            SelectedRow = value;
            if (OnRowClicked.HasDelegate)
            {
                await OnRowClicked.InvokeAsync(value).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles the column header click event, triggering sorting and invoking the associated delegate.
        /// </summary>
        /// <param name="column">The grid column associated with the clicked header.</param>
        private async Task OnColumnHeaderClickedAsync(GridColumn column)
        {
            if (EnableSorting && column.Sortable)
            {
                Sort(column?.Field);
            }
            if (column.OnColumHeaderClicked.HasDelegate)
            {
                await column.OnColumHeaderClicked.InvokeAsync().ConfigureAwait(false);
            }
        }

        /// <summary> 
        /// Calculates the sum of a specified column's values from the items in the grid. 
        /// </summary> 
        /// <param name="columnField">The name of the column for which the sum is to be calculated.</param> 
        /// <returns>The sum of the specified column's values, or 0 if the current items are empty.</returns>
        private decimal CalculateSum(string columnField)
        {
            // Sum and average cover only the rows on the current page (ItemList), not the whole
            // filtered set. A missing property converts to 0 through Convert.ToDecimal(null).
            if (ItemList?.Any() == false) { return decimal.Zero; }
            return ItemList.Sum(item => Convert.ToDecimal(item is IDictionary<string, object> ? GetFieldValue(item, columnField) : item.GetType().GetProperty(columnField)?.GetValue(item)));
        }

        /// <summary> 
        /// Calculates the average value of a specified column's values from the items in the grid. 
        /// </summary> 
        /// <param name="columnField">The name of the column for which the average is to be calculated.</param> 
        /// <returns>The average value of the specified column's values, or 0 if the current items are empty.</returns>
        private decimal CalculateAverage(string columnField)
        {
            if (ItemList?.Any() == false) { return decimal.Zero; }
            return ItemList.Average(item => Convert.ToDecimal(item is IDictionary<string, object> ? GetFieldValue(item, columnField) : item.GetType().GetProperty(columnField)?.GetValue(item)));
        }

        /// <summary>
        /// Sets the columns for the grid.
        /// </summary>
        /// <param name="columns">The new set of columns to display in the grid.</param>
        public void SetColumns(List<GridColumn> columns)
        {
            if (Columns is null) { return; }
            Columns = columns;
            if (AllowColumnsSelection)
            {
                var columnList = ColumnsStateHandler?.GetColumns();

                // This is to ensure visibility are updated
                if (columnList?.Count == Columns.Count &&
                    columnList?.All(c => Columns.Any(c1 => c1.Field == c.Field)) == true)
                {
                    Columns = columnList;
                    InvokeAsync(StateHasChanged);
                    return;
                }

                // Otherwise the new set is stored and read back, so Columns always refers to the
                // handler's copy.
                ColumnsStateHandler?.SetColumns(Columns);
                Columns = ColumnsStateHandler?.GetColumns();
            }
            InvokeAsync(StateHasChanged);
        }
        private void ColumnSelectionChanged(bool visibility, string field)
        {
            var column = Columns.FirstOrDefault(c => c.Field == field);
            if (column is not null)
            {
                column.Visibility = visibility;
            }

            // The change is stored so that SetColumns can restore it later.
            ColumnsStateHandler.UpdateColumn(column);
        }

        /// <summary>
        /// Asynchronously notifies that the filter value of a column has changed.
        /// </summary>
        /// <param name="gridColumn">The grid column whose filter changed.</param>
        /// <returns>
        /// A Task that represents the asynchronous operation.
        /// </returns>
        private async Task HandleFilterChangedAsync(GridColumn gridColumn)
        {
            if (FilterChanged.HasDelegate)
            {
                await FilterChanged.InvokeAsync(gridColumn).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Searches the data source by the specified search text.
        /// </summary>
        /// <param name="searchText">The text to search for.</param>
        public void Search(string searchText)
        {
            // A search restarts from the full DataSource and clears both the sort and any earlier
            // filtered result.
            SortField = string.Empty;
            SortingMode = SortingMode.None;
            // Initialize FilteredDataSource with the original DataSource
            FilteredDataSource = DataSource.ToList();
            // Filter the data source based on the search text (case-insensitive)
            if (typeof(IDictionary<string, object>).IsAssignableFrom(typeof(TValue)))
            {
                // Dictionary rows match when any non-null value contains the text. Other rows
                // match on any public property's ToString value, and the comparison ignores case.
                FilteredDataSource = FilteredDataSource.Where(item => ((IDictionary<string, object>)item)
                .Values.Any(value => value != null && value
                .ToString().Contains(searchText, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            }
            else
            {
                var properties = typeof(TValue).GetProperties();
                FilteredDataSource = FilteredDataSource.Where(item => properties.Select(prop => prop.GetValue(item)?.ToString())
                    .Any(value => !string.IsNullOrEmpty(value) && value.Contains(searchText, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
            }

            SortedDataSource = FilteredDataSource;

            if (EnableDynamicPagination && TotalPages.HasValue)
            {
                _totalPages = TotalPages.Value;
            }
            else
            {
                _totalPages = (int)Math.Ceiling((FilteredDataSource?.Count() ?? 0) / (decimal)PageSize);
            }

            _startPage = 1;
            _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
            _currentPage = 1;
            GetItemsForPage(_currentPage);
        }

        /// <summary>
        /// Returns the position of the specified item in the filtered data source.
        /// </summary>
        /// <param name="item">The item to locate.</param>
        /// <returns>The zero-based index of the item, or -1 if it is not found.</returns>
        private int IndexOf(TValue item)
        => FilteredDataSource.ToList().IndexOf(item);

        /// <summary>
        /// Handles the filtering logic when text is entered into a column's filter box.
        /// </summary>
        /// <param name="column">The column being filtered.</param>
        /// <param name="args">The change event arguments from the filter input field.</param>
        private async Task Filter(GridColumn column, ChangeEventArgs args)
        {
            // The filter text is stored on the grid's own column with the same Field, so that the
            // combined check over Columns below sees it.
            Columns.FirstOrDefault(x => x.Field == column.Field).FilterValue = args?.Value?.ToString();
            // In server-driven paging, filtering is left to the column's callback, and the local
            // rows are not touched.
            if (EnableDynamicPagination)
            {
                column.FilterValue = args?.Value?.ToString();
                if (column.OnSearchFilterChanged.HasDelegate)
                {
                    await column.OnSearchFilterChanged.InvokeAsync(args.Value?.ToString())
                    .ConfigureAwait(false);
                }
                return;
            }

            column.FilterValue = args?.Value?.ToString();
            // A new filter drops the current sort, so the rows return to source order.
            SortField = string.Empty;
            SortingMode = SortingMode.None;
            FilteredDataSource = DataSource.ToList();
            // The Equals mode compares only this column's value. The StartWith and Contains modes
            // require every column with a non-blank filter to match, so filters on other columns
            // keep applying. A blank filter value in this column falls through to the Contains
            // branch.
            FilteredDataSource = column.ColumnFilterType == ColumnFilterType.Equals && !string.IsNullOrWhiteSpace(column.FilterValue)
                ? FilteredDataSource
                .Where(item => GetFieldValue(item, column.Field)?.ToString()
                ?.Equals(column.FilterValue, StringComparison.OrdinalIgnoreCase) ?? false)
                .ToList()
                : column.ColumnFilterType == ColumnFilterType.StartWith && !string.IsNullOrWhiteSpace(column.FilterValue)
                ? FilteredDataSource
                .Where(item => Columns.All(col => string.IsNullOrWhiteSpace(col.FilterValue) || (GetFieldValue(item, col.Field)?.ToString()?.StartsWith(col.FilterValue, StringComparison.OrdinalIgnoreCase) ?? false)))
                .ToList()
                : FilteredDataSource
                .Where(item => Columns.All(col => string.IsNullOrWhiteSpace(col.FilterValue) || (GetFieldValue(item, col.Field)?.ToString()?.Contains(col.FilterValue, StringComparison.OrdinalIgnoreCase) ?? false)))
                .ToList();

            SortedDataSource = FilteredDataSource;

            if (EnableDynamicPagination && TotalPages.HasValue)
            {
                _totalPages = TotalPages.Value;
            }
            else
            {
                _totalPages = (int)Math.Ceiling((FilteredDataSource?.Count() ?? 0) / (decimal)PageSize);
            }
            _startPage = 1;
            _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
            _currentPage = 1;
            GetItemsForPage(_currentPage);
            // The page-size choices depend on the filtered count, so they are rebuilt after
            // filtering.
            GeneratePageSizeList();
        }

        /// <summary>
        /// Applies the filter value of each of the given columns to the data source.
        /// </summary>
        /// <param name="columns">The list of grid columns carrying the filter values.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task FilterAsync(List<GridColumn> columns)
        {
            // A null or empty list applies nothing. Columns are filtered one after another, each
            // restarting from DataSource.
            if (columns is null || !columns.Any()) { return; }
            foreach (var column in columns)
            {
                await Filter(column, new ChangeEventArgs { Value = column.FilterValue })
                .ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Shows the column selection dialog for customizing the grid display.
        /// </summary>
        public void ShowColumnSelector()
        {
            if (!AllowColumnsSelection) { return; }
            ShowColumnsSelectionDialog = true;
        }
        /// <summary>
        /// Retrieves the visible columns from the grid as a list.
        /// </summary>
        /// <returns>A list of visible grid columns.</returns>
        public List<GridColumn> GetVisibleColumns()
        => Columns.Where(c => c.Visibility && c.Exportable).ToList();
        /// <summary>
        /// Retrieves the columns that are set to export as a dictionary of column field names and their corresponding headings.
        /// </summary>
        /// <returns>A dictionary containing export enabled column field names as keys and their respective headings as values.</returns>
        public Dictionary<string, string> GetExportColumns()
        => Columns.Where(c => c.Exportable && c.Visibility).ToDictionary(c => c.Field, c => c.Heading);

        /// <summary>
        /// Retrieves the visible data from the currently sorted data source 
        /// as a list of dictionaries, where each dictionary represents a row 
        /// and maps column field names to their corresponding values.
        /// </summary>
        /// <returns>A list of dictionaries containing the visible data, 
        /// where each dictionary's keys are column field names and values 
        /// are the corresponding data in each row.</returns>
        public List<object> GetVisibleData()
        {
            var gridColumns = GetVisibleColumns();
            var dataList = new List<object>();
            foreach (var item in SortedDataSource)
            {
                // Each exported row is an ExpandoObject keyed by column Field, holding only
                // visible, exportable columns.
                IDictionary<string, object> expando = new ExpandoObject();
                foreach (var column in gridColumns)
                {
                    var value = item is IDictionary<string, object> ? GetFieldValue(item, column.Field) : item.GetType()?.GetProperty(column.Field)?.GetValue(item);
                    // Enum values are exported as their names, not their numbers.
                    if (value != null && value.GetType().IsEnum)
                    {
                        expando.Add(column.Field, value.ToString());
                    }
                    else
                    {
                        expando.Add(column.Field, value);
                    }
                }
                dataList.Add(expando);
            }

            // Add aggregation values in the last row if any column has aggregation enabled
            if (gridColumns.Any(x => x.ShowAggregate))
            {
                IDictionary<string, object> expando = new ExpandoObject();
                foreach (var column in gridColumns)
                {
                    if (column.ShowAggregate)
                    {
                        // In export, the aggregate row sums every non-null value across all sorted
                        // rows, whatever AggregateType is set. A column with no values gets null.
                        var values = SortedDataSource
                            .Select(item => item is IDictionary<string, object> ? GetFieldValue(item, column.Field) : item.GetType()?.GetProperty(column.Field)?.GetValue(item))
                            .Where(value => value != null)
                            .Select(Convert.ToDecimal)
                            .ToList();

                        if (values != null && values.Any())
                        {
                            expando.Add(column.Field, values.Sum());
                        }
                        else
                        {
                            expando.Add(column.Field, null);
                        }
                    }
                    else
                    {
                        expando.Add(column.Field, null);
                    }
                }
                dataList.Add(expando);
            }

            return dataList;
        }

        /* Pagaination methods - START*/
        /// <summary>
        /// Navigates to a specific page number in the grid view.
        /// </summary>
        /// <param name="page">The page number to navigate to.</param>
        private void PaginationBtnClicked(int page)
        {
            // In server-driven paging, the parent gets the page number to load. The local slice is
            // still recomputed from FilteredDataSource.
            if (EnableDynamicPagination)
            {
                if (OnPageChanged.HasDelegate)
                {
                    OnPageChanged.InvokeAsync(page);
                }
            }
            GetItemsForPage(page);
        }
        /// <summary> 
        /// Navigates to the first page of the grid view, updating pagination accordingly. 
        /// </summary>
        private void FirstPage()
        {
            // Navigation to the current page is ignored, so the parent is not notified again.
            if (_currentPage == 1) { return; }
            _currentPage = 1;
            _startPage = 1;
            _endPage = Math.Min(_totalPages, _pagerSize);
            if (EnableDynamicPagination)
            {
                if (OnPageChanged.HasDelegate)
                {
                    OnPageChanged.InvokeAsync(_currentPage);
                }
            }
            GetItemsForPage(_currentPage);
        }
        /// <summary> 
        /// Navigates to the last page of the grid view, updating pagination accordingly. 
        /// </summary>
        private void LastPage()
        {
            if (_currentPage == _totalPages) { return; }

            _currentPage = _totalPages;
            if (_totalPages % _pagerSize == 0)
            {
                _startPage = _totalPages - _pagerSize + 1;
            }
            else
            {
                // The last window starts just after the highest multiple of _pagerSize below
                // _totalPages. With 12 pages, 12 % 5 = 2, so the window is 11..12. With 10 pages,
                // the branch above gives 6..10.
                _startPage = _totalPages - _totalPages % _pagerSize + 1;
            }
            _endPage = _totalPages;
            if (EnableDynamicPagination)
            {
                if (OnPageChanged.HasDelegate)
                {
                    OnPageChanged.InvokeAsync(_currentPage);
                }
            }
            GetItemsForPage(_currentPage);
        }

        /// <summary> 
        /// Navigates to the next page in the pagination, updating pagination accordingly. 
        /// </summary> 
        private void NextPage()
        {
            if (_currentPage >= _totalPages) { return; }
            _currentPage++;
            // Moving past the right edge starts a new window at the new page. From page 5 in 1..5,
            // the next page gives 6..10, capped at _totalPages.
            if (_currentPage > _endPage)
            {
                _startPage = _currentPage;
                _endPage = Math.Min(_totalPages, _startPage + _pagerSize - 1);
            }
            if (EnableDynamicPagination)
            {
                if (OnPageChanged.HasDelegate)
                {
                    OnPageChanged.InvokeAsync(_currentPage);
                }
            }
            GetItemsForPage(_currentPage);
        }

        /// <summary>
        /// Navigates to the previous page in the pagination, updating pagination accordingly.
        /// </summary>
        private void PreviousPage()
        {
            if (_currentPage <= 1) { return; }
            _currentPage--;
            if (_currentPage < _startPage)
            {
                // Moving before the left edge makes the new page the right end of the window. From
                // page 6 in 6..10, the previous page gives 1..5.
                _startPage = Math.Max(1, _currentPage - _pagerSize + 1);
                _endPage = _currentPage;
            }
            if (EnableDynamicPagination)
            {
                if (OnPageChanged.HasDelegate)
                {
                    OnPageChanged.InvokeAsync(_currentPage);
                }
            }
            GetItemsForPage(_currentPage);
        }
        /// <summary>
        /// Navigates to the previous section of pagination, updating pagination settings accordingly.
        /// </summary>
        private void PreviousPaginationSection()
        {
            if (_startPage <= 1) { return; }

            // The window steps back by _pagerSize and always spans 5 buttons. From 11..12 it moves
            // to 6..10, and the first page of the new window is shown.
            _startPage = Math.Max(1, _startPage - _pagerSize);
            _endPage = _startPage + _pagerSize - 1;
            if (EnableDynamicPagination && OnPageChanged.HasDelegate)
            {
                OnPageChanged.InvokeAsync(_startPage);
            }
            GetItemsForPage(_startPage);
        }

        /// <summary>
        /// Navigates to the next section of pagination, updating pagination settings accordingly.
        /// </summary>
        private void NextPaginationSection()
        {
            if (_endPage >= _totalPages) { return; }

            _endPage = Math.Min(_totalPages, _endPage + _pagerSize);
            if (_endPage == _totalPages)
            {
                // Reaching the end uses the same rule as LastPage. For example, 12 pages show
                // 11..12 and 10 pages show 6..10; otherwise the window is the 5 pages ending at _endPage.
                _startPage = _totalPages - (_totalPages - 1) % _pagerSize;
            }
            else
            {
                _startPage = _endPage - _pagerSize + 1;
            }
            if (EnableDynamicPagination && OnPageChanged.HasDelegate)
            {
                OnPageChanged.InvokeAsync(_startPage);
            }
            GetItemsForPage(_startPage);
        }

        /// <summary>
        /// Retrieves items for the specified page and updates pagination settings.
        /// </summary>
        /// <param name="page">The page number to retrieve items for.</param>
        private void GetItemsForPage(int page)
        {
            _currentPage = page;
            // The page number is 1-based. Page 3 at size 10 skips 20 rows and takes up to 10.
            ItemList = SortedDataSource
                .Skip((page - 1) * PageSize)
                .Take(PageSize);
        }

        /// <summary>
        /// Generates a list of available page sizes based on the current filtered data source and page size.
        /// </summary>
        private void GeneratePageSizeList()
        {
            PageSizeList?.Clear();
            var totalCount = FilteredDataSource?.Count() ?? 0;
            var createdPageSize = PageSize;

            var item = 0;
            // The offered sizes are multiples of the current page size below the total, followed
            // by the total itself. For example, 23 rows at size 10 give 10, 20, 23. With 0 rows
            // the list is empty.
            while (totalCount > item + createdPageSize)
            {
                item += createdPageSize;
                PageSizeList?.Add(item);
            }

            if (totalCount > item)
            {
                PageSizeList?.Add(totalCount);
            }
        }

        /// <summary>
        /// Handles the page size change event and updates pagination settings accordingly.
        /// </summary>
        /// <param name="args">The change event arguments containing the new page size value.</param>
        private void OnPageSizeChanged(ChangeEventArgs args)
        {
            // The select posts the chosen size as text, which is converted to an int here.
            PageSize = Convert.ToInt32(args.Value);

            // Changing the page size recomputes the page count and returns to page 1.
            _totalPages = (int)Math.Ceiling(FilteredDataSource.Count() / (decimal)PageSize);
            _startPage = 1;
            _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
            _currentPage = 1;
            GetItemsForPage(_currentPage);
        }
        /* Pagaination methods - END*/

        public async ValueTask DisposeAsync()
        {
            // The column state handler is disposed together with the grid.
            ColumnsStateHandler?.Dispose();
            await ValueTask.CompletedTask;
        }


        /// <summary>
        /// Toggles the expansion state of the specified row item in the detail template mode.
        /// </summary>
        /// <param name="item">The row item to toggle the expansion state for.</param>
        private void ToggleExpandedRow(TValue item)
        {
            if (EnableMultiExpansion)
            {
                // HashSet.Add returns false when the item is already present, so a second click
                // collapses the row. Membership uses TValue's equality.
                if (!ExpandedRows.Add(item))
                {
                    ExpandedRows.Remove(item);
                }
                return;
            }
            if (ExpandedRows.Contains(item))
            {
                ExpandedRows.Remove(item);
            }
            else
            {
                // In single-expansion mode, opening a row closes any other row and selects the
                // opened one.
                ExpandedRows.Clear();
                ExpandedRows.Add(item);
                SelectedRow = item;
            }
        }

        /// <summary>
        /// Represents a sorting criteria for a grid, including the field to sort and the sorting mode.
        /// </summary>
        public class GridSort
        {
            /// <summary>
            /// Gets or sets the name of the field or column used for sorting the grid data.
            /// </summary>
            public string Field { get; set; }

            /// <summary>
            /// Gets or sets the sorting mode, which can be ascending, descending, or none.
            /// </summary>
            public SortingMode SortingMode { get; set; }
        }

        /// <summary>
        /// Sorts the grid data based on the specified field and cycles the sorting mode through Ascending, Descending and None.
        /// If the field is the same as the current sorted field, it moves to the next sorting mode.
        /// If the field is different, it sets the sorting field to the specified field and sorts the data in Ascending order.
        /// </summary>
        /// <param name="field">The field to sort the grid data by.</param>
        private void Sort(string field)
        {
            if (string.IsNullOrWhiteSpace(field)) { return; }

            if (SortField == field)
            {
                // Clicking the same field repeatedly cycles Ascending, Descending, None and back.
                // A different field always starts at Ascending.
                SortingMode = SortingMode switch
                {
                    SortingMode.None => SortingMode.Ascending,
                    SortingMode.Ascending => SortingMode.Descending,
                    _ => SortingMode.None,
                };
            }
            else
            {
                SortField = field;
                SortingMode = SortingMode.Ascending;
            }

            // The parent is notified with the new mode before the local reorder below.
            if (OnSort.HasDelegate)
            {
                OnSort.InvokeAsync(new GridSort { Field = field, SortingMode = SortingMode });
            }

            // OrderBy is deferred, so the sorted sequence is evaluated again each time it is
            // enumerated. Any mode other than Ascending or Descending keeps the filtered order.
            SortedDataSource = SortingMode switch
            {
                SortingMode.Ascending => FilteredDataSource.OrderBy(item => GetFieldValue(item, field)),
                SortingMode.Descending => FilteredDataSource.OrderByDescending(item => GetFieldValue(item, field)),
                _ => FilteredDataSource
            };
            // After sorting, the view shows the first PageSize rows of the sorted order. With local
            // paging those are page 1, so the pager returns to page 1 as well.
            if (!EnableDynamicPagination)
            {
                _currentPage = 1;
                _startPage = 1;
                _endPage = Math.Min(_totalPages, _pagerSize);
            }
            ItemList = SortedDataSource.Take(PageSize);
        }
    }
}
