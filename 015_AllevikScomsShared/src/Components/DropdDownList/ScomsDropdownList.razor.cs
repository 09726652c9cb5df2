/*
 * A generic Blazor dropdown that turns each item into a bound value and display text through
 * caller-supplied delegates, and two-way binds the chosen value through SelectedValue and
 * SelectedValueChanged. Focusing the control opens the list, resets the filter and highlights the
 * current value. Typing narrows FilteredData according to SearchType, arrow keys move
 * SelectedIndex and scroll through JavaScript, and Enter commits the highlighted item. After the
 * first render it registers a .NET reference with JavaScript so that outside clicks can call
 * HideDropdown, and Dispose releases that reference.
 */
namespace Allevik.Scoms.Shared.Components.DropdDownList
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Allevik.Scoms.Shared.Enums;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public partial class ScomsDropdownList<TValue, TItem> : IDisposable
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; }
        private ElementReference dropdown;
        private ElementReference searchInput;

        [Parameter]
        public TValue SelectedValue { get; set; }

        [Parameter]
        public EventCallback<TValue> SelectedValueChanged { get; set; }

        [Parameter]
        public IEnumerable<TItem> DataSource { get; set; }

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public Func<TItem, TValue> GetItemValue { get; set; }

        [Parameter]
        public Func<TItem, string> GetItemText { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; } = false;

        [Parameter]
        public bool EnableFilter { get; set; } = false;

        [Parameter]
        public bool EnableRequiredSymbol { get; set; } = false;

        [Parameter]
        public bool MoveNextOnEnter { get; set; } = true;

        [Parameter]
        public bool FloatingLabel { get; set; } = false;

        [Parameter]
        public string GroupBy { get; set; }

        [Parameter]
        public bool Clearable { get; set; }

        [Parameter]
        public SearchType SearchType { get; set; } = SearchType.Contains;

        public IEnumerable<TItem> FilteredData { get; set; }
        public bool ShowDropdown { get; set; } = false;
        /// <summary>
        /// The value -1 means nothing is highlighted until focus or input sets it. The index counts
        /// positions in FilteredData, not in DataSource.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        private ElementReference ItemRef;

        private DotNetObjectReference<ScomsDropdownList<TValue, TItem>> objRef;

        /// <summary>
        /// A null DataSource becomes an empty sequence here. This runs on every parameter update,
        /// so a parent render replaces any typed filter with the full data.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Initialize FilteredData to DataSource initially
            FilteredData = DataSource ?? Enumerable.Empty<TItem>();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Register the component for outside click detection
                objRef = DotNetObjectReference.Create(this);
                // A fresh GUID is generated for each registration and is not kept by the
                // component.
                await JsRuntime.InvokeVoidAsync("registerDropdownComponent", objRef, Guid.NewGuid().ToString()).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            // Once the reference is disposed, JavaScript calls through it can no longer reach this
            // component.
            objRef?.Dispose();
            objRef = null;
        }

        private async Task HandleItemClickAsync(TItem selectedItem)
        {
            // The local value is set before the callback is invoked, so the new text shows even
            // when no parent binds SelectedValueChanged.
            SelectedValue = GetItemValue(selectedItem);
            ShowDropdown = false;

            if (SelectedValueChanged.HasDelegate)
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
        }

        private string GetSelectedText()
        {
            // Matching uses the default equality comparer for TValue. For example, a value of 3
            // over items with values 1, 2 and 3 returns the third item's text. A null value, empty
            // data or no match yields an empty string.
            if (SelectedValue != null && DataSource != null && DataSource.Any())
            {
                var selectedItem = DataSource.FirstOrDefault(item =>
                    EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (selectedItem != null)
                {
                    return GetItemText(selectedItem);
                }
            }
            return string.Empty;
        }


        private void HandleOnInput(ChangeEventArgs e)
        {
            // Each keystroke refilters and moves the highlight back to the first filtered item.
            FilterData(e.Value?.ToString());
            SelectedIndex = 0;
        }

        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key ==
                  "Enter")
            {
                ShowDropdown = false;

                // ElementAtOrDefault gives default for -1 or an out-of-range index. In that case
                // Enter commits nothing, but the list still closes and OnKeyDown and focus
                // movement still run.
                var selectedItem = FilteredData.ElementAtOrDefault(SelectedIndex);

                if (selectedItem != null)
                {
                    SelectedValue = GetItemValue(selectedItem);
                    if (SelectedValueChanged.HasDelegate)
                        await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
                }

                if (OnKeyDown.HasDelegate)
                {
                    // This runs only after the committed value has been passed to
                    // SelectedValueChanged, and it runs before focus moves on.
                    await InvokeAsync(() => OnKeyDown.InvokeAsync(e)).ConfigureAwait(false);
                }

                if (MoveNextOnEnter)
                    await MoveToNextInputAsync().ConfigureAwait(false);
            }
            if (e.Key == "ArrowDown")
            {
                // With 5 filtered items the index stops at 4. Count() enumerates the lazy filter
                // query on every press.
                if (SelectedIndex < FilteredData.Count()
                      - 1)
                {
                    SelectedIndex++;
                    await MoveScrollAsync().ConfigureAwait(false);
                }
            }

            if (e.Key == "ArrowUp")
            {
                // The index stops at 0, and from -1 ArrowUp does nothing.
                if (SelectedIndex >= 1)
                {
                    SelectedIndex--;
                    await MoveScrollAsync().ConfigureAwait(false);
                }
            }
        }

        private async Task MoveScrollAsync()
        {
            // JavaScript receives the position within FilteredData.
            await JsRuntime.InvokeVoidAsync("scrollView", SelectedIndex).ConfigureAwait(false);
        }

        private void FilterData(string searchText)
        {
            // Empty or whitespace text restores the whole DataSource.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                FilteredData = DataSource;
            }
            else
            {
                // Contains and any unlisted SearchType use the default branch. All comparisons are
                // ordinal and ignore case, so "PH" with Contains matches "Alpha". The Where query
                // is lazy, so GetItemText runs again each time FilteredData is enumerated.
                FilteredData = SearchType switch
                {
                    SearchType.StartsWith => DataSource.Where(item => GetItemText(item).StartsWith(searchText, StringComparison.OrdinalIgnoreCase)),
                    SearchType.EndsWith => DataSource.Where(item => GetItemText(item).EndsWith(searchText, StringComparison.OrdinalIgnoreCase)),
                    SearchType.Equals => DataSource.Where(item => GetItemText(item).Equals(searchText, StringComparison.OrdinalIgnoreCase)),
                    _ => DataSource.Where(item => GetItemText(item).Contains(searchText, StringComparison.OrdinalIgnoreCase)),
                };
            }
        }

        [JSInvokable]
        public void HideDropdown()
        {
            // JavaScript calls this outside the renderer's context, so the re-render is requested
            // through InvokeAsync. When the list is already closed, the method returns early and
            // requests no render.
            if (!ShowDropdown)
                return;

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
            // default! is null for reference types and zero for numeric types. The open state of
            // the list is left unchanged.
            SelectedValue = default!;

            if (SelectedValueChanged.HasDelegate)
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
        }

        private async Task OnDropdownFocusAsync()
        {
            ShowDropdown = true;
            FilterData(string.Empty);
            // searchInput is focused only after the 100 ms wait. ShowDropdown is checked again
            // because Tab or an outside click can close the list during the wait.
            await Task.Delay(100).ConfigureAwait(false);
            if (EnableFilter && ShowDropdown)
                await searchInput.FocusAsync().ConfigureAwait(false);

            if (FilteredData?.Any() == true && ShowDropdown)
            {
                var selectedItem = FilteredData.FirstOrDefault(item =>
                   EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (selectedItem != null)
                {
                    // IndexOf on a materialized list finds the position, so a match third in the
                    // list gives index 2, which is then scrolled into view. With no match the
                    // first item is highlighted.
                    SelectedIndex = FilteredData.ToList().IndexOf(selectedItem);
                    await MoveScrollAsync().ConfigureAwait(false);
                }
                else
                {
                    SelectedIndex = 0;
                }
            }

        }

        private void OnDropdownKeyDown(KeyboardEventArgs e)
        {
            // Tab closes the list without committing the highlighted item, and every other key
            // leaves it open.
            if (e.Key != "Tab")
                return;

            ShowDropdown = false;
            InvokeAsync(StateHasChanged);
        }
    }
}
