/*
 * Runs a contenteditable div as a comment box with @-mention suggestions. The text lives in the
 * browser element: on each input, JS interop reads it into Value, ValueChanged and OnInput are
 * raised, and DetectMention filters Users by the word after the last "@" and toggles the dropdown.
 * HandleKeyDownAsync moves _selectedUserIndex with the arrow keys, and Enter hands the highlighted
 * user to SelectUserMention. That method swaps the typed mention for an HTML span, writes the
 * result back into the div and raises OnUserSelected. Every JS call names the element id
 * "editableDiv" set in BuildRenderTree; the placeholder is set on first render and on blur, and
 * removed on focus.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Persona;

namespace Allevik.Scoms.Shared.Components.Comment;

public class CYRODEXCommentTextBox : ComponentBase
{
    [Inject]
    public IJSRuntime JsRuntime { get; set; }
    [Parameter]
    public string Placeholder { get; set; } = "Enter text here...";

    [Parameter]
    public string Value { get; set; }

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public EventCallback<string> OnInput { get; set; }

    [Parameter]
    public List<MentionUser> Users { get; set; } = new();

    [Parameter]
    public EventCallback<MentionUser> OnUserSelected { get; set; }

    [Parameter]
    public RenderFragment<MentionUser> MentionUserTemplate { get; set; }

    /// <summary>
    /// The div only exists in the browser after the first render, so this is the earliest point the
    /// placeholder can be placed; later renders leave it to the focus and blur handlers.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await JsRuntime.InvokeVoidAsync("setPlaceholder", "editableDiv", Placeholder).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reads the content from the element through JS rather than from ChangeEventArgs, so Value is
    /// whatever getEditableDivContent returns. Value must be assigned before DetectMention runs,
    /// because that method parses Value.
    /// </summary>
    private async Task OnResponseInputAsync()
    {
        Value = await JsRuntime.InvokeAsync<string>("getEditableDivContent", "editableDiv");
        await ValueChanged.InvokeAsync(Value);
        if (OnInput.HasDelegate)
        {
            await OnInput.InvokeAsync(Value).ConfigureAwait(false);
        }
        InvokeAsync(StateHasChanged);
        DetectMention();
    }

    private async Task RemovePlaceholderAsync()
    {
        await JsRuntime.InvokeVoidAsync("removePlaceholder", "editableDiv", Placeholder).ConfigureAwait(false);
    }

    private async Task SetPlaceholderAsync()
    {
        await JsRuntime.InvokeVoidAsync("setPlaceholder", "editableDiv", Placeholder).ConfigureAwait(false);
    }

    public async Task ClearTextAsync()
    {
        Value = string.Empty;
        await JsRuntime.InvokeVoidAsync("clearEditableDiv", "editableDiv", Placeholder).ConfigureAwait(false);
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Subset of Users whose Username starts with the current mention text; DetectMention rebuilds
    /// it, and both _selectedUserIndex and the dropdown rows index into it.
    /// </summary>
    private List<MentionUser> _filteredUsers = new();
    /// <summary>
    /// Decides whether BuildRenderTree emits the suggestion list.
    /// </summary>
    private bool _showMentionDropdown = false;
    /// <summary>
    /// Mention text without its "@" characters, kept so SelectUserMention can find "@" plus this
    /// text in Value.
    /// </summary>
    private string _currentMention = "";
    /// <summary>
    /// -1 means no row is highlighted; the key handler keeps it within 0..Count-1 before indexing.
    /// </summary>
    private int _selectedUserIndex = -1; // Track the selected user

    /// <summary>
    /// ArrowDown, ArrowUp and Enter only act while the dropdown is shown; otherwise they return
    /// early and skip the re-render at the end.
    /// </summary>
    private async Task HandleKeyDownAsync(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "ArrowDown":
                if (!_showMentionDropdown) return;
                // Stops at the last row: with 3 users the index goes -1, 0, 1, 2 and then stays at
                // 2.
                if (_selectedUserIndex < _filteredUsers.Count - 1)
                {
                    _selectedUserIndex++;
                    await ScrollToSelectedUserAsync().ConfigureAwait(false);
                }
                break;
            case "ArrowUp":
                if (!_showMentionDropdown) return;
                // Stops at row 0, and from -1 ArrowUp does nothing, so it takes an ArrowDown to
                // highlight the first row.
                if (_selectedUserIndex > 0)
                {
                    _selectedUserIndex--;
                    await ScrollToSelectedUserAsync().ConfigureAwait(false);
                }
                break;
            case "Enter":
                if (!_showMentionDropdown) return;
                // Enter with no highlight (-1), such as right after typing letters, selects
                // nothing.
                if (_selectedUserIndex >= 0 && _selectedUserIndex < _filteredUsers.Count)
                {
                    await SelectUserMention(_filteredUsers[_selectedUserIndex]);
                }
                break;
            case "Escape":
                _showMentionDropdown = false;
                break;
            default:
                _selectedUserIndex = -1;
                // Only a bare "@" key opens the list, and it still shows the previous
                // _filteredUsers. Every other key closes it until DetectMention reopens it on
                // input.
                _showMentionDropdown = e.Key == "@";
                break;
        }
        InvokeAsync(StateHasChanged);
    }

    private void DetectMention()
    {
        if (!Value.Contains('@')) return;

        var words = Value.Split(' ');
        _currentMention = words.LastOrDefault(w => w.StartsWith("@"))?.Trim('@') ?? "";

        if (!string.IsNullOrEmpty(_currentMention))
        {
            _filteredUsers = Users.Where(u => u.Username.StartsWith(_currentMention, StringComparison.OrdinalIgnoreCase)).ToList();
            _showMentionDropdown = _filteredUsers.Any();
        }
        else
        {
            _showMentionDropdown = false;
        }
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Raises ValueChanged before pushing the new markup into the div, and hides the dropdown
    /// before OnUserSelected runs.
    /// </summary>
    private async Task SelectUserMention(MentionUser user)
    {
        var mentionTag = $"<span class='mention'>{System.Net.WebUtility.HtmlEncode(user.Username)}</span>";
        // Replace swaps every occurrence of "@" plus the mention, not just the last one, so "@bo
        // hi @bo" becomes two spans. The span holds the Username encoded as HTML text.
        Value = Value.Replace("@" + _currentMention, mentionTag);
        await ValueChanged.InvokeAsync(Value);

        // The caret position sent to JS is the length of the whole string, span markup included,
        // so it marks the end of Value.
        var cursorPosition = Value.Length;
        await JsRuntime.InvokeVoidAsync("setEditableDivContent", "editableDiv", Value, cursorPosition);

        _showMentionDropdown = false;
        if (OnUserSelected.HasDelegate)
        {
            await OnUserSelected.InvokeAsync(user).ConfigureAwait(false);
        }
        InvokeAsync(StateHasChanged);
    }

    private async Task ScrollToSelectedUserAsync()
    {
        await JsRuntime.InvokeVoidAsync("scrollView", _selectedUserIndex).ConfigureAwait(false);
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, as Blazor diffing expects, so the dropdown
    /// rows reuse 10–26 on every loop pass. The list is emitted as a sibling of the div, only while
    /// _showMentionDropdown is true.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", "editableDiv");
        __builder.AddAttribute(2, "contenteditable", "true");
        __builder.AddAttribute(3, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnResponseInputAsync));
        __builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDownAsync));
        __builder.AddAttribute(5, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, RemovePlaceholderAsync));
        __builder.AddAttribute(6, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, SetPlaceholderAsync));
        __builder.AddAttribute(7, "style", "border: 1px solid #ccc; padding: 10px; min-height: 30px; background-color: #fff; position: relative;");
        __builder.CloseElement();
        if (_showMentionDropdown)
        {
            __builder.OpenElement(8, "ul");
            __builder.AddAttribute(9, "class", "mention-dropdown scroll-container");
            foreach (var item in _filteredUsers.Select((user, index) => new { user, index }))
            {
                __builder.OpenElement(10, "li");
                // Each loop pass has its own item, so every row's click selects its own user.
                __builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectUserMention(item.user)));
                // The highlighted row gets "selected", which the style block below shades.
                __builder.AddAttribute(12, "class", (item.index == _selectedUserIndex ? "selected" : "") + " dropdown-li");
                // Without a template, each row shows a ScomsPersona with the first letter of
                // Username, then the name, then a badge when Label is not blank.
                if (MentionUserTemplate == null)
                {
                    __builder.OpenElement(13, "div");
                    __builder.AddAttribute(14, "class", "d-flex align-items-center");
                    __builder.OpenElement(15, "div");
                    __builder.AddAttribute(16, "style", "width: 30px");
                    __builder.OpenComponent<ScomsPersona>(17);
                    __builder.AddComponentParameter(18, "Size", "25px");
                    __builder.AddComponentParameter(19, "Initials", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(item.user?.Username?.Substring(0, 1)));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(20, "\n                        ");
                    __builder.OpenElement(21, "p");
                    __builder.AddContent(22, item.user?.Username);
                    __builder.CloseElement();
                    if (!string.IsNullOrWhiteSpace(item.user.Label))
                    {
                        __builder.OpenElement(23, "span");
                        __builder.AddAttribute(24, "class", "badge bg-primary ms-2");
                        __builder.AddContent(25, item.user.Label);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddContent(26, MentionUserTemplate(item.user));
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        __builder.AddMarkupContent(27, "<style>\n    .mention-dropdown {\n        max-height: 200px;\n        overflow-y: auto;\n        position: absolute;\n        background: white;\n        border: 1px solid #ccc;\n        width: 250px;\n    }\n\n    .mention-dropdown li.selected {\n        background-color: #f0f0f0;\n    }\n</style>");
    }

    /// <summary>
    /// Username feeds the filter, the persona initial and the inserted span, and Label is shown as
    /// a badge; Id is not read in this component.
    /// </summary>
    public class MentionUser
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Label { get; set; }
    }

}
