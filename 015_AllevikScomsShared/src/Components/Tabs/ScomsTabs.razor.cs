/*
 * Tab container component: child ScomsTab components register themselves through AddPage into
 * Pages, and FilteredPages is the subset actually rendered, narrowed by search and, when
 * pagination is on, capped at Skip entries. Selecting a tab sets Active, then raises
 * ActiveTabIdChanged followed by OnSelectionChange. Skip starts at PageSize in OnInitialized and
 * grows by PageSize on each LoadMore.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Components.TextBox;

namespace Allevik.Scoms.Shared.Components.Tabs;

public partial class ScomsTabs : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? ActiveTabId { get; set; }
    [Parameter] public EventCallback<string> ActiveTabIdChanged { get; set; }
    [Parameter] public EventCallback<string> OnSelectionChange { get; set; }
    [Parameter] public bool EnablePagination { get; set; } = false;
    [Parameter] public RenderFragment? HeadingTemplate { get; set; } = default!;

    [Parameter]
    public bool Scrollable { get; set; } = true;

    [Parameter]
    public bool EnableSearch { get; set; } = false;

    [Parameter]
    public bool Vertical { get; set; } = false;

    [Parameter]
    public string Color { get; set; } = "black";

    [Parameter]
    public string BackgroundColor { get; set; } = "rgba(255, 255, 255, 0.71)";

    [Parameter]
    public int PageSize { get; set; } = 5;

    [Parameter]
    public string PaginationText { get; set; } = "Load More";

    [Parameter]
    public string SideBarMaxHeight { get; set; } = "100%";

    [Parameter]
    public string SearchPlaceholder { get; set; } = "Search...";

    private List<ScomsTab> Pages { get; set; } = new();
    private List<ScomsTab> FilteredPages { get; set; } = new();
    public ScomsTab? Active { get; set; }
    /// <summary>
    /// How many tabs are shown while paging; with PageSize 5 it starts at 5 and becomes 10 after
    /// one LoadMore.
    /// </summary>
    private int Skip { get; set; }

    protected override void OnInitialized()
    {
        Skip = PageSize;
    }

    protected override void OnParametersSet()
    {
        // With pagination off, FilteredPages is the Pages list itself, so tabs added later appear
        // without a copy.
        FilteredPages = EnablePagination ? FilteredPages = Pages.Take(Skip).ToList() : Pages;

        // An id that matches no visible tab keeps the previous Active tab.
        if (!string.IsNullOrWhiteSpace(ActiveTabId)) Active = FilteredPages.FirstOrDefault(x => x.Id == ActiveTabId) ?? Active;
        InvokeAsync(StateHasChanged);
    }

    internal void AddPage(ScomsTab scomsTab)
    {
        Pages.Add(scomsTab);
        if (Pages.Count == 1) Active = scomsTab;
        
        // Without an id the first registered tab becomes active; an id matching no registered tab
        // leaves Active null.
        Active = !string.IsNullOrWhiteSpace(ActiveTabId) ? 
            Pages.FirstOrDefault(x => x.Id == ActiveTabId) : Pages.FirstOrDefault();
        
        FilteredPages = EnablePagination ? FilteredPages = Pages.Take(Skip).ToList() : Pages;
        
        InvokeAsync(StateHasChanged);
    }

    private string GetButtonClass(ScomsTab page)
    {
        return page == Active ? "tab-active" : "tab";
    }

    private async Task ActivatePageAsync(ScomsTab page)
    {
        Active = page;
        ActiveTabId = page.Id;
        await ActiveTabIdChanged.InvokeAsync(ActiveTabId).ConfigureAwait(false);
        await InvokeAsync(() => OnSelectionChange.InvokeAsync(page.Id)).ConfigureAwait(false);
        InvokeAsync(StateHasChanged);
    }

    private void LoadMore()
    {
        // With 12 tabs and PageSize 5, Skip goes 5, 10, 15 (showing all 12), then further calls
        // return here.
        if (FilteredPages.Count >= Pages.Count) return;

        Skip += PageSize;
        FilteredPages = Pages.Take(Skip).ToList();
    }
    
    private void SearchPages(string searchText)
    {
        if (EnablePagination)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                FilteredPages = Pages.Take(Skip).ToList();
                return;
            }
            
            // Case-insensitive substring match on Text, with a null Text treated as empty; results
            // are still capped at Skip matches.
            FilteredPages = Pages.Where(x => (x.Text ?? string.Empty).Contains(searchText, StringComparison.OrdinalIgnoreCase))
                .Take(Skip).ToList();
        }
        else
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Unlike OnParametersSet, this takes a separate copy of Pages.
                FilteredPages = Pages.ToList();
                return;
            }
            
            FilteredPages = Pages.Where(x => (x.Text ?? string.Empty).Contains(searchText, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
