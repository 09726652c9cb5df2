/*
 * Provides a search box that reports non-blank input to the parent and shows results from a
 * template. A Ctrl+/ shortcut (not on the home page) and the AutoFocus option both focus the text
 * box. On first render the component hands script a .NET reference so script can later clear the
 * text and close the results. Dispose releases that reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Shared.Components.GlobalSearch;

public partial class ScomsGlobalSearchComponent<TItem> : ComponentBase, IDisposable
{
    [Inject] public IJSRuntime JSRuntime { get; set; }
    [Inject] public ShortcutService ShortcutService { get; set; }

    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public RenderFragment<TItem> SearchResultTemplate { get; set; }
    [Parameter] public EventCallback<string> OnSearchChanged { get; set; }
    [Parameter] public string PlaceHolder { get; set; } = "Search By Id, Name and Mobile No";
    [Parameter] public string Width { get; set; } = "100%";
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string SearchTextBoxCssClass { get; set; }
    [Parameter] public bool Enlarge { get; set; }
    [Parameter] public bool AutoFocus { get; set; }
    [Parameter] public bool ForHomePage { get; set; }

    public ScomsTextBox GlobalSearchTextBox { get; set; }

    public string SearchText { get; set; }
    public string BorderRadius { get; set; } = "15px";
    public bool ShowSearchResult { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        if (!ForHomePage)
        {
            // Registration happens only when ForHomePage is false; each time the shortcut fires,
            // it focuses the search box.
            ShortcutService.RegisterShortcut("Ctrl+/", async () =>
            {
                await GlobalSearchTextBox.FocusAsync().ConfigureAwait(false);
            });
        }
    }

    /// <summary>
    /// Stays null until the first render, so Dispose uses a null-conditional to release it.
    /// </summary>
    private DotNetObjectReference<ScomsGlobalSearchComponent<TItem>> objRef;

    public void Dispose() => objRef?.Dispose();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {

        if (firstRender)
        {
            // The assignment inside the argument stores the reference for Dispose, and script can
            // then call HideListView.
            await JSRuntime.InvokeVoidAsync("registerGlobalSearchComponent", objRef = DotNetObjectReference.Create(this)).ConfigureAwait(false);
            if (AutoFocus)
            {
                await GlobalSearchTextBox.FocusAsync().ConfigureAwait(false);
            }
        }
    }

    private async Task HandleSearchChangedAsync(string searchValue)
    {
        // Results are hidden first so that blank input such as "  " leaves them closed. For other
        // input they reopen only after the parent's callback has finished.
        ShowSearchResult = false;
        if (string.IsNullOrWhiteSpace(searchValue))
        {
            return;
        }
        if (OnSearchChanged.HasDelegate)
        {
            await OnSearchChanged.InvokeAsync(searchValue).ConfigureAwait(false);
        }
        ShowSearchResult = true;
    }

    private void OnTextBoxFocus()
    {
        // The focused box gets 5px corners, and blur restores the 15px default.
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
        // Script calls this outside the render cycle, so the re-render goes through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }
}
