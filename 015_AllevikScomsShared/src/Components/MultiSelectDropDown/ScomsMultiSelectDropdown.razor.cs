/*
 * Implements a Blazor multi-select dropdown that stores the choice as a sequence of TValue and
 * maps each TItem to a value and display text through caller-supplied delegates. Focusing the
 * dropdown resets the filter, opens the list, optionally focuses the search box and records which
 * visible rows are already selected. Typing narrows FilteredData, arrow keys move SelectedIndex
 * with wraparound and scroll through script, and Enter toggles the highlighted item. Every toggle
 * or removal rebuilds SelectedValues and raises SelectedValuesChanged for two-way binding, while
 * HideDropdown is exposed to script through the reference registered on first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.MultiSelectDropDown;

public partial class ScomsMultiSelectDropdown<TValue,TItem>: ComponentBase, IDisposable{
    private ElementReference dropdown;
    private ElementReference searchInput;
    public IEnumerable<TItem> FilteredData { get; set; }
    public bool ShowDropdown { get; set; }
    public bool SearchFocus { get; set; }
    [Inject]
    public IJSRuntime JsRuntime { get; set; }
    [Parameter]
    public IEnumerable<TValue>? SelectedValues { get; set; }
    [Parameter]
    
    public EventCallback<IEnumerable<TValue>> SelectedValuesChanged { get; set; }
    [Parameter]
    public EventCallback OnHideDropDown { get; set; }
    [Parameter]
    public EventCallback OnRemoveSelectedValue { get; set; }
    [Parameter]
    public Func<TItem, TValue> GetItemValue { get; set; }
    [Parameter]
    public Func<TItem, string> GetItemText { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }
    [Parameter]
    public string Label { get; set; }
    [Parameter]
    public string Placeholder { get; set; }
    [Parameter]
    public string Width { get; set; } = "100%";
    [Parameter]
    public bool EnableFilter { get; set; }
    [Parameter]
    public bool EnableRequiredSymbol { get; set; }
    [Parameter]
    public bool MoveNextOnEnter { get; set; } = true;
    [Parameter]
    public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
    [Parameter]
    public IEnumerable<TItem> DataSource { get; set; } = new List<TItem>();
    [Parameter]
    public bool ShowFooter { get; set; }
    [Parameter]
    public bool ShowCheckbox { get; set; }
    /// <summary>
    /// Position of the highlighted row within FilteredData; -1 means no row is highlighted yet.
    /// </summary>
    public int SelectedIndex { get; set; } = -1;
    /// <summary>
    /// Positions within FilteredData, not DataSource, of rows whose values are already selected.
    /// </summary>
    public List<int> SelectedIndexes { get; set; } = new List<int>();

    /// <summary>
    /// Runs whenever the parent supplies parameters, so any typed filter is dropped and the full
    /// DataSource shows again.
    /// </summary>
    protected override void OnParametersSet()
    {
        FilteredData = DataSource;
    }

    private DotNetObjectReference<ScomsMultiSelectDropdown<TValue, TItem>> objRef;

    public void Dispose() => objRef?.Dispose();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Only the first render registers, and the reference is kept in objRef so Dispose can
            // release it.
            await JsRuntime.InvokeVoidAsync("registerMultiDropdownComponent",
                objRef = DotNetObjectReference.Create(this),
                Guid.NewGuid().ToString()).ConfigureAwait(false);
        }
    }

    private async Task HandleItemClickAsync(TItem selectedItem, int index)
    {
        SelectedIndex = index;
        TValue selectedValue = GetItemValue(selectedItem);
        // SelectedValues must be non-null here, because Contains on a null sequence throws.
        if (!SelectedValues.Contains(selectedValue))
        {
            // Toggle example: with {1,2} selected, an item whose value is 3 gives {1,2,3}, and one
            // whose value is 2 gives {1}.
            SelectedValues = SelectedValues.Concat(new[] { selectedValue });

            if (SelectedValuesChanged.HasDelegate)
            {
                await SelectedValuesChanged.InvokeAsync(SelectedValues).ConfigureAwait(false);
            }
        }
        else
        {
            // Removes every entry equal to the clicked value, so duplicates go too.
            SelectedValues = SelectedValues.Where(value => !EqualityComparer<TValue>.Default.Equals(value, selectedValue));

            if (SelectedValuesChanged.HasDelegate)
            {
                await SelectedValuesChanged.InvokeAsync(SelectedValues).ConfigureAwait(false);
            }
        }
    }


    private bool IsItemSelected(TItem item)
    {
        var itemValue = GetItemValue(item);
        return SelectedValues.Contains(itemValue);
    }

    private void RemoveSelectedValue(TValue value)
    {
        SelectedValues = SelectedValues.Where(selectedValue => !EqualityComparer<TValue>.Default.Equals(selectedValue, value));
        
        // The bound value is raised before OnRemoveSelectedValue.
        if (SelectedValuesChanged.HasDelegate)
        {
            SelectedValuesChanged.InvokeAsync(SelectedValues);
        }

        if (OnRemoveSelectedValue.HasDelegate)
        {
            OnRemoveSelectedValue.InvokeAsync();
        }
    }

    List<TItem> GetSelectedItems()
    {
        // Items come back in DataSource order, and selected values with no matching item are left
        // out.
        return DataSource.Where(item => SelectedValues.Contains(GetItemValue(item))).ToList();
    }

    private async Task OnDropdownFocusAsync()
    {
        FilterData(string.Empty);
        ShowDropdown = true;
        // After the pause ShowDropdown is checked again, since HideDropdown may have closed the
        // list in the meantime.
        await Task.Delay(100).ConfigureAwait(false);
        if (EnableFilter && ShowDropdown)
        {
            SearchFocus = true;
            await FocusOnSearchInputAsync().ConfigureAwait(false);
        }

        // Example: with four visible rows where rows 1 and 3 are selected, SelectedIndexes becomes
        // [1,3] and the highlight goes to row 0.
        if (FilteredData?.Any() == true && ShowDropdown)
        {
            var selectedIndexes = new List<int>();
            for (var i = 0; i < FilteredData.Count(); i++)
            {
                if (IsItemSelected(FilteredData.ElementAt(i)))
                {
                    selectedIndexes.Add(i);
                }
            }

            SelectedIndexes = selectedIndexes;
            SelectedIndex = 0;
        }
    }

    private async Task FocusOnSearchInputAsync()
    {
        if (EnableFilter)
            await searchInput.FocusAsync().ConfigureAwait(false);
    }

    private void HandleOnInput(ChangeEventArgs e)
    {
        FilterData(e.Value?.ToString());
        // Old positions refer to the previous filtered list, so they are cleared once the list
        // changes.
        SelectedIndexes.Clear();
    }

    private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "Enter":
                // If SelectedIndex is out of range, for example -1 or past the end of a shorter
                // filtered list, the first row is toggled instead, and an empty list toggles
                // nothing.
                ShowDropdown = false;

                if (SelectedIndex >= 0 && SelectedIndex < FilteredData.Count())
                {
                    var selectedItem = FilteredData.ElementAt(SelectedIndex);
                    await HandleItemClickAsync(selectedItem, SelectedIndex).ConfigureAwait(false);
                }
                else if (FilteredData.Any())
                {
                    var selectedItem = FilteredData.First();
                    await HandleItemClickAsync(selectedItem, 0).ConfigureAwait(false);
                }

                break;

            case "ArrowDown":
                // With five rows, index 4 wraps to 0, and -1 steps to 0.
                SelectedIndex = (SelectedIndex == FilteredData.Count() - 1) ? 0 : SelectedIndex + 1;
                await MoveScrollAsync(SelectedIndex).ConfigureAwait(false);

                break;

            case "ArrowUp":
                // With five rows, index 0 wraps to 4.
                SelectedIndex = (SelectedIndex == 0) ? FilteredData.Count() - 1 : SelectedIndex - 1;
                await MoveScrollAsync(SelectedIndex).ConfigureAwait(false);

                break;
        }
    }

    private async Task MoveScrollAsync(int index)
    {
        await JsRuntime.InvokeVoidAsync("scrollView", index).ConfigureAwait(false);
    }

    void FilterData(string searchText)
    {
        // Whitespace-only text shows everything. Otherwise rows match by case-insensitive
        // substring, so "ab" matches "Cab".
        FilteredData = string.IsNullOrWhiteSpace(searchText)
            ? DataSource
            : DataSource.Where(item => GetItemText(item).ToLower().Contains(searchText.ToLower()));
    }

    public async Task FocusAsync()
    {
        await dropdown.FocusAsync().ConfigureAwait(false);
    }

    public async Task MoveToNextInputAsync()
    {
        await JsRuntime.InvokeVoidAsync("moveFocus").ConfigureAwait(false);
    }


    [JSInvokable]
    public void HideDropdown()
    {
        // Returning early keeps OnHideDropDown from firing when the list is already closed.
        if (!ShowDropdown)
            return;

        ShowDropdown = false;

        if (OnHideDropDown.HasDelegate)
        {
            OnHideDropDown.InvokeAsync();
        }

        // Calls from script arrive outside the renderer's context, so the re-render is dispatched
        // through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

}
