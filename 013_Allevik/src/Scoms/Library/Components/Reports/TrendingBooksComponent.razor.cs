/*
 * Shows the books returned by LibraryOverviewClient.GetTopTrendingBooksAsync for a date range and
 * a row count, each with its issue count, as a paged grid or as a chart. A date range change, a
 * fixed top option or a custom count each call RefreshTrendingBooksAsync, which reloads
 * TrendingBooks and triggers a re-render. When the grid renders, its instance is captured, and
 * search, export and the export button's disabled state all work through that captured grid. While
 * a fetch runs, ShowSpinner swaps the grid or chart for a spinner.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Interface;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Chart;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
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

namespace Allevik.Scoms.Library.Components.Reports;

/// <summary>
/// The markup is built by hand in BuildRenderTree. SubMenu, ActionService and PageSize are used
/// here without being declared in this class, so they come from DynamicMenuComponent.
/// </summary>
public class TrendingBooksComponent : DynamicMenuComponent
{
    /// <summary>
    /// The default! initialisers only satisfy nullability; dependency injection sets these
    /// properties before OnInitializedAsync runs.
    /// </summary>
    [Inject] public ILibraryOverviewClient LibraryOverviewClient { get; set; } = default!;
    [Inject] public IExportService ExportService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;

    /// <summary>
    /// Null until the first fetch succeeds. If a fetch throws, the assignment is skipped, so the
    /// previous rows stay on screen.
    /// </summary>
    private IEnumerable<DtoForTrendingBooks>? TrendingBooks { get; set; }
    /// <summary>
    /// Both dates are plain strings that go unchanged to the client, the export note and the export
    /// file name. The defaults come from the helpers named here.
    /// </summary>
    private string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    private string ToDate { get; set; } = NepDate.NepaliDate.Now.ToString();
    public TopType TopType { get; set; } = TopType.Top10;
    public ViewType ViewType { get; set; } = ViewType.Grid;
    public string ChartTypeName { get; set; } = "bar";
    /// <summary>
    /// The row count sent to the server. It starts at 10 to agree with the default TopType.Top10.
    /// </summary>
    public int Top { get; set; } = 10;
    /// <summary>
    /// Set only by the reference capture in BuildRenderTree. It is null until the grid has rendered
    /// once.
    /// </summary>
    private ScomsGridView<DtoForTrendingBooks>? TrendingBooksGridView { get; set; }
    private bool ShowSpinner { get; set; } = false;

    /// <summary>
    /// Refresh catches its own errors, so these catch blocks mainly cover failures from
    /// base.OnInitializedAsync. The outer finally clears ShowSpinner again in case the base call
    /// threw before any fetch started.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The base initialisation runs before the first fetch starts.
            await base.OnInitializedAsync().ConfigureAwait(false);
            await RefreshTrendingBooksAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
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

    private async Task RefreshTrendingBooksAsync()
    {
        try
        {
            ShowSpinner = true;
            // With the defaults, this asks for 10 rows between FromDate and ToDate. An HTTP
            // failure is passed to HandleException with the toast service; any other exception
            // shows its message as an error toast.
            TrendingBooks = await LibraryOverviewClient.GetTopTrendingBooksAsync(Top, FromDate, ToDate).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // ConfigureAwait(false) means this finally may run off the renderer's synchronization
            // context. InvokeAsync sends the re-render back to the renderer so that the spinner
            // clears and the new rows appear.
            InvokeAsync(StateHasChanged);
        }
    }

    private ExportDto<DtoForTrendingBooks> PrepareExportGridData()
    {
        // The export reads the grid's SortedDataSource, so the file follows the grid's current
        // sort and search rather than the raw TrendingBooks. This needs the grid to have rendered
        // and been captured, which only happens in grid view. In Graph view the rows are the
        // current TrendingBooks, since the grid is no longer rendered.
        return new ExportDto<DtoForTrendingBooks>
        {
            Data = ViewType == ViewType.Graph
                ? (TrendingBooks ?? Enumerable.Empty<DtoForTrendingBooks>()).ToList()
                : TrendingBooksGridView!.SortedDataSource!.ToList(),
            Columns = TrendingBooksGridView!.GetExportColumns(),
            Note = $"Top {Top} Trending Books ({FromDate} to {ToDate})",
            FileName = $"Trending_Books_{FromDate}_{ToDate}"
        };
    }

    /// <summary>
    /// Builds the same ExportDto as the Excel export. Any exception from the export service is not
    /// caught here, so it surfaces from the button's event callback.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var exportData = PrepareExportGridData();

        // With FromDate F, ToDate T and Top 10, the note reads "Top 10 Trending Books (F to T)"
        // and the file name is "Trending_Books_F_T".
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var exportData = PrepareExportGridData();

        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// The button is disabled when the grid has not been captured, when its SortedDataSource is
    /// null, or when that source is empty. Comparing with true treats the null result of the ?.
    /// chain as "disable".
    /// </summary>
    private bool DisableExportBtn()
    {
        return TrendingBooksGridView?.SortedDataSource?.Any() != true;
    }

    /// <summary>
    /// Both dates are stored before the refresh starts, so the fetch always sees the new pair
    /// together.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;

        await RefreshTrendingBooksAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// For example, choosing Top10 sets Top to 10 and fetches straight away, while choosing Custom
    /// only re-renders.
    /// </summary>
    private async Task TopTypeChangedAsync(TopType topType)
    {
        TopType = topType;
        // The enum's numeric value is the row count sent to the server. Each fixed option's value
        // must therefore equal its count: the defaults pair Top10 with 10.
        Top = (int)topType;

        // Custom only reveals the custom count box. Fetching waits until the user enters a number,
        // which TopValueChangedAsync then handles. Until then, Top holds Custom's own numeric value.
        if (TopType == TopType.Custom) return;

        await RefreshTrendingBooksAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The number comes from the custom count box. It is not checked here, so zero or a negative
    /// value reaches the client unchanged.
    /// </summary>
    private async Task TopValueChangedAsync(int top)
    {
        Top = top;

        await RefreshTrendingBooksAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Custom is shown as "Custom". Every other option shows its enum description followed by "
    /// Books".
    /// </summary>
    static string GetItemText(string item)
    {
        // The items come from Enum.GetNames(typeof(TopType)), so each name parses back to a
        // defined member.
        var topType = (TopType)Enum.Parse(typeof(TopType), item);

        if (topType is TopType.Custom) return "Custom";

        return $"{EnumHelper.GetDescription((TopType)Enum.Parse(typeof(TopType), item))} Books";
    }

    /// <summary>
    /// Each sequence number is a fixed literal so that Blazor's diff can match frames between
    /// renders by their source position. Inside the loop, the same numbers repeat for every button,
    /// as Blazor expects for loops. Renumbering a frame to a computed value would break that
    /// matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Header
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 flex-wrap align-items-md-end");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mt-auto");
        // When SubMenu or its Actions is null, an empty list is used and no action buttons render.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(9);
            builder.AddComponentParameter(10, "Title", action.Title);
            builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(13, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            // The button's only content is an icon element whose class is the action's Icon.
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(16, "i");
                content.AddAttribute(17, "class", action?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<CYRODEXDateRangePicker>(20);
        builder.AddComponentParameter(21, "OnDateRangeChanged",
            EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
        builder.AddComponentParameter(22, "Width", "300px");
        builder.AddComponentParameter(23, "MobileWidth", "100%");
        // The picker receives the current dates as parameters, so it shows the range that was last
        // fetched or the defaults.
        builder.AddComponentParameter(24, "FromDate", FromDate);
        builder.AddComponentParameter(25, "ToDate", ToDate);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.OpenComponent<ScomsDropdownList<TopType, string>>(27);
        builder.AddComponentParameter(28, "Label", "Top Type");
        builder.AddComponentParameter(29, "EnableFilter", true);
        builder.AddComponentParameter(30, "SelectedValue", TopType);
        builder.AddComponentParameter(31, "SelectedValueChanged",
            EventCallback.Factory.Create<TopType>(this, TopTypeChangedAsync));
        // The list shows enum names. GetItemValue parses the chosen name back into TopType, and
        // GetItemText turns it into its label.
        builder.AddComponentParameter(32, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TopType)));
        builder.AddComponentParameter(33, "GetItemValue",
            new Func<string, TopType>(item => (TopType)Enum.Parse(typeof(TopType), item)));
        builder.AddComponentParameter(34, "GetItemText", new Func<string, string>(GetItemText));
        builder.AddComponentParameter(35, "Placeholder", "Top");
        builder.CloseComponent();
        builder.CloseElement();

        // The custom count box exists only in Custom mode. Its OnChanged triggers a fetch with the
        // entered number.
        if (TopType == TopType.Custom)
        {
            builder.OpenComponent<ScomsNumericTextBox<int>>(36);
            builder.AddComponentParameter(37, "Label", "Top");
            builder.AddComponentParameter(38, "Placeholder", "Top");
            builder.AddComponentParameter(39, "Value", Top);
            builder.AddComponentParameter(40, "OnChanged",
                EventCallback.Factory.Create<int>(this, TopValueChangedAsync));
            builder.CloseComponent();
        }

        builder.OpenElement(41, "div");
        builder.OpenComponent<ScomsDropdownList<ViewType, string>>(42);
        builder.AddComponentParameter(43, "Label", "View Type");
        builder.AddComponentParameter(44, "EnableFilter", true);
        builder.AddComponentParameter(45, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(ViewType)));
        builder.AddComponentParameter(46, "GetItemValue",
            new Func<string, ViewType>(item => (ViewType)Enum.Parse(typeof(ViewType), item)));
        builder.AddComponentParameter(47, "GetItemText",
            new Func<string, string>(item => EnumHelper.GetDescription((ViewType)Enum.Parse(typeof(ViewType), item))));
        builder.AddComponentParameter(48, "Placeholder", "View Type");
        builder.AddComponentParameter(49, "SelectedValue", ViewType);
        builder.AddComponentParameter(50, "SelectedValueChanged",
            EventCallback.Factory.Create<ViewType>(this, value => ViewType = value));
        builder.CloseComponent();
        builder.CloseElement();

        // The chart type selector appears only in Graph view.
        if (ViewType == ViewType.Graph)
        {
            builder.OpenElement(51, "div");
            builder.OpenComponent<ScomsDropdownList<string, KeyValuePair<string, string>>>(52);
            builder.AddComponentParameter(53, "Placeholder", "Select Chart");
            builder.AddComponentParameter(54, "Label", "Chart Type");
            builder.AddComponentParameter(55, "GetItemText",
                new Func<KeyValuePair<string, string>, string>(item => item.Value));
            builder.AddComponentParameter(56, "GetItemValue",
                new Func<KeyValuePair<string, string>, string>(item => item.Key));
            builder.AddComponentParameter(57, "EnableFilter", true);
            // Each chart type is a key/value pair. The key is stored in ChartTypeName and passed
            // to the chart, and the value is the label shown.
            builder.AddComponentParameter(58, "DataSource", ScomsConfig.ChartTypes);
            builder.AddComponentParameter(59, "SelectedValue", ChartTypeName);
            builder.AddComponentParameter(60, "SelectedValueChanged",
                EventCallback.Factory.Create<string>(this, value => ChartTypeName = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "mx-auto");
        builder.CloseElement();

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "mt-auto");
        builder.OpenElement(65, "div");
        builder.OpenComponent<ScomsTextBox>(66);
        builder.AddComponentParameter(67, "Placeholder", "Search");
        builder.AddComponentParameter(68, "OnInput",
            EventCallback.Factory.Create<string>(this, e => TrendingBooksGridView!.Search(e)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The spinner takes precedence over both views, so the grid is not in the tree while a
        // fetch runs.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(69);
            builder.CloseComponent();
        }
        else if (ViewType == ViewType.Graph)
        {
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "card");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "card-body w-100");
            builder.AddAttribute(74, "style", "position: relative; height: 50vh;");
            builder.OpenComponent<ScomsChart<DtoForTrendingBooks>>(75);
            builder.AddComponentParameter(76, "Title", "Trending Books");
            builder.AddComponentParameter(77, "XAxisTitle", "Books");
            builder.AddComponentParameter(78, "YAxisTitle", "No. of Issues");
            // Binding the axes with nameof keeps them in step if the DTO properties are renamed.
            builder.AddComponentParameter(79, "DataSource", TrendingBooks);
            builder.AddComponentParameter(80, "XName", nameof(DtoForTrendingBooks.BookTitle));
            builder.AddComponentParameter(81, "YName", nameof(DtoForTrendingBooks.IssueCount));
            builder.AddComponentParameter(82, "ChartType", ChartTypeName);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // The grid pages TrendingBooks using the inherited PageSize, and its columns are
            // declared through nested GridColumns content.
            builder.OpenComponent<ScomsGridView<DtoForTrendingBooks>>(83);
            builder.AddComponentParameter(84, "DataSource", TrendingBooks);
            builder.AddComponentParameter(85, "PageSize", PageSize);
            builder.AddComponentParameter(86, "EnablePagination", true);
            builder.AddComponentParameter(87, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<GridColumns>(88);
                gridContent.AddComponentParameter(89, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(90);
                    columns.AddComponentParameter(91, "Heading", "Book Title");
                    columns.AddComponentParameter(92, "Field", nameof(DtoForTrendingBooks.BookTitle));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(93);
                    columns.AddComponentParameter(94, "Heading", "Category");
                    columns.AddComponentParameter(95, "Field", nameof(DtoForTrendingBooks.CategoryName));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(96);
                    columns.AddComponentParameter(97, "Exportable", false);
                    columns.AddComponentParameter(98, "Heading", "Authors");
                    columns.AddComponentParameter(99, "MinWidth", "100px");
                    columns.AddComponentParameter(100, "Field", nameof(DtoForTrendingBooks.Authors));
                    // The template casts the row object to DtoForTrendingBooks and draws one badge
                    // span per author, using the author's AuthorName as its text.
                    columns.AddComponentParameter(101, "Template", (RenderFragment<object>)(authorContext => authorBuilder =>
                    {
                        foreach (var author in (authorContext as DtoForTrendingBooks)?.Authors)
                        {
                            authorBuilder.OpenElement(102, "span");
                            authorBuilder.AddAttribute(103, "class", "badge bg-primary me-1");
                            authorBuilder.AddContent(104, author.AuthorName);
                            authorBuilder.CloseElement();
                        }
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(105);
                    columns.AddComponentParameter(106, "Heading", "Publisher");
                    columns.AddComponentParameter(107, "Field", nameof(DtoForTrendingBooks.PublisherName));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(108);
                    columns.AddComponentParameter(109, "Heading", "Language");
                    columns.AddComponentParameter(110, "Field", nameof(DtoForTrendingBooks.LanguageName));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(111);
                    columns.AddComponentParameter(112, "Heading", "Issue Count");
                    columns.AddComponentParameter(113, "Field", nameof(DtoForTrendingBooks.IssueCount));
                    columns.CloseComponent();
                }));
                gridContent.CloseComponent();
            }));
            // The reference is assigned after the grid renders. Each time the grid is recreated,
            // this points TrendingBooksGridView at the newest instance.
            builder.AddComponentReferenceCapture(114, gridView => TrendingBooksGridView = (ScomsGridView<DtoForTrendingBooks>)gridView);
            builder.CloseComponent();
        }
    }
}
