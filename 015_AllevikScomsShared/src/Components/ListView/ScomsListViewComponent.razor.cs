/*
 * Renders a generic Blazor list as a `ul`, with an optional search box, optional grouping, per-row
 * colours, dividers and a "see more" button, plus CSS scoped to this instance. OnParametersSet
 * turns DataSource into FilteredData, taking only the first Skip items when pagination is on, and
 * then applies any stored search term again. BuildRenderTree draws only FilteredData. LoadMore
 * either widens the local slice or, when TotalCount is set, reports a larger requested count to
 * the parent through OnLoadMore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Shared.Components.ListView;

public class ScomsListViewComponent<TItem>: ComponentBase
{
    [Parameter]
    public IEnumerable<TItem> DataSource { get; set; }
    
    [Parameter]
    public RenderFragment<TItem> Template { get; set; }
    
    [Parameter]
    public string CssClass { get; set; }
    
    [Parameter]
    public string Style { get; set; }
    
    /// <summary>
    /// Name of a public property, read by reflection on each item; items lacking it or holding null
    /// share a group whose key is null.
    /// </summary>
    [Parameter] 
    public string GroupBy { get; set; }

    [Parameter] public EventCallback<TItem> OnListItemClick { get; set; }
    
    [Parameter]
    public bool EnableSearch { get; set; } = false;

    [Parameter] public bool EnablePagination { get; set; } = false;

    [Parameter]
    public string EmptyMessage { get; set; } = "No records available";
    
    [Parameter] 
    public int PageSize { get; set; } = 5;

    [Parameter]
    public string Width { get; set; }

    [Parameter]
    public string Height { get; set; }

    /// <summary>
    /// The returned string is placed directly into the row's `background-color` style.
    /// </summary>
    [Parameter]
    public Func<TItem, string> SetRowColor { get; set; }
    
    
    [Parameter]
    public string DividerWidth { get; set; } = "100%";
    
    [Parameter]
    public string PaginationText { get; set; } = "See More";

    [Parameter]
    public bool ShowBorder { get; set; } = true;
    
    [Parameter]
    public bool EnableHover { get; set; } = true;
    
    /// <summary>
    /// When set, LoadMore asks the parent for more rows instead of slicing DataSource, and the
    /// button stays while this exceeds the loaded count.
    /// </summary>
    [Parameter] public int? TotalCount { get; set; } = null;

    [Parameter] public EventCallback<int> OnLoadMore { get; set; }

    private IEnumerable<TItem> FilteredData { get; set; }
    /// <summary>
    /// How many items the paginated view shows; with PageSize 5 it goes 5, 10, 15 as LoadMore runs.
    /// </summary>
    private int Skip { get; set; }
    /// <summary>
    /// Kept so an active search is applied again after the parent passes new parameters.
    /// </summary>
    private string SearchTerm { get; set; }
    /// <summary>
    /// A new GUID per instance, so the generated class names and style rules of two lists on one
    /// page don't collide.
    /// </summary>
    private string Id { get; set; } = Guid.NewGuid().ToString();

    protected override void OnInitialized()
    {
        // Set only once, so a later change to PageSize does not reset the slice size.
        Skip = PageSize;
        
    }

    protected override void OnParametersSet()
    {
        if (DataSource is null)
        {
            // Assigns the parameter property itself, so the LINQ calls below and in rendering
            // never run on null.
            var _ = DataSource = new List<TItem>();
        }
        
        if (EnablePagination)
        {
            // This runs on every parameter update and rebuilds FilteredData from DataSource; an
            // active search is applied again below.
            FilteredData = DataSource.Take(Skip);
        }
        else
        {
            FilteredData = DataSource;
        }

        // Searching filters the whole DataSource, so while a term is active the result is not
        // limited to Skip items.
        if (!string.IsNullOrWhiteSpace(SearchTerm))
            OnSearchInput(new ChangeEventArgs { Value = SearchTerm });
    }

    private async Task HandleOnClickAsync(TItem item)
    {
        // Invoke only when the parent bound a handler.
        if (OnListItemClick.HasDelegate)
            await OnListItemClick.InvokeAsync(item).ConfigureAwait(false);
    }

    
    private void OnSearchInput(ChangeEventArgs args)
    {
        SearchTerm = args?.Value?.ToString();
        // An empty or whitespace term restores all of DataSource, not the paginated slice.
        if (string.IsNullOrWhiteSpace(args?.Value?.ToString()))
        {
            FilteredData = DataSource;
            return;
        }

        // Case-insensitive substring match against the ToString of every public property; e.g.
        // term "ab" matches an item whose Name is "Cabin". ToList fixes the result so reflection
        // doesn't rerun on each enumeration.
        var lowerSearchTerm = args?.Value?.ToString()?.ToLower();
        FilteredData = DataSource
            .Where(item => item.GetType().GetProperties()
                .Any(prop =>
                {
                    var value = prop.GetValue(item);
                    return value is not null && value.ToString().ToLower().Contains(lowerSearchTerm);
                })).ToList();
    }
    
    private void LoadMore()
    {
        if (TotalCount != null)
        {
            // E.g. 10 rows loaded and PageSize 5 gives 15; new rows appear only once the parent
            // passes a larger DataSource, which OnParametersSet then slices by this Skip.
            var skipValue = DataSource.Count() + PageSize;
            Skip = skipValue;
            OnLoadMore.InvokeAsync(skipValue).ConfigureAwait(false);
        }
        else
        {
            // Local paging: grow the slice by PageSize until every item is shown.
            if (FilteredData.Count() < DataSource.Count())
            {
                Skip += PageSize;
                FilteredData = DataSource.Take(Skip);
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var border = ShowBorder ? "1px solid #e0e0e0" : "none";

        if (EnableSearch)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "search");
            builder.AddAttribute(2, "class", $"form-control form-control-sm search_input_{Id}");
            builder.AddAttribute(3, "placeholder", "Search...");
            builder.AddAttribute(4, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchInput));
            builder.CloseElement();
        }

        builder.OpenElement(5, "ul");
        builder.AddAttribute(6, "class", $"list_view_ul_{Id} {CssClass}");
        // A set Height gives a fixed-height box that scrolls vertically; Style is appended after
        // so it can override.
        builder.AddAttribute(7, "style", Height is null ? Style : $"height: {Height}; overflow-y: auto; {Style}");

        if (FilteredData?.Any() == true)
        {
            var groupedData = GroupBy != null
                ? FilteredData.GroupBy(item => item.GetType().GetProperty(GroupBy)?.GetValue(item)?.ToString())
                : null;

            // Without grouping, a single null entry makes the loop below run once, with no header
            // and with FilteredData as the items.
            var groups = groupedData ?? new List<IGrouping<string, TItem>> { null };

            foreach (var group in groups)
            {
                if (group is not null)
                {
                    builder.OpenElement(8, "li");
                    builder.AddAttribute(9, "class", $"group-header_{Id}");
                    builder.AddContent(10, group.Key);
                    builder.CloseElement();
                }

                var items = (IEnumerable<TItem>)group ?? FilteredData;
                var total = items.Count();
                var index = 0;

                foreach (var item in items)
                {
                    builder.OpenElement(11, "li");
                    // Each lambda captures its own item, so a click reports the row that was
                    // clicked.
                    builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleOnClickAsync(item)));
                    builder.AddAttribute(13, "style", (SetRowColor != null) ? $"background-color:{SetRowColor(item)}" : "");
                    builder.AddContent(14, Template(item));
                    builder.CloseElement();

                    // Dividers go between rows only, so none follows the last row of each group.
                    if (ShowBorder && index < total - 1)
                    {
                        builder.OpenElement(15, "div");
                        builder.AddAttribute(16, "class", "mx-auto p-0 m-0");
                        builder.AddAttribute(17, "style", $"width: {DividerWidth}!important; background-color: #e0e0e0!important; height: 1px;");
                        builder.CloseElement();
                    }

                    index++;
                }
            }
        }
        else
        {
            builder.OpenElement(18, "li");
            builder.AddAttribute(19, "class", "p-2");
            builder.AddContent(20, EmptyMessage);
            builder.CloseElement();
        }

        var shownCount = FilteredData?.Count();
        var sourceCount = DataSource?.Count();
        // Lifted comparisons with a null count or null TotalCount are false, so the button appears
        // only when the slice is shorter than DataSource or TotalCount exceeds it.
        if (EnablePagination && (shownCount < sourceCount || TotalCount > sourceCount))
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "see_more");
            builder.AddAttribute(23, "style", "position: absolute; bottom: -10px; left: 50%; transform: translateX(-50%);");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadMore));
            builder.AddAttribute(26, "class", "btn btn-sm btn-primary rounded-2 p-0 px-1");
            builder.AddMarkupContent(27, "<i class=\"fa fa-angle-down\"></i> ");
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "ms-1");
            builder.AddContent(30, PaginationText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // The see-more div sits inside the `ul`, which the CSS below gives `position: relative` so
        // the button anchors to the list's bottom edge.
        builder.CloseElement();

        // Every selector carries Id, and `border` follows ShowBorder, so these rules affect only
        // this instance.
        builder.OpenElement(31, "style");
        builder.AddMarkupContent(32, $@"
    .list_view_ul_{Id}{{
        list-style: none;   
        padding: 0;
        margin: 0;
        color: black;
        position: relative;
        border: {border} ;
    }}
    
    .list_view_ul_{Id} li{{
        padding: 4px 6px;
    }}

    .search_input_{Id}:focus{{
        outline: none;
        box-shadow: none;
        border: {border};
    }}
    
    .search_input_{Id}{{
        border-radius: 5px !important;
        padding: 0 10px;
        border: {border};
    }}
    
    .group-header_{Id}{{
        font-weight: bold;
        padding: 4px 6px;
        border: {border};
        background-color: #eee;
        cursor: move;
    }}
    
");
        builder.CloseElement();

        // The hover rules sit in a separate style element so they can be left out entirely.
        if (EnableHover)
        {
            builder.OpenElement(33, "style");
            builder.AddMarkupContent(34, $@"
        .list_view_ul_{Id} li:hover{{
            background-color: #eee;
            cursor: pointer;
        }}
        
        .group-header_{Id}:hover{{
            background-color: #eee;
        }}
    ");
            builder.CloseElement();
        }
    }
}
