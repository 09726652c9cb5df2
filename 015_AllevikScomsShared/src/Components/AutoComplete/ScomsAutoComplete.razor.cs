/*
 * An autocomplete dropdown tracks two bound values: SelectedValue, taken from an item by
 * GetItemValue, and the display text Value, taken from it by GetItemText. Typing narrows
 * DataSource into FilteredData, and SelectedIndex marks the highlighted row. Arrow keys move that
 * row and keep the script-side scroll in step, while Enter or a click commits the item. After
 * every commit or clear, GetSelectedText looks the value up again and pushes its text through
 * ValueChanged. On first render a DotNetObjectReference is handed to script so it can call
 * HideDropdown, and Dispose releases it.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Spinner;

namespace Allevik.Scoms.Shared.Components.AutoComplete
{
    public partial class ScomsAutoComplete<TValue, TItem> : IDisposable
    {
        #region Injects and Parameters

        [Inject] public IJSRuntime JsRuntime { get; set; }

        private ElementReference dropdown;

        private ElementReference searchInput;

        private ElementReference ItemRef;

        [Parameter]public string Width { get; set; } = "100%";

        [Parameter]public TValue SelectedValue { get; set; }

        [Parameter]public EventCallback<TValue> SelectedValueChanged { get; set; }

        [Parameter]public IEnumerable<TItem> DataSource { get; set; }

        /// <summary>
        /// Both selectors are called without null checks whenever there are items to look at, so
        /// they must be supplied whenever DataSource has items.
        /// </summary>
        [Parameter]public Func<TItem, TValue> GetItemValue { get; set; }

        [Parameter]public Func<TItem, string> GetItemText { get; set; }

        [Parameter]public string Label { get; set; }

        [Parameter]public string Placeholder { get; set; }

        [Parameter]public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

        [Parameter]public string GroupBy { get; set; }

        [Parameter]public bool Clearable { get; set; } = false;

        [Parameter]public bool ReadOnly { get; set; } = false;

        [Parameter]public EventCallback<string> OnInput { get; set; }

        [Parameter]public bool EnableRequiredSymbol { get; set; } = false;

        [Parameter]public bool MoveNextOnEnter { get; set; } = true;

        [Parameter]public bool FloatingLabel { get; set; } = false;

        /// <summary>
        /// Display text written back through ValueChanged; it is separate from SelectedValue.
        /// </summary>
        [Parameter]public string Value { get; set; }

        [Parameter]public EventCallback<string> ValueChanged { get; set; }

        #endregion

        #region State

        /// <summary>
        /// When filtered, this holds a lazy Where query over DataSource, so each Count,
        /// ElementAtOrDefault or ToList runs the filter again.
        /// </summary>
        public IEnumerable<TItem> FilteredData { get; set; }

        public bool ShowDropdown { get; set; } = false;

        /// <summary>
        /// Index into FilteredData; -1 means no row is highlighted.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        public bool ShowSpinner { get; set; }

        #endregion

        #region Lifecycle

        protected override void OnInitialized()
        {
            FilteredData = DataSource ?? [];
            // With no items yet the bound value cannot be looked up, so it is kept as given.
            if (FilteredData.Any()) GetSelectedText();
        }

        private DotNetObjectReference<ScomsAutoComplete<TValue, TItem>> objRef;

        public void Dispose() => objRef?.Dispose();

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // objRef is assigned inside the call so that Dispose can release the same
                // reference; a new GUID string is generated for each instance.
                await JsRuntime.InvokeVoidAsync("registerDropdownComponent", objRef = DotNetObjectReference.Create(this), Guid.NewGuid().ToString()).ConfigureAwait(false);
            }
        }

        #endregion

        #region Methods

        private async Task HandleItemClickAsync(TItem selectedItem)
        {
            SelectedValue = GetItemValue(selectedItem);
            if (SelectedValueChanged.HasDelegate) await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            // The awaits above use ConfigureAwait(false), so the text lookup is routed back onto
            // the renderer's dispatcher.
            await InvokeAsync(GetSelectedText).ConfigureAwait(false);
            
            ShowDropdown = false;
        }

        private void GetSelectedText()
        {
            if (SelectedValue != null && DataSource != null && DataSource.Any())
            {
                // Matches with the default equality for TValue; if several items share the value,
                // the first one wins.
                var selectedItem = DataSource.FirstOrDefault(item => EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (selectedItem != null)
                {
                    // Returning here skips the clearing calls below.
                    ValueChanged.InvokeAsync(GetItemText(selectedItem));
                    return;
                }
                else
                {
                    ValueChanged.InvokeAsync(string.Empty);
                    SelectedValueChanged.InvokeAsync(default);
                }
            }

            ValueChanged.InvokeAsync(string.Empty);
            SelectedValueChanged.InvokeAsync(default);
        }

        private void HandleOnInput(ChangeEventArgs e)
        {
            FilterData(e.Value?.ToString());

            // Each keystroke moves the highlight back to the first match; if nothing matches, a
            // later Enter gets the default item from ElementAtOrDefault.
            SelectedIndex = 0;
        }

        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                // Example: with three filtered items and SelectedIndex 0, the first item is
                // committed.
                var selectedItem = FilteredData.ElementAtOrDefault(SelectedIndex);

                if (selectedItem != null)
                {
                    SelectedValue = GetItemValue(selectedItem);
                    if (SelectedValueChanged.HasDelegate) await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
                }

                if (OnKeyDown.HasDelegate)
                {
                    await InvokeAsync(() => OnKeyDown.InvokeAsync(e)).ConfigureAwait(false);
                }
                
                if(MoveNextOnEnter)
                    await MoveToNextInputAsync().ConfigureAwait(false);

                // Re-syncs the display text with whatever value is bound after Enter.
                await InvokeAsync(GetSelectedText).ConfigureAwait(false);
            }

            if (e.Key == "ArrowDown")
            {
                // Example: with three items and SelectedIndex 2, the check 2 < 2 fails, so the
                // highlight stays on the last row.
                if (SelectedIndex < FilteredData.Count() - 1)
                {
                    SelectedIndex++;

                    await MoveScrollAsync().ConfigureAwait(false);
                }
            }

            if ( e.Key == "ArrowUp")
            {
                // Index 0 or -1 leaves the highlight where it is and does no scroll.
                if (SelectedIndex < 1)
                {
                    return;
                }

                SelectedIndex--;

                await MoveScrollAsync().ConfigureAwait(false);
            }
        }

        private async Task MoveScrollAsync()
        {
            await JsRuntime.InvokeVoidAsync("scrollView", SelectedIndex).ConfigureAwait(false);
        }

        private void FilterData(string? searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                FilteredData = DataSource ?? [];
            }
            else
            {
                // Case-insensitive substring match through ToLower, so "ab" matches "CAB".
                FilteredData = DataSource?.Where(item => GetItemText(item).ToLower().Contains(searchText.ToLower())) ?? [];
            }
        }

        private async Task OnDropdownFocusAsync()
        {
            ShowDropdown = true;

            FilterData(string.Empty);

            // ShowDropdown is checked again after the pause, so if script called HideDropdown in
            // the meantime the highlight is not repositioned.
            await Task.Delay(100).ConfigureAwait(false);

            if (FilteredData?.Any() == true && ShowDropdown)
            {
                var selectedItem = FilteredData.FirstOrDefault(item => EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (selectedItem != null)
                {
                    // ToList is used to get a position; a match on the third item gives index 2,
                    // and the list scrolls there.
                    SelectedIndex = FilteredData.ToList().IndexOf(selectedItem);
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
            // Called from script, so the early return avoids a needless re-render and the state
            // change goes through InvokeAsync.
            if (!ShowDropdown) return;

            ShowDropdown = false;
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

        private async Task ClearValueAsync()
        {
            // For reference or nullable TValue the default is null, so GetSelectedText takes its
            // final path and sends empty text.
            SelectedValue = default;
           
            if (SelectedValueChanged.HasDelegate) await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            
            await InvokeAsync(GetSelectedText).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike HandleOnInput, this notifies OnInput first and leaves SelectedIndex unchanged.
        /// </summary>
        private async Task HandleInputAsync(ChangeEventArgs args)
        {
            if (OnInput.HasDelegate)
            {
                await OnInput.InvokeAsync(args.Value?.ToString()).ConfigureAwait(false);
            }
            
            FilterData(args.Value?.ToString());
        }

        #endregion
    }
}
