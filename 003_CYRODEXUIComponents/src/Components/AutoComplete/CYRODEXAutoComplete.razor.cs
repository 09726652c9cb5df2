/*
 * Lets the user pick one item from DataSource by typing. Input filters FilteredData by a
 * case-insensitive substring match on each item's text. Arrow keys move SelectedIndex through that
 * list and scroll it through script. Enter or a click sets SelectedValue and raises
 * SelectedValueChanged. GetSelectedText then pushes the matching item's text out through
 * ValueChanged. On the first render the component registers itself with script so that script can
 * close the dropdown through HideDropdown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.AutoComplete
{
    public partial class CYRODEXAutoComplete<TValue, TItem> : ComponentBase
    {
        /// <summary>
        /// Element that FocusAsync moves focus to.
        /// </summary>
        private ElementReference dropdown;
        private ElementReference ItemRef;
        private ElementReference searchInput;

        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Parameter] public TValue SelectedValue { get; set; }
        [Parameter] public EventCallback<TValue> SelectedValueChanged { get; set; }
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        [Parameter] public Func<TItem, TValue> GetItemValue { get; set; }
        [Parameter] public Func<TItem, string> GetItemText { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public string Width { get; set; } = "100%";
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool EnableRequiredSymbol { get; set; }
        [Parameter] public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
        [Parameter] public bool MoveNextOnEnter { get; set; } = true;

        [Parameter] public bool FloatingLabel { get; set; }
        [Parameter] public string GroupBy { get; set; }
        [Parameter] public bool Clearable { get; set; }
        [Parameter] public EventCallback<string> OnInput { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// SelectedIndex points into this filtered list. It stays -1 until input or focus sets it.
        /// </summary>
        public IEnumerable<TItem> FilteredData { get; set; }
        public bool ShowDropdown { get; set; }
        public int SelectedIndex { get; set; } = -1;
        public bool ShowSpinner { get; set; }

        protected override void OnInitialized()
        {
            // Starts with the full source, so the list shows everything before any typing. A null
            // source becomes empty.
            FilteredData = DataSource ?? Array.Empty<TItem>();
            GetSelectedText();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Passes this instance and a fresh GUID so that script can call the JSInvokable
                // HideDropdown.
                await JsRuntime.InvokeVoidAsync("registerDropdownComponent", DotNetObjectReference.Create(this),
                    Guid.NewGuid().ToString()).ConfigureAwait(false);
            }
        }

        private async Task HandleItemClickAsync(TItem selectedItem)
        {
            SelectedValue = GetItemValue(selectedItem);

            if (SelectedValueChanged.HasDelegate)
            {
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            }

            GetSelectedText();

            ShowDropdown = false;
        }

        /// <summary>
        /// Turns SelectedValue into display text. For example, if SelectedValue is 3 and an item's
        /// value is 3 with text "Apple", ValueChanged gets "Apple". If no item matches, the text
        /// becomes empty and SelectedValueChanged gets default. With no selection, only an empty
        /// text is sent, plus default when the source has items. None of these callbacks are
        /// awaited.
        /// </summary>
        private void GetSelectedText()
        {
            if (SelectedValue is not null && DataSource is not null && DataSource.Any())
            {
                var selectedData = DataSource.FirstOrDefault(item =>
                    EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (selectedData is not null)
                {
                    ValueChanged.InvokeAsync(GetItemText(selectedData));
                    return;
                }

                ValueChanged.InvokeAsync(string.Empty);
                SelectedValueChanged.InvokeAsync(default);
                return;
            }

            ValueChanged.InvokeAsync(string.Empty);
            if (DataSource is not null && DataSource.Any())
            {
                SelectedValueChanged.InvokeAsync(default);
            }
        }

        private void HandleOnInput(ChangeEventArgs e)
        {
            FilterData(e.Value?.ToString());
            // Each keystroke moves the highlight back to the first match.
            SelectedIndex = 0;
        }

        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                // If SelectedIndex is -1 or past the end, this yields default, and nothing is
                // selected.
                var item = FilteredData.ElementAtOrDefault(SelectedIndex);

                if (item is not null)
                {
                    SelectedValue = GetItemValue(item);

                    if (SelectedValueChanged.HasDelegate)
                    {
                        await SelectedValueChanged.InvokeAsync(SelectedValue);
                    }
                }

                if (OnKeyDown.HasDelegate)
                {
                    await OnKeyDown.InvokeAsync(e).ConfigureAwait(false);
                }

                if (MoveNextOnEnter)
                {
                    await MoveToNextInputAsync().ConfigureAwait(false);
                }

                // Runs after the callbacks and focus move, so the text reflects the value just
                // chosen.
                GetSelectedText();
            }

            // The index stays within range. With 4 filtered items, ArrowDown stops at 3 and
            // ArrowUp stops at 0.
            if (e.Key == "ArrowDown" && SelectedIndex < FilteredData.Count() - 1)
            {
                SelectedIndex++;
                await MoveScrollAsync().ConfigureAwait(false);
            }

            if (e.Key == "ArrowUp" && SelectedIndex >= 1)
            {
                SelectedIndex--;
                await MoveScrollAsync().ConfigureAwait(false);
            }
        }

        private async Task MoveScrollAsync()
        {
            await JsRuntime.InvokeVoidAsync("scrollView", SelectedIndex).ConfigureAwait(false);
        }

        private void FilterData(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Blank or whitespace text brings back the full source, which is empty if
                // DataSource is null.
                FilteredData = DataSource ?? Array.Empty<TItem>();
                return;
            }

            // Both sides are lowercased, so "ap" matches "Apple". Every item's text must be
            // non-null.
            FilteredData = DataSource?.Where(item => GetItemText(item).ToLower().Contains(searchText.ToLower())) ?? Array.Empty<TItem>();
        }

        /// <summary>
        /// Opens the list unfiltered and waits 100 ms. If the list is still open after that, it
        /// highlights and scrolls to the item holding the current value, or else to the first item.
        /// </summary>
        private async Task OnDropdownFocusAsync()
        {
            ShowDropdown = true;
            FilterData(string.Empty);
            await Task.Delay(100).ConfigureAwait(false);

            if (FilteredData is not null && FilteredData.Any() && ShowDropdown)
            {
                var matchFilteredData = FilteredData.FirstOrDefault(item =>
                    EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (matchFilteredData is not null)
                {
                    // Uses the position of the first item equal to the match.
                    SelectedIndex = FilteredData.ToList().IndexOf(matchFilteredData);
                    await MoveScrollAsync().ConfigureAwait(false);
                }
                else
                {
                    SelectedIndex = 0;
                }
            }
        }

        [JSInvokable]
        public void HideDropdown()
        {
            // Skips the re-render when the list is already closed.
            if (!ShowDropdown)
            {
                return;
            }

            ShowDropdown = false;
            // This is called from script, so the re-render is scheduled through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }

        public async Task FocusAsync()
        {
            await dropdown.FocusAsync().ConfigureAwait(false);
        }

        public async Task MoveToNextInputAsync()
        {
            await JsRuntime.InvokeVoidAsync("moveFocus").ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the value and then recomputes the text, which ends up empty for a null value.
        /// </summary>
        private async Task ClearValueAsync()
        {
            SelectedValue = default;
            if (SelectedValueChanged.HasDelegate)
            {
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            }

            GetSelectedText();
        }

        /// <summary>
        /// Hands the raw text to OnInput before filtering. Unlike HandleOnInput, it leaves
        /// SelectedIndex unchanged.
        /// </summary>
        private async Task HandleInputAsync(ChangeEventArgs args)
        {
            if (OnInput.HasDelegate)
            {
                await OnInput.InvokeAsync(args.Value?.ToString()).ConfigureAwait(false);
            }

            FilterData(args.Value?.ToString());
        }
    }
}
