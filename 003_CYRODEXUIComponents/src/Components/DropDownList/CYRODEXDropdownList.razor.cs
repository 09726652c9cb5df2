/*
 * A Blazor dropdown that shows the text of the item matching SelectedValue and lists items from
 * DataSource that can be filtered, clicked or picked with the keyboard. It reports each pick or
 * clear through SelectedValueChanged. The handlers share three pieces of state: ShowDropdown,
 * FilteredData and SelectedIndex, where SelectedIndex is a position within FilteredData. Focusing
 * the control opens the list, and typing narrows it and highlights the first match. Enter commits
 * the highlighted item, Tab closes the list without committing, and script calls handle
 * registration, scrolling and moving focus.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.DropDownList
{
    public partial class CYRODEXDropdownList<TValue, TItem> : ComponentBase
    {
        /// <summary>
        /// Element focused by the public FocusAsync.
        /// </summary>
        private ElementReference dropdown;
        private ElementReference ItemRef;
        /// <summary>
        /// Focused after the list opens, but only when EnableFilter is on.
        /// </summary>
        private ElementReference searchInput; // Declaration of the field

        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public TValue SelectedValue { get; set; }

        [Parameter]
        public EventCallback<TValue> SelectedValueChanged { get; set; }

        [Parameter]
        public IEnumerable<TItem>? DataSource { get; set; }

        [Parameter]
        public Func<TItem, TValue>? GetItemValue { get; set; }

        [Parameter]
        public Func<TItem, string>? GetItemText { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; } = false;

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public bool MoveNextOnEnter { get; set; } = true;

        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public bool EnableFilter { get; set; } = false;

        [Parameter]
        public bool EnableRequiredSymbol { get; set; } = false;

        [Parameter]
        public SearchType SearchType { get; set; } = SearchType.Contains;

        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; } = default!;

        [Parameter]
        public bool FloatingLabel { get; set; } = false;

        [Parameter]
        public string GroupBy { get; set; }

        [Parameter]
        public bool Clearable { get; set; } = false;

        /// <summary>
        /// Deferred query over DataSource; SelectedIndex indexes into it.
        /// </summary>
        public IEnumerable<TItem>? FilteredData { get; set; }
        public bool ShowDropdown { get; set; } = false;
        /// <summary>
        /// -1 means nothing is highlighted until focus or input sets an index.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        protected override void OnParametersSet()
        {
            // Each parameter update drops any filter and restores the full source; a null source
            // becomes an empty sequence.
            FilteredData = DataSource ?? Enumerable.Empty<TItem>();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Registration runs once, and the object reference lets script call JSInvokable
            // members such as HideDropdown.
            if (firstRender)
            {
                // Define a unique name for each dropdown instance (e.g., using a unique identifier)
                var dropdownListName = Guid.NewGuid().ToString();

                // Register the dropdown with the unique name
                await JsRuntime.InvokeVoidAsync("registerDropdownComponent", DotNetObjectReference.Create(this), dropdownListName).ConfigureAwait(false);
            }
        }

        private async Task HandleItemClickAsync(TItem selectedItem)
        {
            SelectedValue = GetItemValue(selectedItem);
            ShowDropdown = false;

            if (SelectedValueChanged.HasDelegate)
            {
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the text of the first item whose value equals SelectedValue by default equality,
        /// and an empty string when there is no value, no data or no match; with values 1, 2, 3 and
        /// texts A, B, C, a SelectedValue of 2 gives "B".
        /// </summary>
        private string GetSelectedText()
        {
            // Check if SelectedValue is not null and find the selected item
            if (SelectedValue != null && DataSource != null
                && DataSource.Any())
            {
                var selectedItem = DataSource.FirstOrDefault(item =>
                EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (selectedItem != null)
                {
                    return GetItemText(selectedItem); // Return the display text of the matched item
                }
            }

            return string.Empty;
        }

        private void HandleOnInput(ChangeEventArgs e)
        {
            FilterData(e.Value?.ToString());
            // Resetting to 0 makes Enter pick the top match of the new filter.
            SelectedIndex = 0;
        }

        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                ShowDropdown = false;
                // ElementAtOrDefault yields default for -1 or an index past the end, so nothing is
                // committed in that case.
                var item = FilteredData.ElementAtOrDefault(SelectedIndex);

                if (item != null)
                {
                    SelectedValue = GetItemValue(item);

                    if (SelectedValueChanged.HasDelegate)
                    {
                        await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
                    }
                }

                // The parent's OnKeyDown is raised only for Enter, and only after the selection
                // has been committed.
                if (OnKeyDown.HasDelegate)
                {
                    await InvokeAsync(() => OnKeyDown.InvokeAsync(e)).ConfigureAwait(false);
                }

                if (MoveNextOnEnter)
                {
                    await MoveToNextInputAsync().ConfigureAwait(false);
                }
            }

            // Handle arrow key navigation
            if (e.Key == "ArrowDown" && SelectedIndex < FilteredData.Count() - 1)
            {
                SelectedIndex++;
                await MoveScrollAsync().ConfigureAwait(false);
            }

            // Stops at 0 so the index never goes below the first item.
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

        private void FilterData(string? searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                FilteredData = DataSource ?? Enumerable.Empty<TItem>();
                return;
            }

            // Where is deferred, so matching runs again on each enumeration and is
            // case-insensitive ordinal. For "an", StartsWith matches "Anna" but not "Diana", while
            // Contains matches both. Unknown SearchType values fall back to Contains.
            FilteredData = SearchType switch
            {
                SearchType.StartsWith => DataSource.Where(item => GetItemText(item).StartsWith(searchText, StringComparison.OrdinalIgnoreCase)),
                SearchType.Contains => DataSource.Where(item => GetItemText(item).Contains(searchText, StringComparison.OrdinalIgnoreCase)),
                SearchType.EndsWith => DataSource.Where(item => GetItemText(item).EndsWith(searchText, StringComparison.OrdinalIgnoreCase)),
                SearchType.Equals => DataSource.Where(item => GetItemText(item).Equals(searchText, StringComparison.OrdinalIgnoreCase)),
                _ => DataSource.Where(item => GetItemText(item).Contains(searchText, StringComparison.OrdinalIgnoreCase)),
            };
        }

        private async Task OnDropdownFocusAsync()
        {
            ShowDropdown = true;
            FilterData(string.Empty); 

            // ShowDropdown is checked again after the delay because HideDropdown or Tab may have
            // closed the list in the meantime.
            await Task.Delay(100).ConfigureAwait(false);
            if (EnableFilter && ShowDropdown)
            {
                await searchInput.FocusAsync().ConfigureAwait(false);
            }

            // Highlights and scrolls to the current selection, or to the first item if the value
            // is not listed; a selection fifth in the list gives index 4.
            if (FilteredData?.Any() == true && ShowDropdown)
            {
                var item = FilteredData.FirstOrDefault(item => EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));

                if (item != null)
                {
                    // IndexOf uses TItem's default equality, so among duplicate items the first
                    // occurrence wins.
                    SelectedIndex = FilteredData.ToList().IndexOf(item);
                    await MoveScrollAsync().ConfigureAwait(false);
                }
                else
                {
                    SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Called from script; the early return skips a needless re-render, and InvokeAsync runs
        /// StateHasChanged through the renderer's dispatcher.
        /// </summary>
        [JSInvokable]
        public void HideDropdown()
        {
            if (!ShowDropdown)
            {
                return;
            }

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
            // For a reference TValue this is null, so GetSelectedText then returns an empty
            // string.
            SelectedValue = default!;

            if (SelectedValueChanged.HasDelegate)
            {
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            }
        }

        private void OnDropdownKeyDown(KeyboardEventArgs e)
        {
            // Only Tab closes the list here, and it leaves SelectedValue unchanged.
            if (e.Key != "Tab")
            {
                return;
            }

            ShowDropdown = false;
            InvokeAsync(StateHasChanged);
        }
    }
}
