/*
 * Holds a generic list component's state for filtering and paging a DataSource. FilteredData is
 * what the list shows: the whole source, its first Skip items, or the latest search matches.
 * Search scans every item's readable properties by reflection. LoadMore either widens the local
 * page by PageSize or, when TotalCount is set, asks the parent for more items through OnLoadMore.
 * OnParametersSet recomputes FilteredData each time the parent passes new parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
namespace CYRODEX.UI.Components.Components.ListView;
public partial class CYRODEXListView<TItem> : ComponentBase
{
    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public string EmptyMessage { get; set; } = "No records available";
    [Parameter] public int PageSize { get; set; } = 5;
    [Parameter] public string DividerWidth { get; set; } = "100%";
    [Parameter] public RenderFragment<TItem> Template { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Style { get; set; }
    [Parameter] public string PaginationText { get; set; } = "See More";
    [Parameter] public string GroupBy { get; set; }
    [Parameter] public EventCallback<TItem> OnListItemClick { get; set; }
    [Parameter] public bool ShowBorder { get; set; } = true;
    [Parameter] public bool EnableHover { get; set; } = true;
    [Parameter] public bool EnableSearch { get; set; }
    [Parameter] public bool EnablePagination { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public Func<TItem, string> SetRowColor { get; set; }
    #region Lazy Loading
    [Parameter] public int? TotalCount { get; set; }
    [Parameter] public EventCallback<int> OnLoadMore { get; set; }
    #endregion
    private IEnumerable<TItem> FilteredData { get; set; }
    private string Id { get; } = Guid.NewGuid().ToString();
    /// <summary>
    /// Count of leading items shown in local paging; it is used with Take, not to skip items.
    /// </summary>
    private int Skip { get; set; }
    /// <summary>
    /// The matches of the last search, so that See More can tell a search result from a page.
    /// </summary>
    private IEnumerable<TItem> SearchResult { get; set; }
    protected override void OnInitialized()
    {
        // Set only at initialization, so the widened page extent survives later parameter updates.
        Skip = PageSize;
    }
    protected override void OnParametersSet()
    {
        // A null source becomes an empty list so that Take, Count and Where have a sequence to
        // work on.
        if (DataSource == null)
            DataSource = new List<TItem>();
        // The paged view is rebuilt from Skip on every parameter update: with Skip 10 and 12
        // items, 10 are shown.
        if (EnablePagination)
            FilteredData = DataSource.Take(Skip);
        else
            FilteredData = DataSource;
    }
    private async Task HandleOnClickAsync(TItem item)
    {
        if (OnListItemClick.HasDelegate)
        {
            await OnListItemClick.InvokeAsync(item).ConfigureAwait(false);
        }
    }
    private void OnSearchInput(ChangeEventArgs args)
    {
        // A blank or whitespace-only term shows the entire DataSource.
        if (string.IsNullOrWhiteSpace(args?.Value?.ToString()))
        {
            FilteredData = DataSource;
            return;
        }
        var lowerSearchTerm = args?.Value?.ToString()?.ToLower();
        // An item matches when the lowercased ToString of any non-indexed property contains the
        // lowercased term, and null values are passed over. ToList gives a fixed object that
        // LoadMore can tell apart by reference.
        FilteredData = SearchResult = DataSource
            .Where(item => item.GetType().GetProperties()
                .Where(prop => prop.GetIndexParameters().Length == 0)
                .Any(prop =>
                {
                    var value = prop.GetValue(item);
                    return value != null && value.ToString().ToLower().Contains(lowerSearchTerm);
                }))
            .ToList();
    }
    private void LoadMore()
    {
        // With TotalCount set, fetching more items is left to the parent.
        if (TotalCount.HasValue)
        {
            // The requested count is the items held plus PageSize: 10 loaded with PageSize 5 asks
            // for 15.
            OnLoadMore.InvokeAsync(DataSource.Count() + PageSize).ConfigureAwait(false);
        }
        else
        {
            // Local paging: with 12 items and PageSize 5, the list shows 5, then 10, then all 12.
            // A search result already shows every match, so it is kept.
            if (FilteredData != SearchResult && FilteredData.Count() < DataSource.Count())
            {
                Skip += PageSize;
                FilteredData = DataSource.Take(Skip);
            }
        }
    }
}
