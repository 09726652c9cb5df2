/*
 * Loads the top trending sub sectors for a Nepali date range and shows them either as a paged grid
 * or as a chart, with export to PDF or Excel. On start and after each date-range change, fixed
 * top-type choice or custom top value, RefreshTrendingSubSectorsAsync asks LibraryOverviewClient
 * for Top rows between FromDate and ToDate and stores them in TrendingSubSectors. Changing the
 * view or chart type only re-renders and does not fetch. The header controls and body are built by
 * hand in BuildRenderTree. The grid instance is captured by reference there, and search, export
 * and the export-disable check all read from it.
 */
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
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NepDate;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Library.Components.Reports
{
    /// <summary>
    /// SubMenu, ActionService and PageSize used below are not declared in this class, so they come
    /// from the DynamicMenuComponent base.
    /// </summary>
    public class TrendingSubSectorsComponent : DynamicMenuComponent
    {
        [Inject] public ILibraryOverviewClient LibraryOverviewClient { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        /// <summary>
        /// Stays null until the first fetch succeeds; a failed fetch leaves the previous rows in
        /// place because the assignment never runs.
        /// </summary>
        private IEnumerable<DtoForTrendingSubSectors> TrendingSubSectors { get; set; }
        /// <summary>
        /// Assigned only by the reference capture in the grid branch of BuildRenderTree, so it is
        /// null until a grid has been rendered.
        /// </summary>
        private ScomsGridView<DtoForTrendingSubSectors> TrendingSubSectorsGridView { get; set; }
        /// <summary>
        /// Dates are kept as Nepali date strings and passed unchanged to the client, export note
        /// and file name; the default range runs from the first day of the current Nepali month to
        /// today.
        /// </summary>
        private string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
        private string ToDate { get; set; } = NepaliDate.Now.ToString();
        private bool ShowSpinner { get; set; }
        /// <summary>
        /// Top is derived from this by casting the enum to int, so each non-Custom member's numeric
        /// value is the row count requested.
        /// </summary>
        public TopType TopType { get; set; } = TopType.Top10;
        public ViewType ViewType { get; set; } = ViewType.Grid;
        /// <summary>
        /// Holds a key from ScomsConfig.ChartTypes, because the chart dropdown maps each entry to
        /// its Key as the value.
        /// </summary>
        public string ChartTypeName { get; set; } = "bar";
        public int Top { get; set; } = 10;


        /// <summary>
        /// RefreshTrendingSubSectorsAsync catches every exception itself, so these handlers in
        /// practice cover failures from base.OnInitializedAsync.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                await base.OnInitializedAsync().ConfigureAwait(false);
                await RefreshTrendingSubSectorsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception error)
            {
                ToastService.ShowError(error.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Fetches the rows and shows a toast on failure. The finally block hides the spinner and
        /// queues a re-render through InvokeAsync, because after ConfigureAwait(false) the code may
        /// no longer be running on the renderer's context.
        /// </summary>
        private async Task RefreshTrendingSubSectorsAsync()
        {
            try
            {
                // The spinner becomes visible only when a render happens during the await, for
                // example the render Blazor performs when an event handler first yields.
                ShowSpinner = true;
                TrendingSubSectors = await LibraryOverviewClient.GetTopTrendingSubSectorsAsync(Top, FromDate, ToDate).ConfigureAwait(false);
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception error)
            {
                ToastService.ShowError(error.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// In graph view the raw fetched rows are exported, or an empty list if none were fetched.
        /// In grid view the grid's SortedDataSource is used, so the exported order follows the
        /// grid. The columns always come from the grid. With Top 10 the note reads "Top 10 Trending
        /// Sub Sectors (&lt;from&gt; to &lt;to&gt;)" and the file name is
        /// "Trending_Sub_Sectors_&lt;from&gt;_&lt;to&gt;".
        /// </summary>
        private ExportDto<DtoForTrendingSubSectors> PrepareExportGridData()
        {
            return new ExportDto<DtoForTrendingSubSectors>
            {
                Data = ViewType == ViewType.Graph
                    ? (TrendingSubSectors ?? Enumerable.Empty<DtoForTrendingSubSectors>()).ToList()
                    : TrendingSubSectorsGridView.SortedDataSource.ToList(),
                Columns = TrendingSubSectorsGridView.GetExportColumns(),
                Note = $"Top {Top} Trending Sub Sectors ({FromDate} to {ToDate})",
                FileName = "Trending_Sub_Sectors_" + FromDate + "_" + ToDate,
            };
        }

        /// <summary>
        /// The PDF and Excel exports build the same payload and differ only in which ExportService
        /// method receives it.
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

        /// <summary>
        /// The `!= true` comparison turns a missing grid, a null source or an empty source into a
        /// disabled button; only a grid holding at least one row enables export.
        /// </summary>
        private bool DisableExportBtn() =>
            TrendingSubSectorsGridView?.SortedDataSource?.Any() != true;

        /// <summary>
        /// Both bounds are replaced before the refetch, which uses the current Top.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            await RefreshTrendingSubSectorsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Choosing Custom stores its integer value in Top but does not fetch. The next render then
        /// shows the numeric box, and the fetch waits for TopValueChangedAsync. Switching back to a
        /// fixed member overwrites Top and fetches right away.
        /// </summary>
        private async Task TopTypeChangedAsync(TopType topType)
        {
            TopType = topType;
            Top = (int)topType;
            if (TopType == TopType.Custom)
                return;

            await RefreshTrendingSubSectorsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The entered value is passed to the client as it is, with no range check here.
        /// </summary>
        private async Task TopValueChangedAsync(int top)
        {
            Top = top;
            await RefreshTrendingSubSectorsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The dropdown hands over enum member names from Enum.GetNames, so parsing cannot fail for
        /// its own items. Custom is labelled plainly, and every other member gets its description
        /// followed by " Sub Sectors".
        /// </summary>
        private static string GetItemText(string item)
        {
            var topType = (TopType)Enum.Parse(typeof(TopType), item);
            if (topType == TopType.Custom)
                return "Custom";
            var type = Enum.Parse(typeof(TopType), item);
            return $"{EnumHelper.GetDescription((TopType)type)} Sub Sectors";
        }

        /// <summary>
        /// The sequence numbers are fixed literals tied to source position so the diff can match
        /// frames between renders. Any added element needs its own unused number, even inside
        /// conditional blocks and loops.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mt-1");
            builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 flex-wrap align-items-md-end");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mt-auto");
            // A null SubMenu or Actions list renders no buttons. Each button sends its action's
            // Function to ActionService on click and gets its disabled state from the action's
            // Method. The foreach variable is fresh per iteration, so each lambda keeps its own
            // action.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(9);
                builder.AddComponentParameter(10, "Title", action.Title);
                builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(13, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                // The icon fragment reuses the same sequence numbers on every iteration, which is
                // allowed because each one belongs to a separate button's child content.
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(16, "i");
                    iconBuilder.AddAttribute(17, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
            // The picker is seeded with the current range, and its callback replaces the range and
            // refetches.
            builder.OpenComponent<CYRODEXDateRangePicker>(20);
            builder.AddComponentParameter(21, "OnDateRangeChanged",
                EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
            builder.AddComponentParameter(22, "Width", "300px");
            builder.AddComponentParameter(23, "MobileWidth", "100%");
            builder.AddComponentParameter(24, "FromDate", FromDate);
            builder.AddComponentParameter(25, "ToDate", ToDate);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            // Items are enum names; GetItemValue parses them back to TopType, and SelectedValue
            // keeps the current choice highlighted.
            builder.OpenComponent<ScomsDropdownList<TopType, string>>(27);
            builder.AddComponentParameter(28, "EnableFilter", true);
            builder.AddComponentParameter(29, "Label", "Top Type");
            builder.AddComponentParameter(30, "SelectedValue", TopType);
            builder.AddComponentParameter(31, "SelectedValueChanged",
                EventCallback.Factory.Create<TopType>(this, TopTypeChangedAsync));
            builder.AddComponentParameter(32, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TopType)));
            builder.AddComponentParameter(33, "GetItemValue",
                new Func<string, TopType>(item => (TopType)Enum.Parse(typeof(TopType), item)));
            builder.AddComponentParameter(34, "GetItemText", (Func<string, string>)GetItemText);
            builder.AddComponentParameter(35, "Placeholder", "Top");
            builder.CloseComponent();
            builder.CloseElement();

            // The custom count box exists only while Custom is selected. It is bound one way:
            // Value shows Top, and OnChanged writes it back and refetches.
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
            // This only sets the field. The EventCallback re-renders the component, and switching
            // to grid creates a new grid instance whose reference is captured again.
            builder.AddComponentParameter(50, "SelectedValueChanged",
                EventCallback.Factory.Create<ViewType>(this, new Action<ViewType>(value => ViewType = value)));
            builder.CloseComponent();
            builder.CloseElement();

            // The chart type picker is only offered while the graph view is active.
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
                builder.AddComponentParameter(58, "DataSource", (IEnumerable<KeyValuePair<string, string>>)ScomsConfig.ChartTypes);
                builder.AddComponentParameter(59, "SelectedValue", ChartTypeName);
                builder.AddComponentParameter(60, "SelectedValueChanged",
                    EventCallback.Factory.Create<string>(this, new Action<string>(value => ChartTypeName = value)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The empty auto-margin div acts as a flex spacer that pushes the search box to the
            // far side of the header.
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "mx-auto");
            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "mt-auto");
            builder.OpenElement(65, "div");
            builder.OpenComponent<ScomsTextBox>(66);
            builder.AddComponentParameter(67, "Placeholder", "Search");
            // Each keystroke is forwarded to the grid's own Search, so filtering happens inside
            // the grid and not on TrendingSubSectors.
            builder.AddComponentParameter(68, "OnInput",
                EventCallback.Factory.Create<string>(this, new Action<string>(text => TrendingSubSectorsGridView.Search(text))));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // While loading, the spinner replaces the chart or grid, so the grid is removed and
            // rebuilt around each refresh.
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
                // XName and YName are property names of DtoForTrendingSubSectors, so renaming
                // those properties breaks the chart binding.
                builder.OpenComponent<ScomsChart<DtoForTrendingSubSectors>>(75);
                builder.AddComponentParameter(76, "Title", "Trending Sub Sectors");
                builder.AddComponentParameter(77, "XAxisTitle", "Sub Sectors");
                builder.AddComponentParameter(78, "YAxisTitle", "No. of Issues");
                builder.AddComponentParameter(79, "DataSource", TrendingSubSectors);
                builder.AddComponentParameter(80, "XName", "SubSectorName");
                builder.AddComponentParameter(81, "YName", "IssueCount");
                builder.AddComponentParameter(82, "ChartType", ChartTypeName);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Column Field values must match the DTO property names, and the page size comes
                // from the base component.
                builder.OpenComponent<ScomsGridView<DtoForTrendingSubSectors>>(83);
                builder.AddComponentParameter(84, "DataSource", TrendingSubSectors);
                builder.AddComponentParameter(85, "PageSize", PageSize);
                builder.AddComponentParameter(86, "EnablePagination", true);
                builder.AddComponentParameter(87, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(88);
                    gridBuilder.AddAttribute(89, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(90);
                        columnsBuilder.AddComponentParameter(91, "Heading", "Sub Sector");
                        columnsBuilder.AddComponentParameter(92, "Field", "SubSectorName");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(93);
                        columnsBuilder.AddComponentParameter(94, "Heading", "Issue Count");
                        columnsBuilder.AddComponentParameter(95, "Field", "IssueCount");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // This capture is how TrendingSubSectorsGridView gets set; every new grid instance
                // assigns it again.
                builder.AddComponentReferenceCapture(96,
                    reference => TrendingSubSectorsGridView = (ScomsGridView<DtoForTrendingSubSectors>)reference);
                builder.CloseComponent();
            }
        }
    }
}
