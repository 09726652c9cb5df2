/*
 * Renders a generic text input with a suggestion dropdown built from DataSource, and reports the
 * picked item's value to the parent through SelectedValueChanged. Typing goes through
 * HandleInputAsync: text shorter than MinCharacter closes the dropdown. Otherwise either the
 * parent's OnInput callback is awaited while skeleton rows show, with the parent supplying matches
 * through DataSource, or FilterData narrows DataSource locally. Arrow keys move a highlight index
 * over the rendered order, Enter commits it, and a click commits directly; after each commit
 * GetSelectedText maps SelectedValue back to display text in Value. A .NET reference handed to
 * JavaScript on first render lets script call HideDropdown, while scrolling and focus moves go
 * through named JavaScript functions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Skeleton;
using System.Linq;

namespace Allevik.Scoms.Shared.Components.AutoComplete
{
    /// <summary>
    /// TValue is the bound value type and TItem the data row type; IDisposable is there to release
    /// the JavaScript object reference created on first render.
    /// </summary>
    public class CYRODEXAutoComplete<TValue, TItem> : ComponentBase, IDisposable
    {
        /// <summary>
        /// Emitted as raw markup after the component on every render; .selected marks the item
        /// equal to SelectedValue and .selection_change marks the keyboard-highlighted one.
        /// </summary>
        private const string DropdownStyles =
            "<style>\n" +
            "    .clear-icon:hover{\n" +
            "        cursor: pointer;\n" +
            "        background-color: #e9e9e9;\n" +
            "        border-radius: 10%;\n" +
            "    }\n" +
            "    .autocomplete-dropdown {\n" +
            "        list-style-type: none;\n" +
            "        padding: 0;\n" +
            "        margin: 0;\n" +
            "        width: 100%;\n" +
            "        position: absolute;\n" +
            "        background-color: #fff;\n" +
            "        border: 1px solid #ccc;\n" +
            "        z-index: 200;\n" +
            "        max-height: 200px;\n" +
            "        overflow-y: auto;\n" +
            "        color: black;\n" +
            "    }\n" +
            "\n" +
            "    .dropdown-header\n" +
            "    {\n" +
            "        font-weight: bold;\n" +
            "        padding: 2px 8px;\n" +
            "        background-color: #eee;\n" +
            "        border: 1px solid #ccc;\n" +
            "        cursor: move;\n" +
            "        color: black;\n" +
            "    }\n" +
            "\n" +
            "    .autocomplete-dropdown-li {\n" +
            "        cursor: pointer;\n" +
            "    }\n" +
            "\n" +
            "    .autocomplete-dropdown-li:hover {\n" +
            "        background-color: #e9e9e9;\n" +
            "    }\n" +
            "\n" +
            "    .selection_change{\n" +
            "        background-color: #e9e9e9;\n" +
            "    }\n" +
            "\n" +
            "    .selected {\n" +
            "        background-color: lightblue;\n" +
            "    }\n" +
            "\n" +
            "    .selected:hover {\n" +
            "        background-color: lightblue;\n" +
            "    }\n" +
            "</style>";

        /// <summary>
        /// Used for the registerDropdownComponent, scrollView and moveFocus script calls.
        /// </summary>
        [Inject] public IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// Two-way bindable with SelectedValueChanged; the component also assigns it locally before
        /// notifying, so a parent that ignores the callback still sees the local value until its
        /// next render.
        /// </summary>
        [Parameter]
        public TValue SelectedValue { get; set; }

        [Parameter]
        public EventCallback<TValue> SelectedValueChanged { get; set; }

        [Parameter]
        public IEnumerable<TItem> DataSource { get; set; }

        /// <summary>
        /// Needed for every selection and for the .selected highlight, where it is called once per
        /// rendered item.
        /// </summary>
        [Parameter]
        public Func<TItem, TValue> GetItemValue { get; set; }

        /// <summary>
        /// Supplies both the dropdown text and the input text, and its lowercased result is what
        /// FilterData matches against.
        /// </summary>
        [Parameter]
        public Func<TItem, string> GetItemText { get; set; }

        [Parameter]
        public string Label { get; set; }
        [Parameter]
        public string Width { get; set; } = "100%";
        [Parameter]
        public string Placeholder { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; } = false;

        [Parameter]
        public bool EnableRequiredSymbol { get; set; } = false;

        [Parameter]
        public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

        /// <summary>
        /// A typed value shorter than this closes the dropdown; with 0 even an empty input opens it
        /// and shows the whole DataSource.
        /// </summary>
        [Parameter]
        public int MinCharacter { get; set; } = 0; // Default to 0 if not passed

        /// <summary>
        /// Read by reflection on each item's runtime type; items lacking the property get a null
        /// key and land together under a header with no text.
        /// </summary>
        [Parameter]
        public string GroupBy { get; set; } // The property name used for grouping

        /// <summary>
        /// After Enter commits a highlighted item, focus is moved by the moveFocus script call.
        /// </summary>
        [Parameter]
        public bool MoveNextOnEnter { get; set; } = true;

        [Parameter]
        public bool Clearable { get; set; } = false;

        [Parameter] public bool FloatingLabel { get; set; } = false;

        /// <summary>
        /// When bound, it replaces local filtering: the parent receives the text and is expected to
        /// pass matching items back as DataSource.
        /// </summary>
        [Parameter] public EventCallback<string> OnInput { get; set; }

        /// <summary>
        /// Typed text reaches it through the onchange binder, and GetSelectedText overwrites it
        /// with the selected item's text.
        /// </summary>
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        /// <summary>
        /// The list the dropdown draws; every parameter set resets it to the full DataSource.
        /// </summary>
        public IEnumerable<TItem> FilteredData { get; set; }

        /// <summary>
        /// -1 means no keyboard highlight; otherwise it counts items in rendered order across all
        /// groups, matching the index counter in BuildRenderTree.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        public bool ShowDropdown { get; set; } = false;

        /// <summary>
        /// Snapshots used by OnParametersSet to detect changes; DataSource is compared by
        /// reference, so mutating the same collection instance is not seen as a change.
        /// </summary>
        private TValue _lastSelectedValue;
        private IEnumerable<TItem> _lastDataSource;

        /// <summary>
        /// Runs on every parameter set, so each parent re-render replaces any local filter with the
        /// full DataSource. With OnInput, the parent supplies the matches through DataSource, and
        /// they arrive here. The text is recomputed when SelectedValue changes, or when DataSource
        /// changes while the dropdown is closed.
        /// </summary>
        protected override void OnParametersSet()
        {
            FilteredData = DataSource ?? [];
            // Example: the parent re-renders with the same value and the same list instance, so
            // the text is not recomputed and typed text stays; a new list arriving from OnInput
            // while the dropdown is open also leaves the typed text alone.
            if (!EqualityComparer<TValue>.Default.Equals(SelectedValue, _lastSelectedValue)
                || (!ReferenceEquals(DataSource, _lastDataSource) && !ShowDropdown))
            {
                GetSelectedText();
            }
            _lastSelectedValue = SelectedValue;
            _lastDataSource = DataSource;
        }

        public bool ShowSpinner { get; set; } = false;


        public string MinCharacterErrorMessage { get; set; }

        /// <summary>
        /// Runs once before the first OnParametersSet; storing the snapshots here makes that first
        /// parameter pass skip a second GetSelectedText call.
        /// </summary>
        protected override void OnInitialized()
        {
            // Built only once, so a later change to MinCharacter does not update the message.
            MinCharacterErrorMessage = $"Please enter at least {MinCharacter} characters";
            FilteredData = DataSource ?? [];
            GetSelectedText();
            _lastSelectedValue = SelectedValue;
            _lastDataSource = DataSource;
        }

        /// <summary>
        /// Created on first render and passed to script; Dispose releases it so script can no
        /// longer call into this instance.
        /// </summary>
        private DotNetObjectReference<CYRODEXAutoComplete<TValue, TItem>> objRef;

        public void Dispose() => objRef?.Dispose();

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Call the JavaScript function
                await JsRuntime.InvokeVoidAsync("registerDropdownComponent", objRef = DotNetObjectReference.Create(this), Guid.NewGuid().ToString()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wired to the input's keyup event. Enter only acts when an item is highlighted, and
        /// OnKeyDown is forwarded only in that case; the arrow keys move the highlight within the
        /// list bounds.
        /// </summary>
        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter" && SelectedIndex >= 0)
            {
                ShowDropdown = false;
                // Looks the item up in grouped display order so the highlighted row is the one
                // committed.
                var selectedItem = GetRenderedItems().ElementAtOrDefault(SelectedIndex);
                // Cleared before any await so a re-render during the callbacks shows no highlight.
                SelectedIndex = -1;
                if (selectedItem != null)
                {
                    SelectedValue = GetItemValue(selectedItem);
                    if (SelectedValueChanged.HasDelegate)
                        await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
                }
                if (OnKeyDown.HasDelegate)
                {
                    await InvokeAsync(() => OnKeyDown.InvokeAsync(e)).ConfigureAwait(false);
                }
                if(MoveNextOnEnter)
                    await MoveToNextInputAsync().ConfigureAwait(false);
                // Recomputes the input text after the parent and focus move have run, so Value
                // shows the committed item's text.
                await InvokeAsync(GetSelectedText).ConfigureAwait(false);
            }

            if (e.Key == "ArrowDown")
            {
                // Example: with 3 items the index goes -1, 0, 1, 2 and then stays at 2; the first
                // ArrowDown from -1 highlights the first row.
                if (SelectedIndex < (FilteredData?.Count() ?? 0) - 1)
                {
                    SelectedIndex++;
                    await MoveScrollAsync().ConfigureAwait(false);
                }
            }

            if (e.Key == "ArrowUp")
            {
                // Stops at 0, so ArrowUp never returns to the no-highlight state of -1.
                if (SelectedIndex >= 1)
                {
                    SelectedIndex--;
                    await MoveScrollAsync().ConfigureAwait(false);
                }
            }
        }

        private async Task MoveScrollAsync()
        {
            await JsRuntime.InvokeVoidAsync("scrollView", SelectedIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// LINQ GroupBy orders groups by the first appearance of each key and keeps item order
        /// inside a group, as the render loop does; items A(x), B(y), C(x) render as A, C, B, so
        /// index 1 is C.
        /// </summary>
        private IEnumerable<TItem> GetRenderedItems()
        {
            if (FilteredData is null || string.IsNullOrWhiteSpace(GroupBy))
                return FilteredData ?? [];
            return FilteredData
                .GroupBy(x => x.GetType().GetProperty(GroupBy)?.GetValue(x, null))
                .SelectMany(group => group);
        }

        /// <summary>
        /// Whitespace-only or empty text restores the full list; otherwise the match is a
        /// case-insensitive substring, so "ab" matches "Cab". The Where query is deferred and runs
        /// again each time FilteredData is enumerated.
        /// </summary>
        private void FilterData(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                FilteredData = DataSource;
            }
            else
            {
                FilteredData = DataSource?.Where(item => GetItemText(item).ToLower().Contains(searchText.ToLower()));
            }
        }

        /// <summary>
        /// Called from script through the registered reference; the early return avoids a render
        /// when already closed, and InvokeAsync moves the re-render onto the renderer's context
        /// without being awaited.
        /// </summary>
        [JSInvokable]
        public void HideDropdown()
        {
            if (!ShowDropdown) return;
            ShowDropdown = false;
            SelectedIndex = -1;
            InvokeAsync(StateHasChanged);
        }

        public async Task MoveToNextInputAsync()
        {
            await JsRuntime.InvokeVoidAsync("moveFocus").ConfigureAwait(false);
        }

        /// <summary>
        /// Resets to default and notifies the parent, then GetSelectedText clears the input; for a
        /// null default, GetSelectedText also raises SelectedValueChanged with default a second
        /// time.
        /// </summary>
        private async Task ClearValueAsync()
        {
            SelectedValue = default;
            if (SelectedValueChanged.HasDelegate)
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            await InvokeAsync(GetSelectedText).ConfigureAwait(false);
        }

        private async Task HandleInputAsync(ChangeEventArgs arg)
        {
            var searchValue = arg.Value?.ToString();
            // Any typing drops the keyboard highlight, since the list it indexed is about to
            // change.
            SelectedIndex = -1;
            // A null value makes the comparison false, so it closes the dropdown like too-short
            // text.
            if (searchValue?.Length >= MinCharacter)
            {
                ShowDropdown = true;
                if (OnInput.HasDelegate)
                {
                    // While the parent works, the dropdown shows three skeleton rows instead of
                    // items.
                    ShowSpinner = true;
                    await OnInput.InvokeAsync(searchValue).ConfigureAwait(false);
                    ShowSpinner = false;
                    // Renders again so the skeleton rows are replaced by the items the parent has
                    // passed in.
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }
                else
                {
                    // No explicit render here; the event callback re-renders the component when
                    // the handler returns.
                    FilterData(searchValue);
                }
            }
            else
            {
                ShowDropdown = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Finds the item whose GetItemValue equals SelectedValue under the default equality
        /// comparer and shows its text in the input.
        /// </summary>
        private void GetSelectedText()
        {
            // A SelectedValue that is null or absent from a non-empty DataSource clears the text and reports
            // default to the parent. That callback is not awaited, and it runs even when nothing
            // is bound.
            if (SelectedValue is not null && DataSource is not null && DataSource.Any())
            {
                var item = DataSource.FirstOrDefault(item => EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue));
                if (item is not null)
                {
                    Value = GetItemText(item);
                    return;
                }
                else
                {
                    Value = string.Empty;
                    SelectedValueChanged.InvokeAsync(default);
                    return;
                }
            }
            // Reached when SelectedValue is null or DataSource is null or empty; only a null value
            // is reported back, so a non-null value with no data yet is kept.
            Value = string.Empty;
            if (SelectedValue is null)
                SelectedValueChanged.InvokeAsync(default);
        }

        /// <summary>
        /// Same commit as Enter, minus the focus move and the OnKeyDown forwarding.
        /// </summary>
        private async Task HandleItemClickAsync(TItem selectedItem)
        {
            SelectedValue = GetItemValue(selectedItem);
            if (SelectedValueChanged.HasDelegate)
                await SelectedValueChanged.InvokeAsync(SelectedValue).ConfigureAwait(false);
            GetSelectedText();
            ShowDropdown = false;
            SelectedIndex = -1;
        }

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can diff frames; the
        /// floating-label and plain branches use separate number ranges.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", $"width: {Width};position: relative");

            if (!string.IsNullOrWhiteSpace(Label) && !FloatingLabel)
            {
                builder.OpenElement(2, "label");
                builder.AddAttribute(3, "style", "font-size: 13px;font-weight: 500;color: black");
                builder.AddContent(4, Label);
                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
                builder.AddContent(7, "*");
                builder.CloseElement();
                builder.CloseElement();
            }

            // The clear icon needs Clearable and a non-default value; for a value type such as
            // int, 0 counts as default and hides it.
            var showClearIcon = !EqualityComparer<TValue>.Default.Equals(SelectedValue, default) && Clearable;

            if (FloatingLabel)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "form-floating position-relative");

                builder.OpenElement(10, "input");
                builder.AddAttribute(11, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleOnKeyDownAsync));
                builder.AddAttribute(12, "autocomplete", "new-password");
                builder.AddAttribute(13, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputAsync));
                builder.AddAttribute(14, "id", "input_focus_move");
                builder.AddAttribute(15, "disabled", ReadOnly);
                builder.AddAttribute(16, "placeholder", Placeholder);
                builder.AddAttribute(17, "class", "form-control form-control-sm");
                builder.AddAttribute(18, "style", "cursor: pointer");
                // One-way value plus an onchange binder writing back to Value;
                // SetUpdatesAttributeName tells the renderer the browser may change this attribute
                // itself.
                builder.AddAttribute(19, "value", BindConverter.FormatValue(Value));
                builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, newValue => Value = newValue, Value));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();

                // In floating-label mode the label follows the input inside the form-floating
                // wrapper, and the top-level label above is skipped.
                builder.AddMarkupContent(21, "\n            ");
                builder.OpenElement(22, "label");
                builder.AddContent(23, Label);
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
                builder.AddContent(26, "*");
                builder.CloseElement();
                builder.CloseElement();

                if (showClearIcon)
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "position-absolute clear-icon px-2");
                    builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearValueAsync));
                    builder.AddAttribute(30, "style", "z-index: 100; top: 10px; right: 2px; background-color: whitesmoke;");
                    builder.AddMarkupContent(31, "<i class=\"fa fa-multiply\"></i>");
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "position-relative");

                builder.OpenElement(34, "input");
                builder.AddAttribute(35, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleOnKeyDownAsync));
                builder.AddAttribute(36, "autocomplete", "new-password");
                builder.AddAttribute(37, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputAsync));
                builder.AddAttribute(38, "id", "input_focus_move");
                builder.AddAttribute(39, "disabled", ReadOnly);
                builder.AddAttribute(40, "placeholder", Placeholder);
                builder.AddAttribute(41, "class", "form-control form-control-sm");
                builder.AddAttribute(42, "style", "cursor: pointer");
                builder.AddAttribute(43, "value", BindConverter.FormatValue(Value));
                builder.AddAttribute(44, "onchange", EventCallback.Factory.CreateBinder(this, newValue => Value = newValue, Value));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();

                if (showClearIcon)
                {
                    builder.OpenElement(45, "div");
                    builder.AddAttribute(46, "class", "position-absolute clear-icon px-2");
                    builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearValueAsync));
                    builder.AddAttribute(48, "style", "z-index: 100; top: 6px; right: 2px; background-color: whitesmoke;");
                    builder.AddMarkupContent(49, "<i class=\"fa fa-multiply\"></i>");
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // Example with MinCharacter 3: "ab" shows the message, while "" and "   " do not.
            var showMinCharacterError = MinCharacter > 0
                && Value?.Length < MinCharacter
                && Value?.Length > 0
                && !string.IsNullOrWhiteSpace(Value);

            if (showMinCharacterError)
            {
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "text-danger");
                builder.AddAttribute(52, "style", "font-size: 13px;font-weight: 500;color: black");
                builder.AddContent(53, MinCharacterErrorMessage);
                builder.CloseElement();
            }

            // While the spinner is on, skeleton rows replace the items, so no highlight index
            // applies.
            if (ShowDropdown)
            {
                builder.OpenElement(54, "ul");
                builder.AddAttribute(55, "class", "autocomplete-dropdown dropdownContainer scroll-container");

                if (ShowSpinner)
                {
                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "class", "p-1");

                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "mb-1");
                    builder.OpenComponent<ScomsSkeleton>(60);
                    builder.AddComponentParameter(61, "Height", "40px");
                    builder.AddComponentParameter(62, "Width", "100%");
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.AddMarkupContent(63, "\n                    ");
                    builder.OpenElement(64, "div");
                    builder.AddAttribute(65, "class", "mb-1");
                    builder.OpenComponent<ScomsSkeleton>(66);
                    builder.AddComponentParameter(67, "Height", "40px");
                    builder.AddComponentParameter(68, "Width", "100%");
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.AddMarkupContent(69, "\n                    ");
                    builder.OpenElement(70, "div");
                    builder.OpenComponent<ScomsSkeleton>(71);
                    builder.AddComponentParameter(72, "Height", "40px");
                    builder.AddComponentParameter(73, "Width", "100%");
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                else
                {
                    var index = 0;
                    // A null or empty FilteredData shows a single "No record found." row.
                    if (FilteredData?.Any() == true)
                    {
                        if (!string.IsNullOrWhiteSpace(GroupBy))
                        {
                            // The index counter keeps running across groups so highlighted rows
                            // match GetRenderedItems.
                            var groups = FilteredData
                                .GroupBy(x => x.GetType().GetProperty(GroupBy)?.GetValue(x, null))
                                .ToList();
                            foreach (var group in groups)
                            {
                                builder.OpenElement(74, "li");
                                builder.AddAttribute(75, "class", "dropdown-header");
                                builder.AddContent(76, group.Key);
                                builder.CloseElement();

                                foreach (var item in group)
                                {
                                    builder.OpenElement(77, "li");
                                    builder.AddAttribute(78, "style", "cursor: pointer!important;");
                                    // selection_change follows the keyboard index and selected
                                    // follows the bound value, so one row can carry both classes.
                                    builder.AddAttribute(79, "class", $"dropdown-li p-1 {(index == SelectedIndex ? "selection_change" : "")} {(EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue) ? "selected" : "")}");
                                    // Each lambda captures its own loop item, so a click commits
                                    // the row that was clicked.
                                    builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemClickAsync(item)));
                                    builder.AddContent(81, GetItemText(item));
                                    builder.CloseElement();
                                    index++;
                                }
                            }
                        }

                        if (string.IsNullOrWhiteSpace(GroupBy))
                        {
                            foreach (var item in FilteredData)
                            {
                                builder.OpenElement(82, "li");
                                builder.AddAttribute(83, "style", "cursor: pointer!important;");
                                builder.AddAttribute(84, "class", $"dropdown-li p-1 {(index == SelectedIndex ? "selection_change" : "")} {(EqualityComparer<TValue>.Default.Equals(GetItemValue(item), SelectedValue) ? "selected" : "")}");
                                builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemClickAsync(item)));
                                builder.AddContent(86, GetItemText(item));
                                builder.CloseElement();
                                index++;
                            }
                        }
                    }
                    else
                    {
                        builder.AddMarkupContent(87, "<li class=\"dropdown-li p-1\">No record found.</li>");
                    }
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(88, "\n\n");
            // The style block is written after the wrapper on every render, so each instance
            // carries its own copy.
            builder.AddMarkupContent(89, DropdownStyles);
        }

    }
}
