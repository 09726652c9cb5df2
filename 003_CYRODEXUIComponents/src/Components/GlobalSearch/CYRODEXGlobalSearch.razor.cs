/*
 * Wraps a search text box and a result list for any item type, leaving the actual searching to the
 * parent through OnSearchChanged. Each text change hides the results, lets the parent react, then
 * shows them again. Picking an item, or a call from script, clears the text and hides the list. A
 * .NET object reference is handed to script on first render so that script can call HideListView.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.ListView;
using CYRODEX.UI.Components.Components.TextBox;

namespace CYRODEX.UI.Components.Components.GlobalSearch;

public partial class CYRODEXGlobalSearch<TItem> : ComponentBase
{
    [Parameter]
    public string PlaceHolder { get; set; } = "Search By Id, Name and Mobile No";

    [Inject]
    public required IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public IEnumerable<TItem>? DataSource { get; set; }

    [Parameter]
    public EventCallback<TItem> OnItemClicked { get; set; }

    [Parameter]
    public RenderFragment<TItem>? SearchResultTemplate { get; set; }

    [Parameter]
    public EventCallback<string> OnSearchChanged { get; set; }

    [Parameter]
    public string? CssClass { get; set; }

    [Parameter]
    public string? SearchTextBoxCssClass { get; set; }

    [Parameter]
    public bool Enlarge { get; set; } = false;

    [Parameter]
    public bool AutoFocus { get; set; } = false;

    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public bool ForHomePage { get; set; } = false;

    [Parameter]
    public string? GroupBy { get; set; }

    public CYRODEXTextBox GlobalSearchTextBox { get; set; }=default!;

    public bool ShowSearchResult { get; set; } = false;
    public string? SearchText { get; set; }

    public string BorderRadius { get; set; } = "15px";

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Done only on first render, so script receives a single reference to this component.
            await JSRuntime.InvokeVoidAsync("registerGlobalSearchComponent", DotNetObjectReference.Create(this)).ConfigureAwait(false);
            if (AutoFocus)
            {
                await GlobalSearchTextBox.FocusAsync().ConfigureAwait(false);

            }
        }
    }

    private async Task HandleSearchChangedAsync(string searchValue)
    {
        // Results are hidden first so that a blank query, which returns early, leaves the list
        // closed.
        ShowSearchResult = false;

        if(string.IsNullOrWhiteSpace(searchValue))
        {
            return;
        }

        if (OnSearchChanged.HasDelegate)
        {
            await OnSearchChanged.InvokeAsync(searchValue).ConfigureAwait(false);
        }
        // Shown only after the parent callback finishes, so the list appears after whatever the
        // parent did in response.
        ShowSearchResult = true;
    }

    /// <summary>
    /// Focus narrows the corner radius to 5px; blur restores the 15px default.
    /// </summary>
    private void OnTextBoxFocus()
    {
        BorderRadius = "5px";
    }

    private void OnTextBoxBlur()
    {
        BorderRadius = "15px";
    }

    [JSInvokable]
    public void HideListView()
    {
        SearchText = string.Empty;
        ShowSearchResult = false;
        // Called from script, outside the component's own event handling, so the re-render is
        // requested explicitly through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

    private async Task OnListItemClickedAsync(TItem item)
    {
        if (OnItemClicked.HasDelegate)
        {
            await OnItemClicked.InvokeAsync(item).ConfigureAwait(false);
        }
        // Text and results are reset only after the parent has handled the clicked item.
        ShowSearchResult = false;
        SearchText = string.Empty;

        InvokeAsync(StateHasChanged);
    }

}
