/*
 * Implements a generic multi-select dropdown over DataSource, using GetItemValue to identify items
 * and GetItemText to show and filter them. Clicks, Enter and the remove buttons toggle values in
 * SelectedValues, and each change is reported through SelectedValuesChanged. FilteredData is
 * rebuilt on each parameter update from the last search text, and keyboard navigation moves
 * SelectedIndex through it, scrolling with a script call. After the first render, script receives
 * a reference to this instance, through which it can call HideDropdown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.Checkbox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Components.MultiSelectDropDown
{
    public partial class CYRODEXMultiSelectDropdown<TValue, TItem> : ComponentBase
    {
        [Inject]
        public IJSRuntime? JsRuntime { get; set; }

        [Parameter]
        public IEnumerable<TItem> DataSource { get; set; } = new List<TItem>();

        [Parameter]
        public IEnumerable<TValue> SelectedValues { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<TValue>> SelectedValuesChanged { get; set; }

        [Parameter]
        public EventCallback OnHideDropDown { get; set; }

        [Parameter]
        public EventCallback OnRemoveSelectedValue { get; set; }

        [Parameter]
        public Func<TItem, TValue>? GetItemValue { get; set; }

        [Parameter]
        public Func<TItem, string>? GetItemText { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; } = false;

        [Parameter]
        public string? Label { get; set; }

        [Parameter]
        public string? Placeholder { get; set; }

        [Parameter]
        public bool EnableFilter { get; set; } = false;

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public bool EnableRequiredSymbol { get; set; } = false;

        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

        [Parameter]
        public bool ShowFooter { get; set; } = false;

        [Parameter]
        public bool ShowCheckbox { get; set; } = false;

        [Parameter]
        public bool MoveNextOnEnter { get; set; } = true;

        /// <summary>
        /// Deferred LINQ query from FilterData, not a snapshot, so each Count or ElementAt
        /// enumerates DataSource again.
        /// </summary>
        public IEnumerable<TItem>? FilteredData { get; set; }

        private ElementReference dropdown;

        private ElementReference searchInput;

        /// <summary>
        /// Index into FilteredData of the keyboard highlight; -1 until the dropdown is first
        /// focused or filtered.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        /// <summary>
        /// Positions within FilteredData, not within DataSource, of the items already selected.
        /// </summary>
        public List<int> SelectedIndexes { get; set; } = [];

        public bool ShowDropdown { get; set; } = false;

        public bool SearchFocus { get; set; } = false;

        private string? currentSearchText;

        protected override void OnParametersSet()
        {
            // Runs on every parameter update, so the current search text is applied again to the
            // latest DataSource.
            FilterData(currentSearchText);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // A new random GUID string is passed on the first render only.
                await JsRuntime!.InvokeVoidAsync("registerMultiDropdownComponent", DotNetObjectReference.Create(this), Guid.NewGuid().ToString()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Toggles the item's value: it is appended if absent and otherwise removed with the
        /// default equality comparer, and the new sequence is reported either way.
        /// </summary>
        private async Task HandleItemClickAsync(TItem selectedItem, int index)
        {
            SelectedIndex = index;
            TValue selectedValue = GetItemValue!(selectedItem);
            if (!SelectedValues.Contains(selectedValue))
            {
                SelectedValues = SelectedValues.Concat([selectedValue]);
                if (SelectedValuesChanged.HasDelegate)
                {
                    await SelectedValuesChanged.InvokeAsync(SelectedValues).ConfigureAwait(false);
                }
            }
            else
            {
                SelectedValues = SelectedValues.Where(value => !EqualityComparer<TValue>.Default.Equals(value, selectedValue));
                if (SelectedValuesChanged.HasDelegate)
                {
                    await SelectedValuesChanged.InvokeAsync(SelectedValues).ConfigureAwait(false);
                }
            }
        }

        private bool IsItemSelected(TItem item)
        {
            var itemValue = GetItemValue!(item);
            return SelectedValues.Contains(itemValue);
        }

        /// <summary>
        /// The callbacks are started without awaiting, so this method returns before they finish.
        /// </summary>
        private void RemoveSelectedValue(TValue value)
        {
            SelectedValues = SelectedValues.Where(v => !EqualityComparer<TValue>.Default.Equals(v, value));
            if (SelectedValuesChanged.HasDelegate)
            {
                _ = SelectedValuesChanged.InvokeAsync(SelectedValues);
            }

            if(OnRemoveSelectedValue.HasDelegate)
            {
                _ = OnRemoveSelectedValue.InvokeAsync();
            }
        }

        /// <summary>
        /// Keeps DataSource order, not the order in which values were selected, and values with no
        /// matching item are left out.
        /// </summary>
        private List<TItem> GetSelectedItems()
        {
            return DataSource.Where(item => SelectedValues.Contains(GetItemValue!(item))).ToList();
        }

        /// <summary>
        /// Clears any filter, opens the list and waits 100 ms; ShowDropdown is checked again
        /// afterwards because HideDropdown may have closed the list during the wait.
        /// </summary>
        private async Task OnDropdownFocusAsync()
        {
            FilterData(string.Empty);
            ShowDropdown = true;
            await Task.Delay(100).ConfigureAwait(false);
            if (EnableFilter && ShowDropdown)
            {
                SearchFocus = true;
                await FocusOnSearchInputAsync().ConfigureAwait(false);
            }
            if (FilteredData?.Any() == true && ShowDropdown)
            {
                List<int> indexes = [];
                // For example, with FilteredData [A, B, C] and only C selected, indexes becomes
                // [2].
                for (int i = 0; i < FilteredData.Count(); i++)
                {
                    if (IsItemSelected(FilteredData.ElementAt(i)))
                    {
                        indexes.Add(i);
                    }
                }
                SelectedIndexes = indexes;
                // The highlight starts on the first item whenever the list has entries.
                SelectedIndex = 0;
            }
        }

        private async Task FocusOnSearchInputAsync()
        {
            if (EnableFilter)
            {
                await searchInput.FocusAsync().ConfigureAwait(false);
            }
        }

        private void HandleOnInput(ChangeEventArgs e)
        {
            FilterData(e.Value?.ToString());
            // These positions and the highlight refer to the previous filtered list, so they are
            // reset when the filter changes.
            SelectedIndexes.Clear();
            SelectedIndex = 0;
        }

        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            switch (e.Key)
            {
                // Enter closes the list and toggles the highlighted item; if the index is out of
                // range the first item is toggled instead, and an empty list toggles nothing.
                case "Enter":
                    ShowDropdown = false;
                    if (SelectedIndex >= 0 && SelectedIndex < FilteredData!.Count())
                    {
                        var selectedItem = FilteredData!.ElementAt(SelectedIndex);
                        await HandleItemClickAsync(selectedItem, SelectedIndex).ConfigureAwait(false);
                    }
                    else if (FilteredData!.Any())
                    {
                        var firstItem = FilteredData!.First();
                        await HandleItemClickAsync(firstItem, 0).ConfigureAwait(false);
                    }
                    break;

                case "ArrowDown":
                    // Wraps around: with 3 items, index 2 goes to 0.
                    SelectedIndex = SelectedIndex == FilteredData!.Count() - 1 ? 0 : SelectedIndex + 1;
                    await MoveScrollAsync(SelectedIndex).ConfigureAwait(false);
                    break;
                case "ArrowUp":
                    // Wraps the other way: with 3 items, index 0 goes to 2.
                    SelectedIndex = SelectedIndex == 0 ? FilteredData!.Count() - 1 : SelectedIndex - 1;
                    await MoveScrollAsync(SelectedIndex).ConfigureAwait(false);
                    break;
            }
        }

        private async Task MoveScrollAsync(int index)
        {
            await JsRuntime!.InvokeVoidAsync("scrollView", index).ConfigureAwait(false);
        }

        private void FilterData(string? searchText)
        {
            currentSearchText = searchText;
            // Matching lowercases both sides, so "ab" matches "xAbY"; a null or whitespace-only
            // search shows all of DataSource.
            FilteredData = string.IsNullOrWhiteSpace(searchText)
            ? DataSource
            : DataSource.Where(item => GetItemText!(item).ToLower().Contains(searchText.ToLower()));
        }

        public async Task FocusAsync()
        {
            await dropdown.FocusAsync().ConfigureAwait(false);
        }

        public async Task MoveToNextInputAsync()
        {
            await JsRuntime!.InvokeVoidAsync("moveFocus").ConfigureAwait(false);
        }

        [JSInvokable]
        public void HideDropdown()
        {
            // Returning early when already hidden keeps OnHideDropDown from firing twice.
            if (!ShowDropdown) return;
            ShowDropdown = false;
            if (OnHideDropDown.HasDelegate)
            {
                OnHideDropDown.InvokeAsync();
            }
            // The call comes from script, not from a Blazor UI event, so a render is requested
            // explicitly and routed through the component's dispatcher.
            InvokeAsync(StateHasChanged);
        }
    }
}
