/*
 * Builds a staff enrollment report for one office and one summary type and shows it either as a
 * sortable grid with columns built at run time or as a chart of totals. OnInitializedAsync loads
 * the office detail and the user's offices, then calls RefreshStaffEnrollmentReportAsync. That
 * refresh fetches the rows, collects the distinct summary names into Columns, turns each row into
 * an ExpandoObject keyed by those names, and sums the counts per name for the chart. Changing the
 * office or the summary type refetches the data, while changing the view or the chart type only
 * re-renders. Export and search both go through the captured grid reference, so they need the grid
 * to have been rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Chart;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Dynamic;
namespace Allevik.Scoms.HRM.Components.Report
{
    public class StaffEnrollmentReportComponent : DynamicMenuComponent
    {
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
        [Inject] public Allevik.Scoms.Shared.Interface.UgcReport.IUgcReportClient UgcReportClient { get; set; }
        [Inject] public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }
        /// <summary>
        /// Null until the first refresh completes, and replaced by a new list on each successful
        /// refresh; each element carries Group, Position and one numeric entry per name in Columns.
        /// </summary>
        public List<ExpandoObject> StaffEnrollmentList { get; set; }

        /// <summary>
        /// Set only by the reference capture in the grid branch of BuildRenderTree, so it stays
        /// null until the grid first renders.
        /// </summary>
        private ScomsGridView<ExpandoObject> StaffEnrollmentGridView { get; set; }
        /// <summary>
        /// While true the body renders only the spinner, so the chart or grid is removed for the
        /// length of every refresh.
        /// </summary>
        private bool ShowSpinner { get; set; }
        public List<DtoForUserOffice> UserOffices { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        /// <summary>
        /// Sent to the report client and also used in the export note and the chart title, so all
        /// three always describe the same grouping.
        /// </summary>
        private StaffSummaryType StaffSummaryType { get; set; } = StaffSummaryType.GroupWise;
        /// <summary>
        /// Distinct summary names in the order they first appear in the response; they become both
        /// the ExpandoObject keys and the grid columns.
        /// </summary>
        public List<string> Columns { get; set; } = new();
        public short OfficeId { get; set; } = ScomsConfig.OfficeId;
        public ViewType ViewType { get; set; } = ViewType.Grid;
        /// <summary>
        /// Holds one flat entry per row summary while a refresh runs, and then one total per name
        /// once it finishes.
        /// </summary>
        public List<DtoForStaffSummary> StaffSummaries { get; set; } = new List<DtoForStaffSummary>();
        /// <summary>
        /// Matched against the keys of ScomsConfig.ChartTypes and passed unchanged to the chart as
        /// its type.
        /// </summary>
        public string ChartTypeName { get; set; } = "bar";

        /// <summary>
        /// The base initialisation runs first and the office lists load before the report. Failures
        /// inside the refresh are caught there, so this catch only sees errors from the earlier
        /// calls.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                await base.OnInitializedAsync();
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails");
                UserOffices = await MasterDataService.GetUserOfficesAsync();
                await RefreshStaffEnrollmentReportAsync();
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


        private async Task RefreshStaffEnrollmentReportAsync()
        {
            try
            {
                ShowSpinner = true;
                // If this call throws, nothing below has cleared anything yet, so the previous
                // report stays on screen.
                IEnumerable<DtoForStaffEnrollment> staffEnrollments = await UgcReportClient.GetStaffEnrollmentReportAsync(OfficeId, StaffSummaryType);
                // Both lists are cleared so that a new office or summary type keeps no names or
                // counts from the last response.
                Columns.Clear();
                StaffSummaries.Clear();

                foreach (var item in staffEnrollments)
                {
                    StaffSummaries.AddRange(item.StaffSummaries);
                    // First pass. It gathers every name across all rows before any row is built.
                    // For example, row A with Male 3 and Female 2 and row B with Female 1 and
                    // Other 4 give the columns Male, Female, Other.
                    foreach (var summary in item.StaffSummaries.Where(summary => !Columns.Contains(summary.Name)))
                    {
                        Columns.Add(summary.Name);
                    }
                }

                StaffEnrollmentList = new List<ExpandoObject>();

                // Second pass. Because Columns is now complete, every row gets the same keys,
                // which the grid needs to bind each column.
                foreach (var item in staffEnrollments)
                {
                    dynamic data = new ExpandoObject();
                    IDictionary<string, object> dict = data;

                    // Define base columns
                    dict.Add("Group", item.GroupName);
                    dict.Add("Position", item.PositionName);
                    foreach (var column in Columns)
                    {
                        // A name missing from this row gives null and is written as 0, so row B
                        // from the example becomes Male 0, Female 1, Other 4. If a row lists a
                        // name twice, only its first count reaches the grid.
                        var matchingSummary = item.StaffSummaries.FirstOrDefault(s => s.Name == column);
                        // A summary whose name is Group or Position, or that repeats within
                        // Columns, would make Add throw; the generic catch then shows that
                        // exception message as a toast.
                        dict.Add(column, matchingSummary?.Nos ?? 0);
                    }

                    StaffEnrollmentList.Add(data);
                }

                // Collapses the flat list into one total per name, keeping the order in which
                // names first appeared. With the example this gives Male 3, Female 3, Other 4,
                // which is what the chart plots.
                StaffSummaries = StaffSummaries
                            .GroupBy(x => x.Name)
                            .Select(g => new DtoForStaffSummary
                            {
                                Name = g.Key,
                                Nos = g.Sum(x => x.Nos)
                            })
                            .ToList();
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
                // Called explicitly because this method runs from initialisation and from dropdown
                // callbacks; it makes the spinner go and the refreshed grid or chart appear.
                StateHasChanged();
            }
        }



        /// <summary>
        /// The new type is stored before the refetch, so the request, the chart title and the
        /// export note all use it.
        /// </summary>
        private async Task SummaryTypeChanged(StaffSummaryType staffSummaryType)
        {
            StaffSummaryType = staffSummaryType;
            await RefreshStaffEnrollmentReportAsync();
        }
        /// <summary>
        /// The export columns come from the captured grid, so this needs the grid to have rendered
        /// at least once. The rows are the ExpandoObjects built by the refresh.
        /// </summary>
        private ExportDto<ExpandoObject> PrepareExportGridData()
        {
            return new ExportDto<ExpandoObject>()
            {
                Columns = StaffEnrollmentGridView.GetExportColumns(),
                Data = StaffEnrollmentList,
                Note = EnumHelper.GetDescription(StaffSummaryType) + " Staff Enrollment Report",
                FileName = "StaffEnrollmentReport"
            };
        }

        private async Task ExportToPdfAsync()
        {
            var exportData = PrepareExportGridData();

            await ExportService.ExportToPdfAsync(exportData);
        }
        private async Task ExportToExcelAsync()
        {
            var exportData = PrepareExportGridData();

            await ExportService.ExportToExcelAsync(exportData);
        }
        private bool DisableExportBtn()
        {
            // Disabled while the grid is not captured or has no sorted rows, and always disabled
            // in graph view.
            return
                StaffEnrollmentGridView?.SortedDataSource?.Any() != true || ViewType == ViewType.Graph;
        }
        /// <summary>
        /// The office is stored first because the refresh reads OfficeId when it builds its
        /// request.
        /// </summary>
        private async Task OnOfficeChangedAsync(short officeId)
        {
            OfficeId = officeId;
            await RefreshStaffEnrollmentReportAsync();
        }

        /// <summary>
        /// Renders a header card with the action buttons, the office, summary type, view type and
        /// chart type dropdowns and a search box, followed by a body that shows the spinner, the
        /// chart or the grid. Sequence numbers are fixed constants, and elements inside loops reuse
        /// the same numbers on each pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddAttribute(2, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mt-auto d-flex gap-1");
            // One button per action in the sub menu; when there is no sub menu, no buttons are
            // rendered.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(9);
                builder.AddComponentParameter(10, "Title", action.Title);
                builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                // The click handler and the disabled state are both handed to ActionService along
                // with this component and the action's Function or Method string.
                builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(16, "i");
                    iconBuilder.AddAttribute(17, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "d-flex flex-grow-1 flex-md-grow-0 gap-1");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "flex-grow-1");
            builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(23);
            builder.AddComponentParameter(24, "Label", "Office");
            builder.AddComponentParameter(25, "Placeholder", "Office");
            builder.AddComponentParameter(26, "Clearable", true);
            builder.AddComponentParameter(27, "EnableFilter", true);
            // Each office is selected by its OfficeId and shown by its OfficeName.
            builder.AddComponentParameter(28, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
            builder.AddComponentParameter(29, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
            builder.AddComponentParameter(30, "SelectedValue", OfficeId);
            builder.AddComponentParameter(31, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
            // UserOffices is null until initialisation has loaded it, so the first render passes
            // null here.
            builder.AddComponentParameter(32, "DataSource", (IEnumerable<DtoForUserOffice>)UserOffices);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "flex-grow-1");
            builder.OpenComponent<ScomsDropdownList<StaffSummaryType, string>>(36);
            builder.AddComponentParameter(37, "Label", "Summary Type");
            builder.AddComponentParameter(38, "EnableFilter", true);
            builder.AddComponentParameter(39, "SelectedValue", StaffSummaryType);
            builder.AddComponentParameter(40, "SelectedValueChanged", EventCallback.Factory.Create<StaffSummaryType>(this, SummaryTypeChanged));
            // Items are the enum member names; the value is parsed back from the name and the text
            // shown is the enum's description.
            builder.AddComponentParameter(41, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(StaffSummaryType)));
            builder.AddComponentParameter(42, "GetItemValue", new Func<string, StaffSummaryType>(item => (StaffSummaryType)Enum.Parse(typeof(StaffSummaryType), item)));
            builder.AddComponentParameter(43, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((StaffSummaryType)Enum.Parse(typeof(StaffSummaryType), item))));
            builder.AddComponentParameter(44, "Placeholder", "Summary Type");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "d-flex flex-grow-1 flex-md-grow-0 gap-1");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "flex-grow-1");
            builder.OpenComponent<ScomsDropdownList<ViewType, string>>(50);
            builder.AddComponentParameter(51, "Label", "View Type");
            builder.AddComponentParameter(52, "EnableFilter", true);
            builder.AddComponentParameter(53, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(ViewType)));
            builder.AddComponentParameter(54, "GetItemValue", new Func<string, ViewType>(item => (ViewType)Enum.Parse(typeof(ViewType), item)));
            builder.AddComponentParameter(55, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((ViewType)Enum.Parse(typeof(ViewType), item))));
            builder.AddComponentParameter(56, "Placeholder", "View Type");
            builder.AddComponentParameter(57, "SelectedValue", ViewType);
            // Only the field changes here, with no refetch, because both views read data built by
            // the same refresh.
            builder.AddComponentParameter(58, "SelectedValueChanged", EventCallback.Factory.Create<ViewType>(this, value => ViewType = value));
            builder.CloseComponent();
            builder.CloseElement();
            // The chart type picker is rendered only in graph view, though ChartTypeName keeps its
            // value while the grid is shown.
            if (ViewType == ViewType.Graph)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "flex-grow-1");
                builder.OpenComponent<ScomsDropdownList<string, KeyValuePair<string, string>>>(61);
                builder.AddComponentParameter(62, "Placeholder", "Select Chart");
                builder.AddComponentParameter(63, "Label", "Chart Type");
                builder.AddComponentParameter(64, "GetItemText", new Func<KeyValuePair<string, string>, string>(item => item.Value));
                builder.AddComponentParameter(65, "GetItemValue", new Func<KeyValuePair<string, string>, string>(item => item.Key));
                builder.AddComponentParameter(66, "EnableFilter", true);
                // Each key is the chart type passed to the chart, and each value is the label
                // shown in the list.
                builder.AddComponentParameter(67, "DataSource", (IEnumerable<KeyValuePair<string, string>>)ScomsConfig.ChartTypes);
                builder.AddComponentParameter(68, "SelectedValue", ChartTypeName);
                builder.AddComponentParameter(69, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => ChartTypeName = value));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(70, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "mt-auto flex-grow-1 flex-md-grow-0");
            builder.OpenElement(73, "div");
            builder.OpenComponent<ScomsTextBox>(74);
            builder.AddComponentParameter(75, "Placeholder", "Search");
            // Search goes to the captured grid only while it is rendered, which is in grid view and
            // not while the spinner is shown.
            builder.AddComponentParameter(76, "OnInput", EventCallback.Factory.Create<string>(this, e => (ViewType == ViewType.Grid && !ShowSpinner ? StaffEnrollmentGridView : null)?.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The spinner takes priority, then graph view; any other view type falls through to
            // the grid.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(77);
                builder.CloseComponent();
            }
            else if (ViewType == ViewType.Graph)
            {
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "card");
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "card-body w-100");
                builder.AddAttribute(82, "style", "position: relative; height: 50vh;");
                builder.OpenComponent<ScomsChart<DtoForStaffSummary>>(83);
                builder.AddComponentParameter(84, "Title", EnumHelper.GetDescription(StaffSummaryType) + " Staff Enrollment");
                builder.AddComponentParameter(85, "XAxisTitle", StaffSummaryType.ToString());
                builder.AddComponentParameter(86, "YAxisTitle", "No. of Staff");
                // Plots the per-name totals, reading the Name property for the x axis and the Nos
                // property for the y axis.
                builder.AddComponentParameter(87, "DataSource", StaffSummaries);
                builder.AddComponentParameter(88, "XName", "Name");
                builder.AddComponentParameter(89, "YName", "Nos");
                builder.AddComponentParameter(90, "ChartType", ChartTypeName);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<ExpandoObject>>(91);
                builder.AddComponentParameter(92, "DataSource", StaffEnrollmentList);
                builder.AddComponentParameter(93, "EnableSorting", true);
                builder.AddComponentParameter(94, "Height", "70vh");
                // Group and Position are always the first two columns, followed by one aggregated
                // column per name in Columns in first-seen order.
                builder.AddAttribute(96, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(97);
                    gridBuilder.AddAttribute(98, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(99);
                        columnsBuilder.AddComponentParameter(100, "Field", "Group");
                        columnsBuilder.AddComponentParameter(101, "Heading", "Group");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(103);
                        columnsBuilder.AddComponentParameter(104, "Field", "Position");
                        columnsBuilder.AddComponentParameter(105, "Heading", "Position");
                        columnsBuilder.CloseComponent();
                        foreach (var column in Columns)
                        {
                            columnsBuilder.OpenComponent<GridColumn>(106);
                            columnsBuilder.AddComponentParameter(107, "ShowAggregate", true);
                            columnsBuilder.AddComponentParameter(108, "Field", column);
                            columnsBuilder.AddComponentParameter(109, "Heading", column);
                            columnsBuilder.CloseComponent();
                        }
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the live grid instance so that search, export and the export button state
                // can reach it.
                builder.AddComponentReferenceCapture(110, value => StaffEnrollmentGridView = (ScomsGridView<ExpandoObject>)value);
                builder.CloseComponent();
            }
        }
    }
}
