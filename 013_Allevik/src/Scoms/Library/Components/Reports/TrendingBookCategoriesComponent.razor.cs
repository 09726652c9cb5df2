/*
 * Shows the most-issued book categories for a date range as a paged grid or a chart, with search,
 * PDF and Excel export, and action buttons built from the menu. Initialization, a new date range,
 * a preset top count or a typed custom count each lead into one fetch that stores the rows in
 * TrendingCategories. The view-type and chart-type selectors only change what the next render
 * draws. ShowSpinner is shared by every fetch and, while set, takes the place of the grid or
 * chart. The grid instance captured during rendering is what search, export and the export-button
 * check read, so those depend on the grid branch having rendered at least once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Chart;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Library.Components.Reports;

public class TrendingBookCategoriesComponent : DynamicMenuComponent
{
    [Inject] public ILibraryOverviewClient LibraryOverviewClient { get; set; } = null!;

    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;

    /// <summary>
    /// Null until the first fetch succeeds. A failed fetch leaves the previous value in place, so
    /// it stays null if the first one fails. Both the grid and the chart take it as their
    /// DataSource.
    /// </summary>
    private IEnumerable<DtoForTrendingBookCategories>? TrendingCategories { get; set; }
    private ScomsGridView<DtoForTrendingBookCategories>? TrendingCategoriesGridView { get; set; }
    private bool ShowSpinner { get; set; }
    /// <summary>
    /// Dates are kept as strings and passed unchanged to the client, the picker, the export note
    /// and the file name. OnDateRangeChangedAsync replaces both.
    /// </summary>
    private string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    private string ToDate { get; set; } = NepDate.NepaliDate.Now.ToString();
    /// <summary>
    /// Starting in Grid view means the grid renders once loading ends, and its reference is
    /// captured on that render.
    /// </summary>
    public ViewType ViewType { get; set; } = ViewType.Grid;
    public string ChartTypeName { get; set; } = "bar";
    /// <summary>
    /// Top and TopType start out in agreement. TopTypeChangedAsync sets Top to the selected
    /// member's number, and the custom box can then set Top to any value.
    /// </summary>
    public int Top { get; set; } = 10;
    public TopType TopType { get; set; } = TopType.Top10;


    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Set before the first await, so any render that happens while initialization is still
            // pending shows the spinner.
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            // The refresh catches its own exceptions, so the catches below mostly see failures
            // from the base initialization.
            await RefreshTrendingCategoriesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task RefreshTrendingCategoriesAsync()
    {
        try
        {
            ShowSpinner = true;

            // Sends Top and both date strings as they stand. On any exception the old
            // TrendingCategories is kept, and a toast reports the error.
            TrendingCategories =
                await LibraryOverviewClient.GetTopTrendingBookCategoriesAsync(Top, FromDate, ToDate).ConfigureAwait(false);

        }
        catch (HttpRequestException httpEx)
        {
            // HTTP failures go to the shared handler together with the toast service. Any other
            // exception shows only its message.
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Requests a re-render through the component's dispatcher, because the awaits above
            // use ConfigureAwait(false) and may continue off it.
            InvokeAsync(StateHasChanged);
        }
    }


    /// <summary>
    /// This reads the captured grid reference, which only exists after the grid has rendered in
    /// Grid view. The export buttons are gated by DisableExportBtn, which reports true while the
    /// reference is null or the grid has no rows. In Chart view the rows come from
    /// TrendingCategories, since the grid there is no longer rendered.
    /// </summary>
    private ExportDto<DtoForTrendingBookCategories> PrepareExportGridData()
    {
        // Grid view exports the grid's SortedDataSource, so the file follows the grid's current
        // sort. Both views take their columns from the grid reference. With Top 10, the note
        // starts "Top 10 Trending Categories (" followed by the two raw date strings.
        return new ExportDto<DtoForTrendingBookCategories>
        {
            Data = ViewType == ViewType.Graph
                ? (TrendingCategories ?? Enumerable.Empty<DtoForTrendingBookCategories>()).ToList()
                : TrendingCategoriesGridView!.SortedDataSource.ToList(),
            Columns = TrendingCategoriesGridView.GetExportColumns(),
            Note = $"Top {Top} Trending Categories ({FromDate} to {ToDate})",
            FileName = $"Trending_Categories_{FromDate}_{ToDate}"
        };
    }

    /// <summary>
    /// Builds the same DTO as ExportToExcelAsync; the two methods differ only in which export
    /// service method receives it.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    private bool DisableExportBtn()
    {
        // Comparing with "!= true" treats a null grid, a null SortedDataSource and an empty
        // sequence all as disabled. Only a captured grid with at least one row enables export.
        return TrendingCategoriesGridView?.SortedDataSource?.Any() != true;
    }

    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        // Both dates are replaced before the fetch, so the request and any later export name use
        // the new range.
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshTrendingCategoriesAsync().ConfigureAwait(false);
    }

    private async Task TopTypeChangedAsync(TopType topType)
    {
        TopType = topType;
        // Top takes the enum member's underlying number. For example, a member numbered 20 would
        // make the fetch ask for 20 categories.
        Top = (int)topType;
        // Choosing Custom skips the fetch. Top now holds Custom's own number, which seeds the
        // numeric box shown on the next render. The fetch waits for TopValueChangedAsync.
        if (topType == TopType.Custom) return;
        await RefreshTrendingCategoriesAsync().ConfigureAwait(false);
    }

    private async Task TopValueChangedAsync(int top)
    {
        // Whatever integer the box reports goes straight to the fetch as the new count.
        Top = top;
        await RefreshTrendingCategoriesAsync().ConfigureAwait(false);
    }

    private static string GetItemText(string item)
    {
        // Items come from Enum.GetNames, so each one parses back to a member.
        var val = (TopType)Enum.Parse(typeof(TopType), item);
        if (val == TopType.Custom) return "Custom";
        // Non-custom items show the member's description with " Categories" appended. A
        // description of "Top 10" would display as "Top 10 Categories".
        return $"{EnumHelper.GetDescription((TopType)Enum.Parse(typeof(TopType), item))} Categories";
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so the renderer can diff frames. The
        // action loop reuses 9 to 17 for every button it emits.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 flex-wrap align-items-md-end");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mt-auto");
        // A null SubMenu falls back to an empty list, so no action buttons render.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(9);
            builder.AddComponentParameter(10, "Title", ((DtoForMenuDetails)action).Title);
            builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            // foreach gives each iteration its own action variable, so each button's handler
            // passes its own action's Function.
            builder.AddComponentParameter(13, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            // Evaluated on every render, so a button's disabled state follows the component's
            // current state.
            builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(16, "i");
                content.AddAttribute(17, "class", ((DtoForMenuDetails)action)?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<CYRODEXDateRangePicker>(21);
        builder.AddComponentParameter(22, "OnDateRangeChanged",
            EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
        builder.AddComponentParameter(23, "Width", "300px");
        builder.AddComponentParameter(24, "MobileWidth", "100%");
        // The picker receives the current strings, so it shows the range that was last fetched.
        builder.AddComponentParameter(25, "FromDate", FromDate);
        builder.AddComponentParameter(26, "ToDate", ToDate);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.OpenComponent<ScomsDropdownList<TopType, string>>(29);
        builder.AddComponentParameter(30, "EnableFilter", true);
        builder.AddComponentParameter(31, "Label", "Top Type");
        builder.AddComponentParameter(32, "SelectedValue", TopType);
        builder.AddComponentParameter(33, "SelectedValueChanged",
            EventCallback.Factory.Create<TopType>(this, TopTypeChangedAsync));
        // The list items are the enum member names; GetItemValue parses the chosen name back into
        // a TopType.
        builder.AddComponentParameter(34, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TopType)));
        builder.AddComponentParameter(35, "GetItemValue",
            new Func<string, TopType>(item => (TopType)Enum.Parse(typeof(TopType), item)));
        builder.AddComponentParameter(36, "GetItemText", new Func<string, string>(GetItemText));
        builder.AddComponentParameter(37, "Placeholder", "Top");
        builder.CloseComponent();
        builder.CloseElement();

        // The numeric box exists only while Custom is selected. Switching back to a preset removes
        // it and refetches with the preset's number.
        if (TopType == TopType.Custom)
        {
            builder.OpenComponent<ScomsNumericTextBox<int>>(38);
            builder.AddComponentParameter(39, "Label", "Top");
            builder.AddComponentParameter(40, "Placeholder", "Top");
            builder.AddComponentParameter(41, "Value", Top);
            builder.AddComponentParameter(42, "OnChanged",
                EventCallback.Factory.Create<int>(this, TopValueChangedAsync));
            builder.CloseComponent();
        }

        builder.OpenElement(43, "div");
        builder.OpenComponent<ScomsDropdownList<ViewType, string>>(44);
        builder.AddComponentParameter(45, "Label", "View Type");
        builder.AddComponentParameter(46, "EnableFilter", true);
        builder.AddComponentParameter(47, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(ViewType)));
        builder.AddComponentParameter(48, "GetItemValue",
            new Func<string, ViewType>(item => (ViewType)Enum.Parse(typeof(ViewType), item)));
        builder.AddComponentParameter(49, "GetItemText",
            new Func<string, string>(item => EnumHelper.GetDescription((ViewType)Enum.Parse(typeof(ViewType), item))));
        builder.AddComponentParameter(50, "Placeholder", "View Type");
        builder.AddComponentParameter(51, "SelectedValue", ViewType);
        builder.AddComponentParameter(52, "SelectedValueChanged",
            EventCallback.Factory.Create<ViewType>(this, value => ViewType = value));
        builder.CloseComponent();
        builder.CloseElement();

        // The chart-type selector appears only in Graph view. Each ChartTypes pair shows its Value
        // and stores its Key in ChartTypeName, which starts as "bar".
        if (ViewType == ViewType.Graph)
        {
            builder.OpenElement(53, "div");
            builder.OpenComponent<ScomsDropdownList<string, KeyValuePair<string, string>>>(54);
            builder.AddComponentParameter(55, "Placeholder", "Select Chart");
            builder.AddComponentParameter(56, "Label", "Chart Type");
            builder.AddComponentParameter(57, "GetItemText",
                new Func<KeyValuePair<string, string>, string>(item => item.Value));
            builder.AddComponentParameter(58, "GetItemValue",
                new Func<KeyValuePair<string, string>, string>(item => item.Key));
            builder.AddComponentParameter(59, "EnableFilter", true);
            builder.AddComponentParameter(60, "DataSource", (IEnumerable<KeyValuePair<string, string>>)ScomsConfig.ChartTypes);
            builder.AddComponentParameter(61, "SelectedValue", ChartTypeName);
            builder.AddComponentParameter(62, "SelectedValueChanged",
                EventCallback.Factory.Create<string>(this, value => ChartTypeName = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // An empty div with mx-auto takes up the free space in the flex row, pushing the search
        // box to the far end.
        builder.AddMarkupContent(63, "<div class=\"mx-auto\"></div>");
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "mt-auto");
        builder.OpenElement(66, "div");
        builder.OpenComponent<ScomsTextBox>(67);
        builder.AddComponentParameter(68, "Placeholder", "Search");
        // Search runs on the captured grid and does nothing while no grid has been captured.
        builder.AddComponentParameter(69, "OnInput",
            EventCallback.Factory.Create<string>(this, new Action<string>(e => TrendingCategoriesGridView?.Search(e))));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The spinner is checked first, so during any fetch neither the chart nor the grid is in
        // the tree. A new grid instance is created and captured once loading ends in Grid view.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(70);
            builder.CloseComponent();
        }
        else if (ViewType == ViewType.Graph)
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "card");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "card-body w-100");
            builder.AddAttribute(75, "style", "position: relative; height: 50vh;");
            builder.OpenComponent<ScomsChart<DtoForTrendingBookCategories>>(76);
            builder.AddComponentParameter(77, "Title", "Trending Categories");
            builder.AddComponentParameter(78, "XAxisTitle", "Categories");
            builder.AddComponentParameter(79, "YAxisTitle", "No. of Issues");
            // The chart binds to the same rows as the grid. Its XName and YName use the same
            // property names as the grid's Field values.
            builder.AddComponentParameter(80, "DataSource", TrendingCategories);
            builder.AddComponentParameter(81, "XName", "CategoryName");
            builder.AddComponentParameter(82, "YName", "IssueCount");
            builder.AddComponentParameter(83, "ChartType", ChartTypeName);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForTrendingBookCategories>>(84);
            builder.AddComponentParameter(85, "DataSource", TrendingCategories);
            // PageSize is not set in this class and is passed through to the grid unchanged.
            builder.AddComponentParameter(86, "PageSize", PageSize);
            builder.AddComponentParameter(87, "EnablePagination", true);
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<GridColumns>(89);
                gridContent.AddAttribute(90, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(91);
                    columns.AddComponentParameter(92, "Heading", "Category");
                    // Field strings name the row type's properties that supply each column; the
                    // export columns are also read from this grid.
                    columns.AddComponentParameter(93, "Field", "CategoryName");
                    columns.CloseComponent();
                    columns.OpenComponent<GridColumn>(95);
                    columns.AddComponentParameter(96, "Heading", "Issue Count");
                    columns.AddComponentParameter(97, "Field", "IssueCount");
                    columns.CloseComponent();
                }));
                gridContent.CloseComponent();
            }));
            // This capture runs only when the grid branch renders. After switching to Chart view,
            // the field still holds the last grid instance, so search acts on that stale grid;
            // export takes its rows from TrendingCategories instead.
            builder.AddComponentReferenceCapture(98,
                value => TrendingCategoriesGridView = (ScomsGridView<DtoForTrendingBookCategories>)value);
            builder.CloseComponent();
        }
    }
}
