/*
 * Renders a generic Blazor grid for rows of TValue as a table, building the render tree by hand
 * instead of from markup. Rows move through a pipeline: DataSource, then FilteredDataSource after
 * column filters or Search, then SortedDataSource after a sort, then ItemList for the current
 * page. The body and the on-screen aggregates read ItemList, while the footer counts and exports
 * read the wider sequences. OnParametersSet rebuilds this pipeline whenever the incoming rows
 * differ from its saved copy, and the paging handlers move _currentPage inside a sliding window of
 * page buttons _pagerSize wide. With EnableDynamicPagination the parent supplies the totals and
 * page, and is told of page and filter changes through callbacks.
 */
using System.Dynamic;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Shared.Components.Grid;

/// <summary>
/// DisposeAsync disposes the injected columns state handler and does nothing else; the grid
/// cascades itself to ChildContent in BuildRenderTree.
/// </summary>
public class ScomsGridView<TValue> : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Sort and Filter write to this parameter directly, so it also holds the grid's own current
    /// sort field. An empty or whitespace value means OnParametersSet applies no initial sort.
    /// </summary>
    [Parameter] public string SortField { get; set; } = string.Empty;
    [Parameter] public SortingMode SortingMode { get; set; } = SortingMode.Ascending;
    /// <summary>
    /// Holds the full row set. GetData, when set, overwrites it. OnParametersSet compares it
    /// element by element with _previousDataSource and rebuilds filtering, sorting and paging only
    /// when the rows differ.
    /// </summary>
    [Parameter] public IEnumerable<TValue> DataSource { get; set; } = new List<TValue>();
    /// <summary>
    /// Written into the style block as a pixel height for header and body rows.
    /// </summary>
    [Parameter] public int RowHeight { get; set; } = 30;
    /// <summary>
    /// Sets the rows per page and is the divisor in every page-count calculation. Without
    /// EnablePagination, OnParametersSet replaces it with the row count, or 1 when there are no
    /// rows, so one page holds everything. OnPageSizeChanged also overwrites it from the page-size
    /// select.
    /// </summary>
    [Parameter] public int PageSize { get; set; } = 10;
    /// <summary>
    /// Height, Width and MaxHeight are raw CSS values inserted with !important into the rule for
    /// this grid's id class. Height is also used in a calc() for the empty-message row.
    /// </summary>
    [Parameter] public string Height { get; set; } = "auto";
    [Parameter] public string Width { get; set; } = "auto";
    [Parameter] public string SpinnerContainerHeight { get; set; } = "300px";
    [Parameter] public string MaxHeight { get; set; } = "auto";
    /// <summary>
    /// Holds the column definitions, whose Visibility, FilterValue and FilterInput are changed in
    /// place by the grid. DynamicColumns and SetColumns replace the whole list.
    /// </summary>
    [Parameter] public List<GridColumn> Columns { get; set; } = new();
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment<TValue>? DetailTemplate { get; set; }
    [Parameter] public string EmptyMessage { get; set; } = "No records to display";
    [Parameter] public bool EnableBorder { get; set; }
    [Parameter] public bool TextWrap { get; set; } = true;
    /// <summary>
    /// Defaults to a new GUID per instance. It is used as the table id and in the class
    /// custom_grid_{Id}, so the size rules in the style block reach only this grid.
    /// </summary>
    [Parameter] public string Id { get; set; } = Guid.NewGuid().ToString();
    [Parameter] public bool EnableStripes { get; set; }
    [Parameter] public bool EnableHover { get; set; }
    /// <summary>
    /// Replaces only the cells inside the grid's own tr. The row keeps its click handler, colour
    /// and selection class, but gets no expander cell.
    /// </summary>
    [Parameter] public RenderFragment<TValue>? RowTemplate { get; set; }
    [Parameter] public EventCallback<GridColumn> FilterChanged { get; set; }
    /// <summary>
    /// When set, its result replaces DataSource during initialisation and in RefreshDataAsync, with
    /// ShowSpinner true while it runs.
    /// </summary>
    [Parameter] public Func<Task<IEnumerable<TValue>>>? GetData { get; set; }
    /// <summary>
    /// Replaces the whole row markup for each item, tr included. Such rows get no click handler, no
    /// selection class and no detail row.
    /// </summary>
    [Parameter] public RenderFragment<TValue>? BodyTemplate { get; set; }
    [Parameter] public RenderFragment? HeadingTemplate { get; set; }
    [Parameter] public bool EnableSorting { get; set; }
    [Parameter] public RenderFragment? GridHeaderContainer { get; set; }
    [Parameter] public bool EnableSerialNumberColumn { get; set; }
    [Parameter] public bool EnablePagination { get; set; }
    [Parameter] public EventCallback<TValue> OnRowClicked { get; set; }
    [Parameter] public EventCallback<GridSort> OnSort { get; set; }
    /// <summary>
    /// Returns a CSS colour for each row, written as the row's inline background-color.
    /// </summary>
    [Parameter] public Func<TValue, string>? SetGridRowColor { get; set; }
    /// <summary>
    /// When true, OnParametersSet builds one column per public property of the first row whenever
    /// the rows change.
    /// </summary>
    [Parameter] public bool DynamicColumns { get; set; }
    /// <summary>
    /// Compared with Equals against each rendered row to add the selected_row class. It is set by
    /// row clicks when RowSelectionHighlight is on, and by single-mode row expansion.
    /// </summary>
    [Parameter] public TValue? SelectedRow { get; set; }
    [Parameter] public bool RowSelectionHighlight { get; set; } = true;
    /// <summary>
    /// Holds the rows whose detail row is open, using TValue's default equality. Not a parameter,
    /// so only the grid's own handlers and direct callers change it.
    /// </summary>
    public HashSet<TValue> ExpandedRows { get; set; } = new();
    /// <summary>
    /// With this on, the parent owns paging. TotalRows, TotalPages and CurrentPage feed the page
    /// count and current page, and page or filter changes are reported through OnPageChanged and
    /// the column's OnSearchFilterChanged.
    /// </summary>
    [Parameter] public bool EnableDynamicPagination { get; set; }
    [Parameter] public int TotalRows { get; set; }
    [Parameter] public int CurrentPage { get; set; }
    /// <summary>
    /// When null under dynamic pagination, the page count is computed from TotalRows and PageSize
    /// instead.
    /// </summary>
    [Parameter] public int? TotalPages { get; set; }
    [Parameter] public EventCallback<int> OnPageChanged { get; set; }
    [Parameter] public string? Json { get; set; }
    /// <summary>
    /// Enables the column-selection dialog and makes SetColumns keep column state through
    /// ColumnsStateHandler.
    /// </summary>
    [Parameter] public bool AllowColumnsSelection { get; set; }
    /// <summary>
    /// Chooses between several open detail rows at once and a single open row in ToggleExpandedRow;
    /// it also changes the expander header cell.
    /// </summary>
    [Parameter] public bool EnableMultiExpansion { get; set; }
    [Parameter] public RenderFragment? FooterItemTemplate { get; set; }
    /// <summary>
    /// Stores column visibility for SetColumns and ColumnSelectionChanged, and is disposed with the
    /// grid.
    /// </summary>
    [Inject] public GridColumnsStateHandler ColumnsStateHandler { get; set; } = default!;

    /// <summary>
    /// Holds the rows left after the last column filter or Search, materialised as a list by those
    /// methods. OnParametersSet resets it to DataSource.
    /// </summary>
    public IEnumerable<TValue> FilteredDataSource { get; private set; } = new List<TValue>();
    /// <summary>
    /// Holds FilteredDataSource in the current sort order, or FilteredDataSource itself when
    /// unsorted. Paging and GetVisibleData read from here.
    /// </summary>
    public IEnumerable<TValue> SortedDataSource { get; set; } = new List<TValue>();

    /// <summary>
    /// One-based page number shown in the footer and highlighted in the pager.
    /// </summary>
    private int _currentPage = 1;
    /// <summary>
    /// Holds the rows of the current page, the only rows the body renders. CalculateSum and
    /// CalculateAverage also read it, so footer aggregates cover just this page.
    /// </summary>
    private IEnumerable<TValue> ItemList { get; set; } = new List<TValue>();
    /// <summary>
    /// _startPage and _endPage bound the window of numbered page buttons, inclusive. _pagerSize is
    /// the window width.
    /// </summary>
    private int _startPage = 1;
    private int _totalPages;
    private int _endPage = 0;
    private int _pagerSize = 5;
    /// <summary>
    /// Materialised copy of the last processed DataSource. Because it is a separate list, a later
    /// change to the parent's collection still differs from it under SequenceEqual.
    /// </summary>
    private IEnumerable<TValue> _previousDataSource = new List<TValue>();
    public bool ShowColumnsSelectionDialog { get; set; } = false;
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Options for the page-size select, filled by GeneratePageSizeList.
    /// </summary>
    private List<int> PageSizeList { get; set; } = new();

    /// <summary>
    /// Blazor renders once while this awaits, so the spinner appears. OnParametersSet runs after
    /// this completes, so the loaded rows then go through the normal pipeline.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (GetData is not null)
        {
            ShowSpinner = true;
            DataSource = await GetData().ConfigureAwait(false);
            ShowSpinner = false;
        }
    }
    
    /// <summary>
    /// Reloads through GetData and re-renders. StateHasChanged does not run OnParametersSet, so
    /// FilteredDataSource, ItemList and the page fields are rebuilt from the new rows only on the
    /// next parameter update.
    /// </summary>
    public async Task RefreshDataAsync()
    {
        if (GetData is not null)
        {
            ShowSpinner = true;
            DataSource = await GetData().ConfigureAwait(false);
            ShowSpinner = false;
        }
        // InvokeAsync dispatches the re-render onto the renderer's context, since the awaits above
        // use ConfigureAwait(false) and may resume elsewhere.
        InvokeAsync(StateHasChanged);
    }

    protected override void OnParametersSet()
    {
        // A parent passing null is treated as no rows, so the LINQ calls below always have a
        // sequence.
        DataSource ??= new List<TValue>();
        // When the rows match the saved copy, the user's current filter, sort and page are kept
        // across parent re-renders. Changes to other parameters alone, such as CurrentPage,
        // TotalPages or PageSize, therefore do not reset paging.
        if (DataSource.SequenceEqual(_previousDataSource)) return;
        if (DynamicColumns)
        {
            // Clearing empties the list instance that was passed in. Columns is then replaced with
            // one column per public property of the first row's runtime type, or with no columns
            // when there are no rows.
            Columns?.Clear();
            // Reads properties from the runtime type of the first row only, so later rows of other
            // types get columns that may not exist on them; GetFieldValue then yields null.
            var data = DataSource.FirstOrDefault()?.GetType().GetProperties();
            Columns = data?.Select(x => new GridColumn { Heading = x.Name, Field = x.Name }).ToList() ?? new();
        }


        // Saved before paging so the next OnParametersSet can compare against it.
        _previousDataSource = DataSource.ToList();
        // Any earlier filter or Search result is dropped here, though FilterValue strings stay on
        // the columns.
        FilteredDataSource = DataSource;
        SortedDataSource = DataSource;
        // Example: pagination off with 23 rows gives PageSize 23 and one page. With no rows it
        // gives 1, which keeps the division below from dividing by zero.
        PageSize = EnablePagination ? PageSize : DataSource.Any() ? DataSource.Count() : 1;
        ItemList = DataSource.Take(PageSize);
        if (!string.IsNullOrWhiteSpace(SortField))
        {
            // OrderBy on object keys uses the default comparer, so the field values must be
            // mutually comparable. Null values sort first in ascending order.
            SortedDataSource = SortingMode switch
            {
                SortingMode.Ascending => FilteredDataSource.OrderBy(item => GetFieldValue(item, SortField)),
                SortingMode.Descending => FilteredDataSource.OrderByDescending(item => GetFieldValue(item, SortField)),
                _ => FilteredDataSource
            };
            ItemList = SortedDataSource.Take(PageSize);
        }

        // The parent's TotalPages wins only under dynamic pagination; otherwise the count comes
        // from rows.
        if (EnableDynamicPagination && TotalPages.HasValue)
        {
            _totalPages = TotalPages.Value;
        }
        else
        {
            // Example: 23 client rows at PageSize 10 gives ceiling(2.3) = 3 pages. Under dynamic
            // pagination TotalRows is used, because DataSource need not hold every row.
            int count = EnableDynamicPagination ? TotalRows : DataSource.Count();
            _totalPages = (int)Math.Ceiling((decimal)count / PageSize);
        }

        // Client-side paging always returns to page 1 when rows change; dynamic paging takes the
        // parent's page.
        _currentPage = EnableDynamicPagination ? CurrentPage : 1;
        // At most _pagerSize page buttons are shown. With more pages, the window is 1–5; with
        // fewer, it runs from 1 to the last page.
        _startPage = 1;
        _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
        // Rebuilds the page-size options from the new filtered count and PageSize.
        GeneratePageSizeList();
    }

    /// <summary>
    /// Dictionary rows are looked up by key, and a missing key gives null. Other rows are read by
    /// public property name, and a missing property or a null value gives null, which sorts first.
    /// </summary>
    private static object GetFieldValue(TValue item, string field)
    {
        // Checked first, so dictionary rows such as ExpandoObject are read by key rather than
        // through their own properties.
        if (item is IDictionary<string, object?> dict)
            return dict.TryGetValue(field, out var value) ? value! : null!;

        // The property is looked up on the runtime type on each call, so properties of derived
        // types are found.
        return item?.GetType().GetProperty(field)?.GetValue(item)!;
    }

    /// <summary>
    /// Called from column header clicks. Repeated clicks on one field cycle Ascending, Descending,
    /// None; a new field starts at Ascending. ItemList becomes the first PageSize rows of the new
    /// order.
    /// </summary>
    private void Sort(string field)
    {
        if (string.IsNullOrWhiteSpace(field)) return;

        // Example: sorted ascending by Name, a second click on Name gives Descending and a third
        // gives None, which restores the filter order.
        if (SortField == field)
        {
            SortingMode = SortingMode switch
            {
                SortingMode.None => SortingMode.Ascending,
                SortingMode.Ascending => SortingMode.Descending,
                _ => SortingMode.None
            };
        }
        else
        {
            SortField = field;
            SortingMode = SortingMode.Ascending;
        }

        // OnSort is started without being awaited, and the grid still sorts its own rows whatever
        // the parent does.
        if (OnSort.HasDelegate)
            OnSort.InvokeAsync(new GridSort { Field = field, SortingMode = SortingMode });

        // Sorting always starts from FilteredDataSource, so any active filter still applies.
        SortedDataSource = SortingMode switch
        {
            SortingMode.Ascending => FilteredDataSource.OrderBy(item => GetFieldValue(item, field)),
            SortingMode.Descending => FilteredDataSource.OrderByDescending(item => GetFieldValue(item, field)),
            _ => FilteredDataSource
        };
        ItemList = SortedDataSource.Take(PageSize);
    }

    /// <summary>
    /// Every page change ends here. The slice comes from SortedDataSource, so filter and sort both
    /// apply.
    /// </summary>
    private void GetItemsForPage(int page)
    {
        _currentPage = page;
        // Example: page 3 at PageSize 10 skips 20 rows and takes rows 21 to 30. A page past the
        // end gives an empty slice and the empty message.
        ItemList = SortedDataSource.Skip((page - 1) * PageSize).Take(PageSize);
    }

    /// <summary>
    /// The clicked button lies inside the current window, so only the page changes. The parent is
    /// told first under dynamic pagination, then the local slice is taken.
    /// </summary>
    private void PaginationBtnClicked(int page)
    {
        if (EnableDynamicPagination && OnPageChanged.HasDelegate)
        {
            OnPageChanged.InvokeAsync(page);
        }

        GetItemsForPage(page);
    }

    /// <summary>
    /// Returns early on page 1, so neither OnPageChanged nor a re-slice happens.
    /// </summary>
    private void FirstPage()
    {
        if (_currentPage == 1) return;
        _currentPage = 1;
        _startPage = 1;
        // Example: 12 pages gives window 1 to 5; 3 pages gives 1 to 3.
        _endPage = Math.Min(_totalPages, _pagerSize);
        if (EnableDynamicPagination && OnPageChanged.HasDelegate)
        {
            OnPageChanged.InvokeAsync(_currentPage);
        }

        GetItemsForPage(_currentPage);
    }

    /// <summary>
    /// Jumps to the last page and moves the window to the last block, aligned on multiples of
    /// _pagerSize.
    /// </summary>
    private void LastPage()
    {
        if (_currentPage == _totalPages) return;

        _currentPage = _totalPages;
        // Example: 10 pages gives 10 % 5 = 0, so the window is 6 to 10. 12 pages gives 12 - 2 + 1
        // = 11, so the window is 11 to 12.
        if (_totalPages % _pagerSize == 0)
        {
            _startPage = _totalPages - _pagerSize + 1;
        }
        else
        {
            _startPage = _totalPages - (_totalPages % _pagerSize) + 1;
        }

        _endPage = _totalPages;
        if (EnableDynamicPagination && OnPageChanged.HasDelegate)
        {
            OnPageChanged.InvokeAsync(_currentPage);
        }

        GetItemsForPage(_currentPage);
    }

    /// <summary>
    /// Moves one page forward. The window slides only when the new page passes _endPage, and it
    /// then starts at the new page.
    /// </summary>
    private void NextPage()
    {
        if (_currentPage >= _totalPages) return;
        _currentPage++;
        // Example: window 1 to 5, page 5 becomes 6, so the window becomes 6 to 10. With only 7
        // pages it becomes 6 to 7.
        if (_currentPage > _endPage)
        {
            _startPage = _currentPage;
            _endPage = Math.Min(_totalPages, _startPage + _pagerSize - 1);
        }

        if (EnableDynamicPagination && OnPageChanged.HasDelegate)
        {
            OnPageChanged.InvokeAsync(_currentPage);
        }

        GetItemsForPage(_currentPage);
    }

    /// <summary>
    /// Moves one page back. The window slides only when the new page falls before _startPage, and
    /// it then ends at the new page.
    /// </summary>
    private void PreviousPage()
    {
        if (_currentPage <= 1) return;

        _currentPage--;
        // Example: window 6 to 10, page 6 becomes 5, so _startPage = max(1, 5 - 5 + 1) = 1 and the
        // window is 1 to 5.
        if (_currentPage < _startPage)
        {
            _startPage = Math.Max(1, _currentPage - _pagerSize + 1);
            _endPage = _currentPage;
        }

        if (EnableDynamicPagination && OnPageChanged.HasDelegate)
        {
            OnPageChanged.InvokeAsync(_currentPage);
        }

        GetItemsForPage(_currentPage);
    }

    /// <summary>
    /// Backs the window up one block and shows its first page. This method and
    /// NextPaginationSection change the page without raising OnPageChanged.
    /// </summary>
    private void PreviousPaginationSection()
    {
        if (_startPage <= 1) return;

        // Example: window 11 to 12 becomes 6 to 10, and 6 to 10 becomes 1 to 5; page 6 or page 1
        // is then shown.
        _startPage = Math.Max(1, _startPage - _pagerSize);
        _endPage = _startPage + _pagerSize - 1;
        GetItemsForPage(_startPage);
    }

    private void NextPaginationSection()
    {
        if (_endPage >= _totalPages) return;

        // Advances the window by _pagerSize, clamped to the last page, and shows its first page.
        // With 12 pages, 1–5 becomes 6–10, then 11–12; with 10 pages, 1–5 becomes 6–10.
        _endPage = Math.Min(_totalPages, _endPage + _pagerSize);
        if (_endPage == _totalPages)
        {
            // Example: with 12 pages, (12 - 1) % 5 = 1, so the start is 12 - 1 = 11. With 10
            // pages, (10 - 1) % 5 = 4, so the start is 6.
            _startPage = _totalPages - (_totalPages - 1) % _pagerSize;
        }
        else
        {
            _startPage = _endPage - _pagerSize + 1;
        }

        GetItemsForPage(_startPage);
    }


    /// <summary>
    /// Gives the item's position in FilteredDataSource, in filter order rather than sort order, or
    /// -1 when absent. The sequence is copied to a list on each call.
    /// </summary>
    private int IndexOf(TValue item)
    {
        return FilteredDataSource.ToList().IndexOf(item);
    }

    /// <summary>
    /// Runs on every keystroke of a filter input, and from FilterAsync. Under dynamic pagination it
    /// only records the value and hands it to the column's OnSearchFilterChanged. Otherwise it
    /// filters the full DataSource, clears any sort and returns to page 1.
    /// </summary>
    private async Task Filter(GridColumn column, ChangeEventArgs args)
    {
        // The value is written both to the grid's own column matched by Field and to the column
        // passed in, which may be a different instance when it comes from FilterAsync. When no
        // grid column has that Field, the null-forgiving access throws.
        var targetColumn = Columns.FirstOrDefault(x => x.Field == column.Field);
        targetColumn!.FilterValue = args?.Value?.ToString();

        // Handle Dynamic Pagination
        if (EnableDynamicPagination)
        {
            column.FilterValue = args?.Value?.ToString();
            // If dynamic pagination is enabled, emit the filter event
            if (column.OnSearchFilterChanged.HasDelegate)
            {
                await column.OnSearchFilterChanged.InvokeAsync(args?.Value?.ToString()).ConfigureAwait(false);
            }
            return; // Stop further processing, as the parent is handling data
        }

        // Handle Internal Filtering
        column.FilterValue = args?.Value?.ToString();
        // Filtering clears the sort so the header arrows and SortedDataSource agree. Starting
        // again from DataSource lets a shortened filter bring rows back.
        SortField = string.Empty;
        SortingMode = SortingMode.None;
        FilteredDataSource = DataSource.ToList();

        // Equals applies only the edited column's value, matched exactly and ignoring case. The
        // other branches apply every column's FilterValue together. Example: Name "an" and City
        // "os" keep a row only when Name contains "an" and City contains "os". An empty value on
        // the edited column falls to the last branch; a row whose field is null fails any
        // non-empty filter on that field.
        FilteredDataSource = column switch
        {
            { ColumnFilterType: ColumnFilterType.Equals } when !string.IsNullOrWhiteSpace(column.FilterValue)
                #pragma warning disable CA1310
                => FilteredDataSource.Where(item => GetFieldValue(item, column.Field)?.ToString()?.Equals(column.FilterValue, StringComparison.OrdinalIgnoreCase) == true).ToList(),

            { ColumnFilterType: ColumnFilterType.StartWith } when !string.IsNullOrWhiteSpace(column.FilterValue)
                => FilteredDataSource.Where(item => Columns.All(col =>
                    string.IsNullOrWhiteSpace(col.FilterValue)
                    || GetFieldValue(item, col.Field)?.ToString()?.StartsWith(col.FilterValue, StringComparison.OrdinalIgnoreCase) == true))
                .ToList(),

            _ => FilteredDataSource.Where(item => Columns.All(col =>
                    string.IsNullOrWhiteSpace(col.FilterValue)
                    || GetFieldValue(item, col.Field)?.ToString()?.Contains(col.FilterValue, StringComparison.OrdinalIgnoreCase) == true))
                .ToList(),
            #pragma warning restore CA1310
        };

        // The filtered rows become the unsorted order that paging reads.
        SortedDataSource = FilteredDataSource;
        // Example: 7 matching rows at PageSize 5 gives 2 pages; no matches gives 0 pages and an
        // empty window.
        _totalPages =
            EnableDynamicPagination && TotalPages is
                not null ? TotalPages.Value : (int)Math.Ceiling((decimal)FilteredDataSource?.Count()! / PageSize);
        _startPage = 1;
        _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
        _currentPage = 1;
        GetItemsForPage(_currentPage);
        // The page-size options follow the filtered count, so they shrink as the filter narrows.
        GeneratePageSizeList();
    }

    /// <summary>
    /// Offers every multiple of PageSize below the filtered count, plus the count itself. Example:
    /// 23 rows at PageSize 10 gives 10, 20, 23; 20 rows gives 10, 20; no rows leaves the list
    /// empty.
    /// </summary>
    private void GeneratePageSizeList()
    {
        PageSizeList?.Clear();
        var totalItems = FilteredDataSource?.Count() ?? 0;
        var pageSize = PageSize;

        int currentSize = 0;

        // Stops before a multiple that reaches the total, so the total is added once below instead
        // of being repeated.
        while (totalItems > currentSize + pageSize)
        {
            currentSize += pageSize;
            PageSizeList?.Add(currentSize);
        }

        // Adds the remainder size, such as 23, only when the last multiple fell short of it.
        if (totalItems > currentSize)
        {
            PageSizeList?.Add(totalItems);
        }
    }

    /// <summary>
    /// Handles the page-size select. It recomputes pages from the filtered rows and returns to page
    /// 1, but leaves PageSizeList and the window width unchanged.
    /// </summary>
    private void OnPageSizeChanged(ChangeEventArgs args)
    {
        // The option value arrives as a string such as "20"; Convert.ToInt32 parses it. Example:
        // 20 with 23 filtered rows gives 2 pages.
        PageSize = Convert.ToInt32(args.Value);
        _totalPages = (int)Math.Ceiling((decimal)FilteredDataSource.Count() / (decimal)PageSize);
        _startPage = 1;
        _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
        _currentPage = 1;
        GetItemsForPage(_currentPage);
    }
    
    /// <summary>
    /// Each row's click arrives here unless a cell or the expander stopped propagation.
    /// </summary>
    private async Task HandleRowClickedAsync(TValue value)
    {
        // With highlighting off, SelectedRow stays as the parent set it, so only the parent's
        // value drives the selected_row class.
        if (RowSelectionHighlight)
        {
            SelectedRow = value;
        }
        
        if (OnRowClicked.HasDelegate) await OnRowClicked.InvokeAsync(value).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Sorting happens before the column's own callback, so that callback sees the new sort state.
    /// </summary>
    private async Task OnColumnHeaderClickedAsync(GridColumn column)
    {
        if (EnableSorting && column.Sortable)
        {
            Sort(column?.Field!);
        }

        // Raised for every header click, including on columns that are not sortable.
        if (column.OnColumHeaderClicked.HasDelegate) await column.OnColumHeaderClicked.InvokeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Adds only the rows of the current page. Values are parsed from their text with
    /// decimal.TryParse, so anything unparsable is skipped. Example: 2, "x", null and 3.5 give 5.5;
    /// an empty page gives 0.
    /// </summary>
    private decimal CalculateSum(string columnField)
    {
        if (ItemList == null || !ItemList.Any()) return 0;

        decimal sum = 0;
        foreach (var item in ItemList)
        {
            var value = GetFieldValue(item, columnField);
            // ToString and TryParse both use the current culture, so decimal separators follow it.
            if (value != null && decimal.TryParse(value.ToString(), out decimal numericValue))
            {
                sum += numericValue;
            }
        }

        return sum;
    }

    /// <summary>
    /// Averages only the parseable values on the current page. Example: 2, "x" and 4 give 3, not 2.
    /// </summary>
    private decimal CalculateAverage(string columnField)
    {
        if (ItemList == null || !ItemList.Any()) return 0;

        List<decimal> values = new List<decimal>();
        foreach (var item in ItemList)
        {
            var value = GetFieldValue(item, columnField);
            if (value != null && decimal.TryParse(value.ToString(), out decimal numericValue))
            {
                values.Add(numericValue);
            }
        }

        // Returns 0 when nothing on the page parses, because Average on an empty list would throw.
        if (values.Count == 0) return 0;
        return values.Average();
    }

    /// <summary>
    /// Handles a checkbox in the column dialog. It flips Visibility on the grid's column and passes
    /// that same instance to the state handler to record.
    /// </summary>
    private void ColumnSelectionChanged(bool visibility, string field)
    {
        var column = Columns.FirstOrDefault(c => c.Field == field);
        if (column is not null)
        {
            column.Visibility = visibility;
        }

        // The handler is called even when no column matched the field.
        ColumnsStateHandler.UpdateColumn(column!);
    }

    private async Task HandleFilterChangedAsync(GridColumn gridColumn)
    {
        if (FilterChanged.HasDelegate)
        {
            await FilterChanged.InvokeAsync(gridColumn).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Handles the expander button. In multi mode each row toggles on its own; in single mode
    /// opening a row closes any other.
    /// </summary>
    private void ToggleExpandedRow(TValue item)
    {
        if (EnableMultiExpansion)
        {
            // HashSet.Add returns false when the row was already open, which turns the add into a
            // toggle.
            if (!ExpandedRows.Add(item))
            {
                ExpandedRows.Remove(item);
            }
        }
        else
        {
            // Opening a row in single mode also makes it SelectedRow, whether or not
            // RowSelectionHighlight is on.
            if (ExpandedRows.Contains(item))
            {
                ExpandedRows.Remove(item);
            }
            else
            {
                ExpandedRows.Clear();
                ExpandedRows.Add(item);
                SelectedRow = item;
            }
        }
    }

    /// <summary>
    /// Replaces the column list and, with AllowColumnsSelection, restores saved column state. It
    /// returns without change while the current Columns is null; the default is an empty list.
    /// </summary>
    public void SetColumns(List<GridColumn> columns)
    {
        // Only the existing list is checked here, not the argument.
        if (Columns is null) return;
        Columns = columns;
        if (AllowColumnsSelection)
        {
            var visibleColumns = ColumnsStateHandler?.GetColumns();
            // Saved columns are reused only when their count matches and every saved Field exists
            // in the new list. Example: four new columns and four saved ones with the same fields
            // keep the saved instances and their Visibility.
            if (visibleColumns?.Count == Columns.Count &&
                visibleColumns!.All(c => Columns.Any(c1 => c1.Field == c.Field)))
            {
                Columns = visibleColumns!;
                InvokeAsync(StateHasChanged);
                return;
            }

            // Otherwise the new columns are stored as the new state and read back, so Columns then
            // holds what the handler returns.
            ColumnsStateHandler?.SetColumns(Columns);
            Columns = ColumnsStateHandler?.GetColumns()!;
        }

        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Applies one text search across all values of each row, starting from the full DataSource.
    /// Column filters are therefore replaced rather than combined, the sort is cleared, and the
    /// grid returns to page 1.
    /// </summary>
    public void Search(string searchText)
    {
        SortField = string.Empty;
        SortingMode = SortingMode.None;
        FilteredDataSource = DataSource.ToList();

        // The check is on the declared TValue, so dictionary row types such as ExpandoObject are
        // searched by their values.
        if (typeof(IDictionary<string, object>).IsAssignableFrom(typeof(TValue)))
        {
            FilteredDataSource = FilteredDataSource.Where(item =>
            {
                var dict = item as IDictionary<string, object>;
                // An empty searchText matches any non-null value, so only rows whose values are
                // all null drop out. A null searchText makes Contains throw.
                return dict!.Values.Any(value => value != null && value.ToString()!.Contains(searchText, StringComparison.OrdinalIgnoreCase));
            }).ToList();
        }
        else
        {
            // Properties are read from TValue, not from each row's runtime type. A property whose
            // text is null or empty never matches.
            var properties = typeof(TValue).GetProperties();
            FilteredDataSource = FilteredDataSource.Where(item =>
                properties.Select(prop => prop.GetValue(item)?.ToString())
                    .Any(value => !string.IsNullOrEmpty(value)
                                  && value.Contains(searchText, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        SortedDataSource = FilteredDataSource;
        _totalPages =
            EnableDynamicPagination && TotalPages is
                not null ? TotalPages.Value : (int)Math.Ceiling((decimal)FilteredDataSource?.Count()! / PageSize);
        _startPage = 1;
        _endPage = _totalPages > _pagerSize ? _pagerSize : _totalPages;
        _currentPage = 1;
        GetItemsForPage(_currentPage);
    }

    /// <summary>
    /// Reapplies each given column's FilterValue through Filter, one at a time on the renderer's
    /// context. A null or empty list does nothing.
    /// </summary>
    public async Task FilterAsync(List<GridColumn>? columns)
    {
        if (columns is null || !columns.Any())
        {
            return;
        }

        foreach (var col in columns)
        {
            // Each call starts from DataSource, but the contains and StartWith branches read every
            // column's FilterValue. The last call therefore yields the combined result, unless
            // that column uses Equals.
            await InvokeAsync(() => Filter(col, new ChangeEventArgs { Value = col.FilterValue })).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Without AllowColumnsSelection the call does nothing.
    /// </summary>
    public void ShowColumnSelector()
    {
        if (AllowColumnsSelection) ShowColumnsSelectionDialog = true;
    }

    /// <summary>
    /// Returns the columns that are both visible and exportable, the set GetVisibleData reads.
    /// </summary>
    public List<GridColumn> GetVisibleColumns()
    {
        return Columns.Where(c => c.Visibility && c.Exportable)
            .ToList();
    }

    /// <summary>
    /// Maps Field to Heading for the same column set; two such columns with one Field make
    /// ToDictionary throw.
    /// </summary>
    public Dictionary<string, string> GetExportColumns()
    {
        return Columns
            .Where(c => c.Exportable && c.Visibility)
            .ToDictionary(c => c.Field, c => c.Heading!);
    }
    
    /// <summary>
    /// Export rows come from SortedDataSource, so every filtered row is included, not just the
    /// current page. Values are read as in GetFieldValue: dictionary rows by key, others by
    /// public property.
    /// </summary>
    public List<dynamic> GetVisibleData()
    {
        var visibleColumns = GetVisibleColumns();
        var filteredData = new List<dynamic>();

        foreach (var item in  SortedDataSource)
        {
            IDictionary<string, object?> record = new ExpandoObject();
            foreach (var column in visibleColumns)
            {
                var value = GetFieldValue(item, column.Field);
                // Enum values are exported as their names; every other value is stored as read.
                if (value != null && value.GetType().IsEnum)
                {
                    record.Add(column.Field, value.ToString());
                }
                else
                {
                    record.Add(column.Field, value);
                }
            }
            
            filteredData.Add(record);
        }

        // The totals row is added only when some exported column has ShowAggregate. It sums every
        // filtered row, not just the current page that the on-screen footer uses.
        if (visibleColumns.Any(x => x.ShowAggregate))
        {
            
            IDictionary<string, object?> sumRecord = new ExpandoObject();

            foreach (var column in visibleColumns)
            {
                if (column.ShowAggregate)
                {
                    // Convert.ToDecimal throws for values it cannot convert, such as non-numeric
                    // strings, unlike the TryParse in CalculateSum.
                    var values = SortedDataSource
                        .Select(item => GetFieldValue(item, column.Field))
                        .Where(value => value != null)
                        .Select(Convert.ToDecimal)
                        .ToList();

                    if (values.Any())
                    {
                        var sum = values.Sum();
                        sumRecord.Add(column.Field, sum);
                    }
                    else
                    {
                        
                        sumRecord.Add(column.Field, null);
                    }
                }
                else
                {
                    // Columns without an aggregate get null, so the totals row has the same keys
                    // as the data rows. Aggregate columns always get a sum here, whatever their
                    // AggregateType.
                    sumRecord.Add(column.Field, null);
                }
            }
            filteredData.Add(sumRecord);
        }
        return filteredData;
    }

    /// <summary>
    /// Nothing is awaited, so a completed ValueTask is returned.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        ColumnsStateHandler?.Dispose();
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// Any alignment other than Left or Center renders as right.
    /// </summary>
    private static string GetTextAlign(ColumnAlignment alignment) => alignment switch
    {
        ColumnAlignment.Left => "left",
        ColumnAlignment.Center => "center",
        _ => "right"
    };

    /// <summary>
    /// Emits, in order, the cascaded grid content, the column-selection dialog and the style
    /// blocks. Sequence numbers are fixed constants; the renderer diffs by them, so each call site
    /// keeps its own number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The grid passes itself as a CascadingValue around BuildGridContent, so components in
        // ChildContent can receive this grid instance.
        builder.OpenComponent<CascadingValue<ScomsGridView<TValue>>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)BuildGridContent);
        builder.CloseComponent();

        // The dialog is always in the tree, and ShowDialog controls whether it shows. Closing it
        // only resets ShowColumnsSelectionDialog.
        builder.OpenComponent<ScomsDialog>(185);
        builder.AddComponentParameter(186, "ShowDialog", ShowColumnsSelectionDialog);
        builder.AddComponentParameter(187, "Width", "300px");
        builder.AddComponentParameter(188, "ShowAsPanel", true);
        builder.AddComponentParameter(189, "ShowFooter", false);
        builder.AddComponentParameter(190, "EnableOverlayClick", true);
        builder.AddComponentParameter(191, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowColumnsSelectionDialog = false));
        builder.AddComponentParameter(192, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(193, "Select Columns")));
        builder.AddComponentParameter(194, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(195, "div");
            contentBuilder.OpenComponent<ScomsListViewComponent<GridColumn>>(196);
            // Lists every column, hidden ones included. Each checkbox captures its column's Field,
            // so toggling reaches ColumnSelectionChanged for that column.
            contentBuilder.AddComponentParameter(197, "DataSource", Columns);
            contentBuilder.AddComponentParameter(198, "Template", (RenderFragment<GridColumn>)(context => itemBuilder =>
            {
                itemBuilder.OpenElement(199, "div");
                itemBuilder.OpenElement(200, "div");
                itemBuilder.OpenComponent<ScomsCheckbox>(201);
                itemBuilder.AddComponentParameter(202, "Label", context.Heading);
                itemBuilder.AddComponentParameter(203, "Checked", context.Visibility);
                itemBuilder.AddComponentParameter(204, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool visible) => ColumnSelectionChanged(visible, context.Field)));
                itemBuilder.CloseComponent();
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            }));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // The general custom_grid rules apply to every grid on the page; only the rules under
        // custom_grid_{Id} are limited to this instance.
        builder.OpenElement(206, "style");
        builder.AddMarkupContent(207,
            "\n    .custom_grid input {\n        border: 1px solid whitesmoke;\n    }\n\n" +
            "    .sort_icon {\n        font-weight: normal;\n        color: rgba(0, 0, 0, 0.5);\n    }\n\n    ");
        // Example: Height "400px" produces ".custom_grid_{Id} { height: 400px!important; ... }"
        // for this grid's wrapper div.
        builder.AddContent(208, ".custom_grid_" + Id);
        builder.AddMarkupContent(209, " {\n        height: ");
        builder.AddContent(210, Height);
        builder.AddMarkupContent(211, "!important;\n        width: ");
        builder.AddContent(2111, Width);
        builder.AddMarkupContent(2112, "!important;\n        max-height: ");
        builder.AddContent(212, MaxHeight);
        builder.AddMarkupContent(213, "!important;\n    }\n\n    .custom_grid thead tr, .custom_grid tbody tr {\n        height: ");
        builder.AddContent(214, RowHeight);
        builder.AddMarkupContent(215,
            "px !important;\n    }\n\n" +
            "    .custom_grid th, .custom_grid td {\n        font-size: 0.9rem;\n        vertical-align: middle;\n    }\n\n" +
            "    .selected_row {\n        background-color: rgba(0, 0, 0, 0.1) !important;\n    }\n");
        builder.CloseElement();

        // When TextWrap is true, a second style block sets white-space: nowrap on all header and
        // body cells.
        if (TextWrap)
        {
            builder.AddMarkupContent(216, "<style>\n        .custom_grid th, .custom_grid td {\n            white-space: nowrap;\n        }\n    </style>");
        }
    }

    /// <summary>
    /// Builds a card holding ChildContent, then a responsive wrapper around the table with its
    /// header and body, then the footer inside the card.
    /// </summary>
    private void BuildGridContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card");
        builder.AddContent(5, ChildContent);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-body p-0 m-0");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "table-responsive custom_grid custom_grid_" + Id);
        builder.OpenElement(11, "table");
        builder.AddAttribute(12, "id", Id);
        // Empty slots for unset options leave extra spaces in the class list, which browsers
        // ignore.
        builder.AddAttribute(13, "class", "table mb-0 table-sm " + (EnableHover ? "table-hover" : "") + " " + (EnableBorder ? "table-bordered" : "") + " " + (EnableStripes ? "table-striped" : ""));

        BuildHeader(builder);
        BuildBody(builder);

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        BuildFooter(builder);

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the heading row, or HeadingTemplate in its place, then a filter row when any column
    /// is filterable. The filter row appears even when HeadingTemplate is set.
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "thead");
        // HeadingTemplate replaces the whole heading row, including the expander header cell and
        // the sort arrows.
        if (HeadingTemplate is not null)
        {
            builder.AddContent(15, HeadingTemplate);
        }
        else
        {
            builder.OpenElement(16, "tr");
            // An extra leading cell keeps headings above their data when rows have an expander
            // cell. In multi mode it clears every open row when clicked.
            if (DetailTemplate is not null)
            {
                if (EnableMultiExpansion)
                {
                    builder.OpenElement(17, "th");
                    builder.AddAttribute(18, "style", "width: 30px!important; cursor: pointer;");
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExpandedRows.Clear()));
                    builder.AddAttribute(20, "title", "Collapse");
                    builder.AddMarkupContent(21, "<i class=\"fa-solid fa-down-left-and-up-right-to-center\"></i>");
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(22, "<th></th>");
                }
            }

            foreach (var column in Columns.Where(x => x.Visibility))
            {
                // Sortable headers get a flex layout with a sort-arrow slot. Others get a single
                // cell with the column width, but both route clicks to OnColumnHeaderClickedAsync.
                if (EnableSorting && column.Sortable)
                {
                    builder.OpenElement(23, "th");
                    builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnColumnHeaderClickedAsync(column)));
                    builder.AddAttribute(25, "style", "text-align: " + GetTextAlign(column.Alignment) + ";cursor: pointer; user-select: none");
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "d-flex gap-2");
                    builder.OpenElement(28, "div");
                    if (column.HeadingTemplate is not null)
                    {
                        builder.AddContent(29, column.HeadingTemplate);
                    }
                    else
                    {
                        builder.AddContent(30, column.Heading);
                    }
                    builder.CloseElement();
                    builder.OpenElement(32, "div");
                    if (column.Sortable && !string.IsNullOrWhiteSpace(column.Field))
                    {
                        builder.OpenElement(33, "span");
                        builder.AddAttribute(34, "class", "sort_icon");
                        // An arrow shows only on the active sort field; SortingMode.None shows
                        // none.
                        if (column.Field == SortField && SortingMode == SortingMode.Ascending)
                        {
                            builder.AddMarkupContent(35, "<i class=\"fa fa-arrow-up\"></i>");
                        }
                        else if (column.Field == SortField && SortingMode == SortingMode.Descending)
                        {
                            builder.AddMarkupContent(36, "<i class=\"fa fa-arrow-down\"></i>");
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    // Only this branch writes column.Width on the heading cell.
                    builder.OpenElement(37, "th");
                    builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnColumnHeaderClickedAsync(column)));
                    builder.AddAttribute(39, "style", "text-align: " + GetTextAlign(column.Alignment) + "; cursor: pointer; width: " + column.Width + "!important;");
                    if (column.HeadingTemplate is not null)
                    {
                        builder.AddContent(40, column.HeadingTemplate);
                    }
                    else
                    {
                        builder.AddContent(41, column.Heading);
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        // Hidden columns get no filter cell, and the leading empty cell mirrors the expander
        // column.
        if (Columns?.Any(x => x.Filterable) == true)
        {
            builder.OpenElement(42, "tr");
            if (DetailTemplate is not null)
            {
                builder.AddMarkupContent(43, "<th style=\"width: 30px!important;\"></th>");
            }

            foreach (var column in Columns.Where(x => x.Visibility))
            {
                builder.OpenElement(44, "td");
                builder.AddAttribute(45, "style", "text-align: " + GetTextAlign(column.Alignment) + "; width: " + column.Width + "!important;");
                if (column.Filterable)
                {
                    // The input's value is written one way from FilterValue; typing reaches the
                    // grid only through the oninput handler below.
                    builder.OpenElement(46, "input");
                    builder.AddAttribute(47, "id", column.Id);
                    builder.AddAttribute(48, "type", "search");
                    builder.AddAttribute(49, "autofocus", column.AutoFocus);
                    builder.AddAttribute(50, "placeholder", column.Heading);
                    builder.AddAttribute(51, "class", "form-control form-control-sm");
                    builder.AddAttribute(52, "value", column.FilterValue);
                    // onchange fires when the edit is committed and raises FilterChanged; oninput
                    // filters on every keystroke.
                    builder.AddAttribute(53, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => HandleFilterChangedAsync(column)));
                    builder.AddAttribute(54, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => Filter(column, e)));
                    // Stores the rendered input on the column so other code can reach the element,
                    // for example to focus it.
                    builder.AddElementReferenceCapture(55, input => column.FilterInput = input);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Shows a spinner row or an empty-message row and returns early, so no aggregate row appears
    /// then. Otherwise it emits one row per item of ItemList, an optional detail row after each,
    /// and an aggregate row.
    /// </summary>
    private void BuildBody(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenElement(55, "tr");
            builder.AddAttribute(56, "style", "min-height: 50px!important; height: " + SpinnerContainerHeight + "!important;");
            builder.OpenElement(57, "td");
            builder.AddAttribute(58, "class", "p-2");
            // The colspan counts all columns, hidden ones included.
            builder.AddAttribute(59, "colspan", Columns?.Count);
            builder.AddAttribute(60, "style", "text-align: center");
            builder.OpenComponent<ScomsSpinner>(61);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        // An empty current page shows EmptyMessage, whether the data is empty or a filter matched
        // nothing.
        if (ItemList?.Any() == false)
        {
            builder.OpenElement(62, "tr");
            builder.AddAttribute(63, "style", "min-height: 50px!important; height: calc(" + Height + " - 70px)");
            builder.OpenElement(64, "td");
            builder.AddAttribute(65, "class", "p-2");
            builder.AddAttribute(66, "colspan", Columns?.Count);
            builder.AddAttribute(67, "style", "text-align: center");
            builder.AddContent(68, EmptyMessage);
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        builder.OpenElement(69, "tbody");
        foreach (var item in ItemList!)
        {
            // The continue skips the detail row for this item as well.
            if (BodyTemplate is not null)
            {
                builder.AddContent(70, BodyTemplate(item));
                continue;
            }

            builder.OpenElement(71, "tr");
            // Each closure captures its own foreach item, so every row reports the row that was
            // clicked.
            builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowClickedAsync(item)));
            builder.AddAttribute(73, "style", (SetGridRowColor is not null ? "background-color:" + SetGridRowColor(item) + ";" : "") + " " + (OnRowClicked.HasDelegate ? "cursor:pointer!important;" : ""));
            // Uses TValue's Equals, so value-equal rows of a record type are all highlighted.
            builder.AddAttribute(74, "class", SelectedRow is not null && SelectedRow.Equals(item) ? "selected_row" : "");
            // RowTemplate output fills the grid's tr, so the row still has its click, colour and
            // selection handling.
            if (RowTemplate is not null)
            {
                builder.AddContent(75, RowTemplate(item));
            }
            else
            {
                if (DetailTemplate is not null)
                {
                    builder.OpenElement(76, "td");
                    // Stops the expander click from also reaching the row's click handler.
                    builder.AddEventStopPropagationAttribute(77, "onclick", true);
                    builder.OpenElement(78, "button");
                    builder.AddAttribute(79, "class", "btn btn-sm bg-transparent text-black border-0 p-0 px-1");
                    builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleExpandedRow(item)));
                    if (ExpandedRows?.Contains(item) ?? false)
                    {
                        builder.AddMarkupContent(81, "<i class=\"fa fa-chevron-down\"></i>");
                    }
                    else
                    {
                        builder.AddMarkupContent(82, "<i class=\"fa fa-chevron-right\"></i>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }

                foreach (var column in Columns.Where(x => x.Visibility))
                {
                    builder.OpenElement(83, "td");
                    // Each column chooses whether a click in its cell also reaches the row click.
                    builder.AddEventStopPropagationAttribute(84, "onclick", column.StopPropagation);
                    builder.AddAttribute(85, "style", "text-align: " + GetTextAlign(column.Alignment) + ";min-width: " + column.MinWidth + "!important;max-width: " + column.MaxWidth + "!important;width: " + column.Width + "!important;");
                    if (column.Template is not null)
                    {
                        builder.AddContent(86, column.Template(item));
                    }
                    else if (string.IsNullOrWhiteSpace(column.Format))
                    {
                        // A null value renders nothing; other values render through their own text
                        // form.
                        builder.AddContent(87, GetFieldValue(item, column.Field));
                    }
                    else
                    {
                        // Format is a composite format string, such as "{0:N2}", with the field
                        // value as argument 0, so 1234.5 renders as 1,234.50 under an English
                        // culture.
                        builder.AddContent(88, string.Format(column.Format, GetFieldValue(item, column.Field)));
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // The detail row spans every column plus the expander cell.
            if (DetailTemplate is not null && ExpandedRows?.Contains(item) == true)
            {
                builder.OpenElement(89, "tr");
                builder.OpenElement(90, "td");
                builder.AddAttribute(91, "colspan", Columns.Count + 1);
                builder.AddContent(92, DetailTemplate(item));
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // The row appears only when a visible column has ShowAggregate. It computes its values
        // from ItemList, so it changes with each page.
        if (Columns.Any(x => x.ShowAggregate && x.Visibility))
        {
            builder.OpenElement(93, "tr");
            builder.AddAttribute(94, "style", "background-color: whitesmoke;");
            foreach (var column in Columns.Where(x => x.Visibility))
            {
                if (column.ShowAggregate)
                {
                    builder.OpenElement(95, "td");
                    builder.AddAttribute(96, "style", "font-weight: bold; text-align: " + GetTextAlign(column.Alignment) + ";min-width: " + column.MinWidth + "!important;max-width: " + column.MaxWidth + "!important;width: " + column.Width + "!important;");
                    // Every AggregateType other than Sum is shown as an average;
                    // AggregateTemplate, when set, renders the computed number.
                    if (column.AggregateType == AggregateType.Sum)
                    {
                        if (column.AggregateTemplate is null)
                        {
                            builder.AddContent(97, CalculateSum(column.Field));
                        }
                        else
                        {
                            builder.AddContent(98, column.AggregateTemplate(CalculateSum(column.Field)));
                        }
                    }
                    else
                    {
                        if (column.AggregateTemplate is null)
                        {
                            builder.AddContent(99, CalculateAverage(column.Field));
                        }
                        else
                        {
                            builder.AddContent(100, column.AggregateTemplate(CalculateAverage(column.Field)));
                        }
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(101, "<td></td>");
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the card footer: skeletons while loading; otherwise the pager, page-size select and
    /// FooterItemTemplate when pagination is on, then a summary of page and item counts.
    /// </summary>
    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "card-footer p-2");
        // Three square skeletons stand in for the pager buttons and a wide one for the count text.
        if (ShowSpinner)
        {
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "d-flex gap-1 justify-content-md-between align-items-md-center flex-column flex-md-row");
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "d-flex gap-2");
            builder.OpenComponent<ScomsSkeleton>(109);
            builder.AddComponentParameter(110, "Height", "30px");
            builder.AddComponentParameter(111, "Width", "30px");
            builder.CloseComponent();
            builder.OpenComponent<ScomsSkeleton>(113);
            builder.AddComponentParameter(114, "Height", "30px");
            builder.AddComponentParameter(115, "Width", "30px");
            builder.CloseComponent();
            builder.OpenComponent<ScomsSkeleton>(117);
            builder.AddComponentParameter(118, "Height", "30px");
            builder.AddComponentParameter(119, "Width", "30px");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(121, "div");
            builder.OpenComponent<ScomsSkeleton>(122);
            builder.AddComponentParameter(123, "Height", "20px");
            builder.AddComponentParameter(124, "Width", "60px");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "d-flex gap-1 justify-content-md-between align-items-md-center flex-column flex-md-row");
            if (EnablePagination)
            {
                builder.OpenElement(127, "div");
                builder.AddAttribute(128, "class", "d-flex gap-1");
                builder.AddAttribute(129, "style", "overflow-y: auto!important;");

                // The pager is hidden when nothing matched, or when client-side rows fit in one
                // page. Example: 8 rows at PageSize 10 hide it. Under dynamic pagination it shows
                // whenever rows exist.
                if (FilteredDataSource?.Any() == false || (FilteredDataSource?.Count() <= PageSize && !EnableDynamicPagination))
                {
                    builder.AddMarkupContent(130, "<div></div>");
                }
                else
                {
                    builder.OpenElement(131, "div");
                    builder.AddAttribute(132, "class", "pagination-container btn-group");
                    builder.OpenElement(133, "button");
                    builder.AddAttribute(134, "class", "btn btn-sm btn-secondary bg-white text-black");
                    builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FirstPage));
                    builder.AddMarkupContent(136, "<i class=\"fa fa-angles-left\"></i>");
                    builder.CloseElement();
                    builder.OpenElement(138, "button");
                    builder.AddAttribute(139, "class", "btn btn-sm btn-secondary bg-white text-black");
                    builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
                    builder.AddMarkupContent(141, "<i class=\"fa fa-angle-left\"></i>");
                    builder.CloseElement();
                    // The backward ellipsis appears once the current page is past the first
                    // window, for example on page 6 with a width of 5.
                    if (_currentPage > _pagerSize)
                    {
                        builder.OpenElement(142, "button");
                        builder.AddAttribute(143, "class", "btn btn-sm btn-secondary bg-white text-black d-flex align-items-end");
                        builder.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPaginationSection));
                        builder.AddMarkupContent(145, "<i class=\"fa fa-ellipsis\"></i>");
                        builder.CloseElement();
                    }

                    // Draws one button per page from _startPage to _endPage, highlighting the
                    // current page.
                    if (_startPage > 0)
                    {
                        for (int page = _startPage; page <= _endPage; page++)
                        {
                            // The for loop's variable is shared across iterations, so each button
                            // captures its own copy; otherwise every button would get the value
                            // after the loop.
                            int pageNumber = page;
                            builder.OpenElement(146, "button");
                            builder.AddAttribute(147, "class", "btn btn-sm " + (page == _currentPage ? "btn-primary" : "text-black btn-secondary bg-white"));
                            builder.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PaginationBtnClicked(pageNumber)));
                            builder.AddContent(149, pageNumber);
                            builder.CloseElement();
                        }
                    }

                    // The forward ellipsis appears while pages remain beyond the window, for
                    // example on window 1 to 5 with 12 pages.
                    if (_totalPages > _endPage)
                    {
                        builder.OpenElement(150, "button");
                        builder.AddAttribute(151, "class", "btn btn-sm btn-secondary bg-white text-black d-flex align-items-end");
                        builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPaginationSection));
                        builder.AddMarkupContent(153, "<i class=\"fa fa-ellipsis\"></i>");
                        builder.CloseElement();
                    }

                    builder.OpenElement(154, "button");
                    builder.AddAttribute(155, "class", "btn btn-sm btn-secondary bg-white text-black");
                    builder.AddAttribute(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
                    builder.AddMarkupContent(157, "<i class=\"fa fa-angle-right\"></i>");
                    builder.CloseElement();
                    builder.OpenElement(159, "button");
                    builder.AddAttribute(160, "class", "btn btn-sm btn-secondary bg-white text-black");
                    builder.AddAttribute(161, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LastPage));
                    builder.AddMarkupContent(162, "<i class=\"fa fa-angles-right\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(163, "div");
                // The select is hidden when nothing matched, or when the rows fit in one page and
                // there is at most one size option.
                if (FilteredDataSource?.Any() == false || (FilteredDataSource?.Count() <= PageSize && PageSizeList?.Count <= 1))
                {
                    builder.AddMarkupContent(164, "<div></div>");
                }
                else
                {
                    builder.OpenElement(165, "select");
                    builder.AddAttribute(166, "class", "form-select form-select-sm");
                    builder.AddAttribute(167, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnPageSizeChanged));
                    // Each option's value is a size from PageSizeList; OnPageSizeChanged parses
                    // the chosen one.
                    foreach (var size in PageSizeList)
                    {
                        builder.OpenElement(168, "option");
                        builder.AddAttribute(169, "value", size);
                        builder.AddContent(170, size);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                if (FooterItemTemplate is not null)
                {
                    builder.AddContent(171, FooterItemTemplate);
                }
                builder.CloseElement();
            }
            else
            {
                // Without pagination, FooterItemTemplate is placed where the pager would sit.
                if (FooterItemTemplate is not null)
                {
                    builder.AddContent(172, FooterItemTemplate);
                }
                builder.AddMarkupContent(173, "<div></div>");
            }

            // Example: "2 of 3 pages (23 Items)". The item count is TotalRows under dynamic
            // pagination, otherwise the filtered row count.
            builder.OpenElement(174, "div");
            builder.OpenElement(175, "p");
            builder.AddAttribute(176, "class", "mb-0");
            builder.AddAttribute(177, "style", "font-size: 0.8rem");
            builder.AddContent(178, _currentPage);
            builder.AddContent(179, " of ");
            builder.AddContent(180, _totalPages);
            builder.AddContent(181, " pages (");
            builder.AddContent(182, EnableDynamicPagination ? TotalRows : FilteredDataSource?.Count());
            builder.AddContent(183, " Items)");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Payload for OnSort, carrying the clicked field and the mode Sort just switched to.
    /// </summary>
    public class GridSort
    {
        public string Field { get; set; } = string.Empty;
        public SortingMode SortingMode { get; set; }
    }
}
