/*
 * Filters, pages and tracks the selected row of a generic Blazor grid whose rows come from
 * DataSource. Rows flow from DataSource into FilteredData, first narrowed by a free-text term
 * matched across simple properties by reflection, then by per-column terms, and from there into
 * ItemList, the PageSize-row slice for curPage. The pager shows a window of at most pagerSize page
 * numbers, from startPage to endPage, which shifts when navigation crosses its edge. Lifecycle
 * methods and event handlers all rewrite these same fields and request a re-render through
 * InvokeAsync(StateHasChanged).
 */
using System.Collections;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Shared.Components.Grid;

public partial class ScomsGrid<T>
{
    [Parameter] public RenderFragment GridHeader { get; set; }
    [Parameter] public RenderFragment AdditionalGridHeader { get; set; }
    [Parameter] public RenderFragment<T> GridRow { get; set; }
    [Parameter] public RenderFragment TotalRow { get; set; }
    [Parameter] public IEnumerable<T>? DataSource { get; set; }
    [Parameter] public EventCallback<T> OnRowSelect { get; set; }
    [Parameter] public int PageSize { get; set; } = 10;
    [Parameter] public bool PointerEnable { get; set; } = false;
    [Parameter] public bool ShowPagination { get; set; } = false;
    [Parameter] public string EmptyMessage { get; set; } = "No records available";
    [Parameter] public bool StripedEnable { get; set; } = false;
    /// <summary>
    /// Per-row colour source; this file only stores it, and UseRowColorProvider sits beside it.
    /// </summary>
    [Parameter] public Func<T, string?> RowColorProvider { get; set; }
    [Parameter] public bool UseRowColorProvider { get; set; } = false;
    [Parameter] public bool ShowColumnSearchBar { get; set; } = false;
    [Parameter] public List<string>? SearchableColumns { get; set; }
    [Parameter] public bool SelectionMode { get; set; } = false;
    [Parameter] public bool ShowGridHeader { get; set; } = true;
    [Parameter] public string SelectedColor { get; set; } = "rgba(0, 42, 92, 0.15)!important";
    [Parameter] public bool ShowHeader { get; set; } = true;
    /// <summary>
    /// Shared by SelectedItem and HandleRowSelect, so a click in SelectionMode also changes what
    /// SelectedItem returns.
    /// </summary>
    private T _selectedRow;
    public string SearchTerm { get; set; } = string.Empty;
    [Parameter] public bool EnableBorder { get; set; } = false;
    [Parameter] public bool ShowSerialNumber { get; set; } = false;
    [Parameter] public bool Scrollable { get; set; } = false;
    public string MaxHeight { get; set; } = "auto";
    /// <summary>
    /// Maps a property name to its search term, already lowercased by ColumnSearchChanged; a blank
    /// entry removes the key instead of storing it.
    /// </summary>
    private Dictionary<string, string> ColumnSearchTerms = new Dictionary<string, string>();
    /// <summary>
    /// Setting the parameter stores the row and asks for a re-render.
    /// </summary>
    [Parameter]

    public T SelectedItem
    {
        get => _selectedRow;
        set
        {
            _selectedRow = value;
            InvokeAsync(StateHasChanged);
        }
    }

    [Parameter] public string TableId { get; set; }

    /// <summary>
    /// curPage is 1-based, and startPage to endPage is the visible block of pager buttons,
    /// pagerSize wide.
    /// </summary>
    private int totalPages;

    /// <summary>
    /// FilteredData holds every row that passes the filters, and ItemList holds only the rows shown
    /// on the current page.
    /// </summary>
    public IEnumerable<T>? ItemList { get; set; }
    public IEnumerable<T>? FilteredData { get; set; }
    private int curPage;
    public List<int> PageSizeList { get; set; } = new List<int>();
    private int pagerSize = 5;
    private int startPage;
    private int endPage;
    private const string forward = "forward";
    private const string back = "back";
    private const string next = "next";
    private const string previous = "previous";
    private const int rowHeight = 30;

    protected override void OnInitialized()
    {
        if (Scrollable)
        {
            // One extra row height is added for the header, e.g. PageSize 10 gives 10 * 30 + 30 =
            // 330px.
            MaxHeight = (PageSize * rowHeight + rowHeight).ToString() + "px";
        }
        if (DataSource == null || !DataSource.Any())
        {
            FilteredData = Enumerable.Empty<T>();
            totalPages = 0;
            curPage = 1;
            startPage = 1;
            endPage = 1;
            ItemList = FilteredData;

            GeneratePageSizeList();
        }
        else
        {
            FilteredData = DataSource;

            if (ShowPagination == false)
                PageSize = FilteredData.Count();

            pagerSize = 5;
            curPage = 1;
            ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);
            // PageSize must be above zero, because decimal division by zero throws; e.g. 23 rows
            // at 10 per page gives 3 pages.
            totalPages = (int)(Math.Ceiling((decimal)(FilteredData.Count()) / PageSize));

            GeneratePageSizeList();
            // startPage and endPage are still 0 here, so this call opens the first window, e.g. 12
            // pages give 1–5 and 3 pages give 1–3.
            SetPagerSize(forward);
        }
    }

    /// <summary>
    /// Rebuilds both filters from DataSource on every parameter update. Column terms are applied
    /// after the free-text term, so each one narrows the result further. curPage is kept within
    /// the new page count.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (string.IsNullOrWhiteSpace(SearchTerm))
        {
            FilteredData = DataSource ?? Enumerable.Empty<T>();
        }
        else
        {
            FilteredData = (DataSource ?? Enumerable.Empty<T>()).Where(MatchesSearchTerm).ToList();
        }


        if (ColumnSearchTerms?.Any() == true)
        {
            foreach (var (columnName, searchTerm) in ColumnSearchTerms)
            {
                FilteredData = FilteredData.Where(item =>
                {
                    var prop = item.GetType().GetProperty(columnName);
                    if (prop == null)
                        return false;

                    var value = prop.GetValue(item);
                    // Both sides are lowercase, so matching ignores case, and a name with no
                    // matching property on the row's runtime type excludes every row.
                    return value != null && value.ToString().ToLower().Contains(searchTerm);
                }).ToList();
            }
        }

        totalPages = (int)(Math.Ceiling((decimal)FilteredData.Count() / PageSize));
        // When nothing matches, totalPages is 0, and Min gives 0 before Max lifts curPage back to
        // 1.
        curPage = Math.Max(1, Math.Min(curPage, totalPages));
        // Integer division rounds down to the window's first page, e.g. curPage 7 with pagerSize 5
        // gives 6 / 5 * 5 + 1 = 6.
        startPage = (curPage - 1) / pagerSize * pagerSize + 1;
        // The window holding curPage is capped by the page count, e.g. 3 pages show buttons 1-3.
        endPage = Math.Min(totalPages, startPage + pagerSize - 1);

        if (ShowPagination)
        {
            ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);
        }
        else
        {
            ItemList = FilteredData;
        }

        GeneratePageSizeList();
    }

    /// <summary>
    /// Builds running totals in steps of PageSize and ends with the row count, e.g. 23 rows at size
    /// 10 give 10, 20, 23, while 20 rows give 10, 20, and 0 rows give an empty list.
    /// </summary>
    private void GeneratePageSizeList()
    {
        PageSizeList.Clear();
        int total = FilteredData.Count();
        int size = PageSize;
        int sum = 0;

        while (total > sum + size)
        {
            sum += size;
            PageSizeList.Add(sum);
        }

        if (total > sum)
        {
            PageSizeList.Add(total);
        }
    }

    private void UpdateList(int currentPage)
    {
        ItemList = FilteredData.Skip((currentPage - 1) * PageSize).Take(PageSize);
        curPage = currentPage;
        InvokeAsync(StateHasChanged);
    }

    private void SetPagerSize(string direction)
    {
        // Moves the window to the next block and stops it at totalPages, e.g. a window of 1–5 with
        // 8 pages becomes 6–8.
        if (direction == forward && endPage < totalPages)
        {
            startPage = endPage + 1;
            if (endPage + pagerSize < totalPages)
            {
                endPage = startPage + pagerSize - 1;
            }
            else
            {
                endPage = totalPages;
            }

            InvokeAsync(StateHasChanged);
        }
        else if (direction == back && startPage > 1)
        {
            // Steps back one whole block, e.g. 6–8 becomes 1–5; UpdateList, called from
            // NavigateToPage, then re-renders.
            endPage = startPage - 1;
            startPage -= pagerSize;
        }
    }

    /// <summary>
    /// Moves one page and shifts the window first when curPage sits on its edge, e.g. page 5 of
    /// window 1–5 with 12 pages opens 6–10 and lands on 6; at either end curPage stays put, but the
    /// slice is rebuilt anyway.
    /// </summary>
    private void NavigateToPage(string direction)
    {
        if (direction == next && curPage < totalPages)
        {
            if (curPage == endPage)
            {
                SetPagerSize(forward);
            }

            curPage++;
        }
        else if (direction == previous && curPage > 1)
        {
            if (curPage == startPage)
            {
                SetPagerSize(back);
            }

            curPage--;
        }

        UpdateList(curPage);
    }

    private async Task HandleRowSelect(T selectedItem)
    {
        if (SelectionMode)
        {
            _selectedRow = selectedItem;
            InvokeAsync(StateHasChanged);
        }

        // The callback runs whether or not SelectionMode is on.
        if (OnRowSelect.HasDelegate)
            await OnRowSelect.InvokeAsync(selectedItem).ConfigureAwait(false);
    }

    private void PageSizeChanged(ChangeEventArgs e)
    {
        // This resets to the first page and the first window; PageSizeList is not rebuilt here.
        PageSize = Convert.ToInt32(e.Value);
        totalPages = (int)(Math.Ceiling((decimal)FilteredData.Count() / PageSize));
        curPage = 1;
        startPage = 1;
        endPage = Math.Min(totalPages, pagerSize);
        ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);
    }

    public void Search(string searchTerm)
    {
        // Only the free-text filter is applied here; column terms and totalPages are left as they
        // were.
        SearchTerm = searchTerm;
        curPage = 1;

        if (string.IsNullOrWhiteSpace(SearchTerm))
        {
            // A blank term resets FilteredData only, and ItemList keeps its current rows until the
            // next slice is taken.
            FilteredData = DataSource;
        }
        else
        {
            // With an empty or missing source, FilteredData and ItemList are left as they were.
            if (!(DataSource?.Any() ?? false)) return;

            FilteredData = DataSource.Where(MatchesSearchTerm).ToList();

            ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);
        }
    }

    /// <summary>
    /// The term is lowercased once here, so the filters can compare it directly with lowercased
    /// values.
    /// </summary>
    private void ColumnSearchChanged(ChangeEventArgs e, string columnName)
    {
        var searchTerm = e.Value.ToString().ToLower();
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            ColumnSearchTerms.Remove(columnName);
        }
        else
        {
            ColumnSearchTerms[columnName] = searchTerm;
        }
        ApplyColumnSearch();
    }

    /// <summary>
    /// The column filtering here repeats the loop in OnParametersSet, so a change to either one
    /// should be mirrored in the other.
    /// </summary>
    private void ApplyColumnSearch()
    {
        // Starts from DataSource narrowed by the free-text term, as OnParametersSet does.
        FilteredData = DataSource.Where(item => string.IsNullOrWhiteSpace(SearchTerm) || MatchesSearchTerm(item)).ToList();
        if (ColumnSearchTerms?.Any() == true)
        {
            foreach (var (columnName, searchTerm) in ColumnSearchTerms)
            {
                FilteredData = FilteredData.Where(item =>
                {
                    var prop = item.GetType().GetProperty(columnName);
                    if (prop != null)
                    {
                        var value = prop.GetValue(item);
                        if (value != null && value.ToString().ToLower().Contains(searchTerm))
                        {
                            return true;
                        }
                    }
                    return false;
                }).ToList();
            }
        }
        // Any filter change returns to page 1 and to the first window of page buttons.
        curPage = 1;
        totalPages = (int)(Math.Ceiling((decimal)FilteredData.Count() / PageSize));
        startPage = 1;
        endPage = Math.Min(totalPages, pagerSize);
        ItemList = FilteredData.Take(PageSize); // Update to show filtered data from the start
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Reads every public instance property of the row's runtime type and matches if any one holds
    /// the term regardless of case, e.g. "Ab" matches a Name of "CABIN"; value types such as
    /// numbers, dates and enums are compared through ToString.
    /// </summary>
    private bool MatchesSearchTerm(T item)
    {
        var lowerSearchTerm = SearchTerm.ToLower();
        return item.GetType().GetProperties().Any(prop =>
        {
            var value = prop.GetValue(item);
            if (value == null)
                return false;

            // Skip nested models (non-string objects)
            if (value.GetType().IsClass && value.GetType() != typeof(string))
                return false;

            return value.ToString()!.ToLower().Contains(lowerSearchTerm);
        });
    }

    /// <summary>
    /// Leaves only the free-text term active and returns to page 1.
    /// </summary>
    public void ClearColumnSearch()
    {
        ColumnSearchTerms.Clear();
        ApplyColumnSearch();
        InvokeAsync(StateHasChanged);
    }
}
