/*
 * A generic Blazor grid that pages, searches and selects rows drawn from DataSource. OnInitialized
 * builds the first page and the first window of pager buttons. OnParametersSet rebuilds
 * FilteredData from DataSource, using the global SearchTerm and any stored column terms, then
 * clamps the current page. Search, ColumnSearchChanged and ClearColumnSearch all go through
 * ApplyColumnSearch, which refilters and returns to page one. Paging moves through NavigateToPage,
 * which shifts the startPage..endPage window with SetPagerSize before UpdateList slices the next
 * page out of FilteredData into ItemList.
 */
using Microsoft.AspNetCore.Components;
using System.Reflection;
using System.Linq.Expressions;

namespace CYRODEX.UI.Components.Components.Grid
{
    public partial class CYRODEXGrid<T> : ComponentBase
    {
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public string EmptyMessage { get; set; } = "No records available";
        [Parameter] public bool ShowGridHeader { get; set; } = true;
        [Parameter] public RenderFragment GridHeader { get; set; }
        [Parameter] public RenderFragment AdditionalGridHeader { get; set; }
        [Parameter] public RenderFragment<T> GridRow { get; set; }
        [Parameter] public RenderFragment TotalRow { get; set; }
        [Parameter] public string ThemeColor { get; set; } = "blue";
        [Parameter] public IEnumerable<T> DataSource { get; set; }
        [Parameter] public bool PointerEnable { get; set; }
        [Parameter] public string SelectedColor { get; set; } = "rgba(0, 42, 92, 0.15)!important";
        [Parameter] public EventCallback<T> OnRowSelect { get; set; }
        [Parameter] public bool ShowHeader { get; set; } = true;
        [Parameter] public bool ShowPagination { get; set; }
        [Parameter] public bool StripedEnable { get; set; }
        [Parameter] public Func<T, string> RowColorProvider { get; set; }
        [Parameter] public bool UseRowColorProvider { get; set; }
        [Parameter] public List<string> SearchableColumns { get; set; }
        [Parameter] public bool ShowColumnSearchBar { get; set; }
        [Parameter] public bool SelectionMode { get; set; }


        public string SearchTerm { get; set; } = string.Empty;

        /// <summary>
        /// Keys are property names and values are lowercased terms; a blank term removes its key
        /// instead of storing it.
        /// </summary>
        private readonly Dictionary<string, string> ColumnSearchTerms = new();
        private const string forward = "forward"; 
        private const string back = "back";
        private const string next = "next";
        private const string previous = "previous";
        private T _selectedRow; 
        [Parameter]
        public T SelectedItem
        {
            get => _selectedRow;
            set
            {
                _selectedRow = value;
                // Assigning the row from outside still triggers a re-render, queued through the
                // renderer's dispatcher.
                InvokeAsync(StateHasChanged);
            }
        }
        [Parameter] public string TableId { get; set; }
        [Parameter] public bool EnableBorder { get; set; }
        [Parameter] public bool ShowSerialNumber { get; set; }
        [Parameter] public bool Scrollable { get; set; }
        public string MaxHeight { get; set; } = "auto";
        private int curPage;
        public IEnumerable<T> ItemList { get; set; }
        public IEnumerable<T> FilteredData { get; set; }
        public List<int> PageSizeList { get; set; } = new();
        /// <summary>
        /// pagerSize caps how many page buttons appear in one window (startPage..endPage).
        /// </summary>
        private int totalPages, startPage, endPage, pagerSize = 5;
        private const int rowHeight = 30;

        #region Initialization
        protected override void OnInitialized() {

            if (Scrollable) {
                // For example, PageSize 10 gives 10*30+30 = 330px, which is one row height more
                // than a full page.
                MaxHeight = (PageSize * rowHeight + rowHeight).ToString() + "px";
            }

            // With no rows, totalPages is 0 and the pager window collapses to 1..1.
            if (DataSource == null || !DataSource.Any()) {
                FilteredData = Enumerable.Empty<T>();
                totalPages = 0;
                curPage = 1;
                startPage = 1;
                endPage = 1;
                ItemList = FilteredData;
                GeneratePageSizeList();
                return;
            }

            FilteredData = DataSource;
            if (!ShowPagination) {
                // Without pagination the whole list is a single page; an empty source has already
                // returned above, so PageSize cannot become 0 here.
                PageSize = FilteredData.Count();
            }

            pagerSize = 5; //maximum number of pagers to show
            curPage = 1;

            ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);

            // For example, 23 rows at PageSize 10 gives ceiling(2.3) = 3 pages.
            totalPages = (int)Math.Ceiling((decimal)FilteredData.Count() / PageSize);
            GeneratePageSizeList();
            // endPage is still 0 here, so the forward step opens the first window: with 12 pages
            // it becomes 1..5, with 3 pages it becomes 1..3.
            SetPagerSize(forward);

        }
        #endregion
        #region Parameter Changes

        /// <summary>
        /// Runs after OnInitialized and on every parameter update, so filtering starts again from
        /// DataSource each time.
        /// </summary>
        protected override void OnParametersSet() {
            // First apply global search if present
            if (string.IsNullOrWhiteSpace(SearchTerm)) {
                FilteredData = DataSource ?? Enumerable.Empty<T>();
            } else {
                FilteredData = DataSource.Where(MatchesSearchTerm).ToList();
            }

            // Then apply column search if present
            if (ColumnSearchTerms?.Any() == true) {
                foreach (var (columnName, searchTerm) in ColumnSearchTerms) {
                    FilteredData = FilteredData.Where(item => {
                        var prop = item.GetType().GetProperty(columnName);
                        if (prop == null) return false;

                        var value = prop.GetValue(item);
                        return value != null && value.ToString().ToLower().Contains(searchTerm);
                    }).ToList();
                }
            }

            totalPages = (int)Math.Ceiling((decimal)FilteredData.Count() / PageSize);
            // Keeps the current page in range when the row count shrinks; with totalPages 0, Min
            // gives 0 and Max lifts it back to 1.
            curPage = Math.Max(1, Math.Min(curPage, totalPages));
            // Aligns the window to blocks of pagerSize: curPage 7 gives (6/5)*5+1 = 6, and then
            // endPage is min(totalPages, 10).
            startPage = (curPage - 1) / pagerSize * pagerSize + 1;
            endPage = Math.Min(totalPages, startPage + pagerSize - 1);

            if (ShowPagination) {
                ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);
            } else {
                ItemList = FilteredData;
            }

            GeneratePageSizeList();
        }
        #endregion
        #region Data Management
        /// <summary>
        /// Lists multiples of PageSize below the row count, then the count itself: 23 rows at step
        /// 10 give 10, 20, 23; 20 rows give 10, 20; 0 rows give an empty list.
        /// </summary>
        private void GeneratePageSizeList() {
            PageSizeList.Clear();

            int count = FilteredData.Count();
            int step = PageSize;

            int current = 0;
            while (count > current + step) {
                current += step;
                PageSizeList.Add(current);
            }
            if (count > current) {
                PageSizeList.Add(count);
            }
        }

        /// <summary>
        /// Pages are 1-based, so page 3 at size 10 skips 20 rows.
        /// </summary>
        private void UpdateList(int currentPage) {
            ItemList = FilteredData
                .Skip((currentPage - 1) * PageSize)
                .Take(PageSize);
            curPage = currentPage;
            InvokeAsync(StateHasChanged);
        }
        #endregion
        #region Pagination
        /// <summary>
        /// Forward moves the window to the next block, capped at totalPages. Back moves to the
        /// previous full block: with 12 pages, window 11..12 becomes 6..10.
        /// </summary>
        private void SetPagerSize(string direction) {
            if (direction == forward && endPage < totalPages) {
                startPage = endPage + 1;
                if (endPage + pagerSize < totalPages) {
                    endPage = startPage + pagerSize - 1;
                } else {
                    endPage = totalPages;
                }
                InvokeAsync(StateHasChanged);
            } else if (direction == back && startPage > 1) {
                endPage = startPage - 1;
                startPage -= pagerSize;
            }
        }

        /// <summary>
        /// At the edge of the window, the window shifts before the page changes, so the new page is
        /// always shown inside it. At the first or last page the index stays put, but the list is
        /// still resliced.
        /// </summary>
        private void NavigateToPage(string direction) {
            if (direction == next && curPage < totalPages) {
                if (curPage == endPage) {
                    SetPagerSize(forward);
                }
                curPage++;
            } else if (direction == previous && curPage > 1) {
                if (curPage == startPage) {
                    SetPagerSize(back);
                }
                curPage--;
            }
            UpdateList(curPage);
        }
        #endregion
        #region Row Selection
        /// <summary>
        /// With SelectionMode on, the row is stored for highlighting. The callback is awaited
        /// whenever one is bound, whether or not selection is on.
        /// </summary>
        private async Task HandleRowSelect(T selectedItem) {
            if (SelectionMode) {
                _selectedRow = selectedItem;
                InvokeAsync(StateHasChanged);
            }
            if (OnRowSelect.HasDelegate) {
                await OnRowSelect.InvokeAsync(selectedItem).ConfigureAwait(false);
            }
        }
        #endregion
        private void PageSizeChanged(ChangeEventArgs e) {
            // The select's value arrives as a string, such as "20", and is converted to an int.
            PageSize = Convert.ToInt32(e.Value);
            totalPages = (int)Math.Ceiling((decimal)FilteredData.Count() / PageSize);
            curPage = 1;
            startPage = 1;
            // Resets to page one and to the first window, such as 1..5, or 1..totalPages when
            // there are fewer pages.
            endPage = Math.Min(totalPages, pagerSize);
            ItemList = FilteredData.Skip((curPage - 1) * PageSize).Take(PageSize);
        }

        /// <summary>
        /// Public entry point for the global search. Column terms stay active, because
        /// ApplyColumnSearch reapplies them.
        /// </summary>
        public void Search(string searchTerm) {
            SearchTerm = searchTerm;
            curPage = 1;

            // With a term and an empty or missing source, FilteredData and ItemList are left as they were.
            if (!string.IsNullOrWhiteSpace(SearchTerm) && (DataSource == null || !DataSource.Any())) {
                return;
            }
            ApplyColumnSearch();
        }
        /// <summary>
        /// Only strings and non-reference values count, so nested objects and collections are
        /// skipped. An int property holding 42 matches the term "4".
        /// </summary>
        private bool MatchesSearchTerm(T item) {
            var lowerSearchTerm = SearchTerm.ToLower();
            return item.GetType().GetProperties().Any(prop => {
                var value = prop.GetValue(item);
                if (value == null) return false;
                if (value.GetType().IsClass && value.GetType() != typeof(string)) return false;
                return value.ToString().ToLower().Contains(lowerSearchTerm);
            });
        }
        private void ColumnSearchChanged(ChangeEventArgs e, string columnName) {
            // Lowercased here because the matching code lowercases property values but not the
            // stored term.
            var searchValue = e.Value.ToString().ToLower();

            if (string.IsNullOrWhiteSpace(searchValue)) {
                ColumnSearchTerms.Remove(columnName);
            } else {
                ColumnSearchTerms[columnName] = searchValue;
            }

            ApplyColumnSearch();
        }

        private void ApplyColumnSearch() {
            // Starts from DataSource narrowed by the global search term each time, so every stored
            // column term is reapplied from scratch.
            FilteredData = (DataSource ?? Enumerable.Empty<T>()).ToList();
            if (!string.IsNullOrWhiteSpace(SearchTerm)) {
                FilteredData = FilteredData.Where(MatchesSearchTerm).ToList();
            }
            if (ColumnSearchTerms.Any()) {
                // Each stored column term narrows the result again, so every column must match for
                // a row to stay.
                foreach (var (columnName, searchTerm) in ColumnSearchTerms) {
                    FilteredData = FilteredData.Where(item => {
                        // The lookup uses the item's runtime type and the exact property name; a
                        // name that matches no property leaves no rows.
                        var prop = item.GetType().GetProperty(columnName);
                        if (prop != null) {
                            var value = prop.GetValue(item);
                            if (value != null && value.ToString().ToLower().Contains(searchTerm)) {
                                return true;
                            }
                        }
                        return false;
                    }).ToList();
                }
            }
            curPage = 1; // Reset to first page after filtering
            totalPages = (int)Math.Ceiling((decimal)FilteredData.Count() / PageSize);
            startPage = 1;
            // For example, 7 pages gives the window 1..5.
            endPage = Math.Min(totalPages, pagerSize);
            ItemList = FilteredData.Take(PageSize);
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Only the column terms are dropped; the global SearchTerm is still applied.
        /// </summary>
        public void ClearColumnSearch() {
            ColumnSearchTerms.Clear();
            ApplyColumnSearch();
            InvokeAsync(StateHasChanged);
        }
    }
}
