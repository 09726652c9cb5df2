/*
 * Shows a daily student attendance report for one date, either as a filterable grid of students or
 * as a bar chart of present and absent totals per class. On initialization it reads the page size
 * through JS interop and the organization info and academic year from local storage. It then loads
 * the class list and the attendance matrix for today's Nepali date. One server response fills both
 * the per-student rows and the per-class totals. The class and status filters always rebuild the
 * grid source from that full response, and a new date refetches it and resets both filters. The
 * render tree is built by hand, and a captured grid reference is what search, column selection and
 * export act on.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Chart;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using System.Net.Http;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Attendance;

/// <summary>
/// Has no .razor markup of its own; all layout comes from the BuildRenderTree override in the
/// Layout region below.
/// </summary>
public class StudentAttendanceReportComponent : ComponentBase
{
    #region [Injected Service]

    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IJSRuntime JSRuntime { get; set; }

    [Inject]
    public StateContainerService ContainerService { get; set; }

    [Inject]
    public IAttendanceClient AttendanceClient { get; set; }

    [Inject]
    public IStudentClassClient StudentClassClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    #endregion [Injected Service]

    #region [Parameter]

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    #endregion [Parameter]

    #region [Property]

    /// <summary>
    /// The last full server response. FilterStudentList always starts again from its StudentInfoes,
    /// so successive filters never narrow an already filtered list.
    /// </summary>
    public DtoForStudentAttendanceMatrix StudentAttendanceMatrix { get; set; } = new();
    /// <summary>
    /// The grid's data source, which may be a filtered subset of the response. When it is null or
    /// empty, DisableExportBtn reports true.
    /// </summary>
    public List<DtoForStudentAttendanceStatus> StudentInfoes { get; set; } = new();
    /// <summary>
    /// Feeds the class dropdown, and stays null until RefreshStudentClassesAsync finishes.
    /// </summary>
    public List<DtoForStudentClasses> StudentClasses { get; set; }
    /// <summary>
    /// Per-class totals for the chart; TotalPresents and TotalAbsents become the two bar series.
    /// </summary>
    public List<AttendanceMatrix> Matrix { get; set; } = new();
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Assigned only by the reference capture when the grid renders, so it stays null until the
    /// list view has been rendered once.
    /// </summary>
    public ScomsGridView<DtoForStudentAttendanceStatus> AttendanceGridView { get; set; }

    /// <summary>
    /// Page-level spinner used only during initialization; while it is true the whole card is
    /// replaced by a spinner.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Read from the "userYear" local storage key and sent with every matrix request.
    /// </summary>
    public short YearId { get; set; }

    public string ClassName { get; set; }

    /// <summary>
    /// A Nepali-calendar date string, from ToNepaliDate().ToString() at start-up or from the date
    /// picker. It is sent as-is to the server and also goes into the Excel file name.
    /// </summary>
    public string SelectedDate { get; set; }

    public string SearchText { get; set; }

    public int PageSize { get; set; }

    /// <summary>
    /// Shows the data spinner while a matrix request is in flight; while it is true the grid or
    /// chart is replaced by a spinner.
    /// </summary>
    public bool ShowDataSpinner { get; set; } = false;
    /// <summary>
    /// Set to true by the first matrix refresh and never cleared, so the filter bar and data area
    /// stay visible even after a failed request.
    /// </summary>
    public bool LoadDetails { get; set; } = false;
    /// <summary>
    /// Must be one of "All", "Present" or "Absent", matching both the radio values and the switch
    /// arms in FilterStudentList. Any other value leaves the list unfiltered by status.
    /// </summary>
    public string PresentAbsentStatus { get; set; } = "All";

    public DtoForSubMenus SubMenu { get; set; }

    /// <summary>
    /// True shows the grid, false the chart. False also hides the class dropdown and the status,
    /// search and column controls.
    /// </summary>
    public bool DisplayInList { get; set; } = true;

    #endregion [Property]

    #region OnInitAsync

    /// <summary>
    /// Runs the two independent loads concurrently behind the page spinner. Any exception,
    /// including one from either task, ends up in the catch blocks below.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // The leading slashes are added here because the parameters come without them. The
            // result supplies the toolbar actions and the permissions that decide which row
            // buttons appear.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Because of ConfigureAwait(false), later continuations may leave the renderer's
            // context. This is why RefreshAttendanceDataAsync re-renders through InvokeAsync.
            PageSize = await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // Defaults the report to today, converted to the Nepali calendar through the NepDate
            // extension.
            SelectedDate = DateTime.Now.ToNepaliDate().ToString();
            // Must be set before the matrix requests below, which read YearId.
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

            // The class list and the attendance matrix do not depend on each other, so both
            // requests start at once.
            var tasks = new[]
            {
                RefreshStudentClassesAsync(),
                RefreshAttendanceDataAsync()
            };

            await Task.WhenAll(tasks).ConfigureAwait(false);
            // Requests the matrix once more after both tasks finish, so the fields end up holding
            // this later response.
            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler, which is given the toast service; any other
            // failure shows its message as an error toast.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Cleared even after a failure, so the card still renders, with a null or empty list
            // if nothing loaded.
            ShowSpinner = false;
        }
    }

    #endregion OnInitAsync

    /// <summary>
    /// Has no try block of its own; a failure surfaces through Task.WhenAll and is handled in
    /// OnInitializedAsync.
    /// </summary>
    private async Task RefreshStudentClassesAsync()
    {
        StudentClasses = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Goes back one entry in the browser history by calling history.back through JS interop.
    /// </summary>
    private async Task BackAsync()
    {
        await JSRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
    }

    /// <summary>
    /// Date picker callback. It stores the date before refetching, because the request reads
    /// SelectedDate. The refetch also resets the class and status filters.
    /// </summary>
    protected async Task DateSelectedAsync(string date)
    {
        SelectedDate = date;
        await RefreshAttendanceDataAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Resets ClassName and PresentAbsentStatus so the toolbar matches the unfiltered list this
    /// loads; SearchText is not reset here. If the response is null, StudentInfoes and Matrix
    /// become null, which leaves the grid empty and export disabled. Errors are reported here, so
    /// callers never see them.
    /// </summary>
    private async Task RefreshAttendanceDataAsync()
    {
        try
        {
            LoadDetails = true;
            ShowDataSpinner = true;
            ClassName = string.Empty;
            PresentAbsentStatus = "All";
            // Sends the year, the date string and the configured office id; the response carries
            // both the student rows and the class totals.
            StudentAttendanceMatrix = await AttendanceClient.StudentAttendanceMatrixAsync(YearId, SelectedDate, ScomsConfig.OfficeId).ConfigureAwait(false);
            StudentInfoes = StudentAttendanceMatrix?.StudentInfoes;
            Matrix = StudentAttendanceMatrix?.Matrix;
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
            ShowDataSpinner = false;
            // Schedules the re-render on the renderer's context, since earlier awaits may have
            // resumed elsewhere. It is not awaited, so the method can return before that render
            // runs.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Passed to the grid as SetGridRowColor. Any status other than Present, such as Absent, gives
    /// a light red row; the empty string leaves the grid's default colour.
    /// </summary>
    private static string GetRowColor(DtoForStudentAttendanceStatus item)
    {
        return (item.Status != AttendanceStatusType.Present)
            ? "#FFEBEB" : ""; 
    }


    #region Export Section

    /// <summary>
    /// Takes the column headings and rows the grid currently shows, so exports follow the user's
    /// column choice. In graph view, or before the grid has rendered, both values are null.
    /// </summary>
    private (List<string> columns, List<dynamic> data) PrepareExportData()
    {
        var columns = AttendanceGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = AttendanceGridView?.GetVisibleData(); 

        return (columns, data);
    }

    /// <summary>
    /// Sends the visible grid columns and rows to the export service under a fixed report title.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync<dynamic>(
            columns: columns,
            data: data,
            title: "Daily Attendance Report").ConfigureAwait(false);
    }

    /// <summary>
    /// The file name records the filters in force. With no class chosen and "All" status it becomes
    /// "Student_Daily_Attendance__&lt;date&gt;_All", with a double underscore where the class name
    /// would be.
    /// </summary>
    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync<dynamic>(
            columns: columns,
            data: data,
            fileName: $"Student_Daily_Attendance_{ClassName}_{SelectedDate}_{PresentAbsentStatus}").ConfigureAwait(false);
    }

    /// <summary>
    /// Looks at the filtered list, so a class and status combination that matches nobody also
    /// disables export.
    /// </summary>
    private bool DisableExportBtn()
    {
        return StudentInfoes?.Any() != true;
    }

    #endregion Export Section

    /// <summary>
    /// The id is stored in the shared state container before navigating, so the profile page can
    /// read it under "studentId". If no URL is found, it navigates to an empty relative URL.
    /// </summary>
    private async Task GoToProfileAsync(int id)
    {
        await ContainerService.SetValueAsync("studentId", id.ToString()).ConfigureAwait(false);
        string url = MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile");
        NavigationManager.NavigateTo(url ?? string.Empty);
    }

    /// <summary>
    /// Clears SearchText because the grid's data source is about to be replaced. It then filters
    /// the full response by class and by status. For example, class "Five" with "Absent" keeps only
    /// the absent students of class Five. A blank class means no class filter, and the class match
    /// is exact and case-sensitive.
    /// </summary>
    private void FilterStudentList()
    {
        SearchText = string.Empty;
        StudentInfoes = StudentAttendanceMatrix?.StudentInfoes;
        if (!string.IsNullOrWhiteSpace(ClassName))
        {
            StudentInfoes = StudentAttendanceMatrix?.StudentInfoes
                ?.Where(x => x.ClassName == ClassName)
                .ToList();
        }

        StudentInfoes = PresentAbsentStatus switch
        {
            "Present" => StudentInfoes?.Where(x => x.Status == AttendanceStatusType.Present)?.ToList(),
            "Absent" => StudentInfoes?.Where(x => x.Status == AttendanceStatusType.Absent)?.ToList(),
            _ => StudentInfoes
        };

    }

    /// <summary>
    /// When true, the student activity entry component is added at the end of the render tree; its
    /// OnClose callback sets this back to false.
    /// </summary>
    public bool ShowActivityForm { get; set; }

    /// <summary>
    /// Id of the student whose Notes button was last clicked; passed to the activity form.
    /// </summary>
    public int StudentId { get; set; }

    /// <summary>
    /// Status radio callback. Because FilterStudentList reapplies both filters, the status filter
    /// combines with the current class filter.
    /// </summary>
    private void OnStatusChanged(string status)
    {
        PresentAbsentStatus = status;
        FilterStudentList();
    }

    /// <summary>
    /// Class dropdown callback; it combines with the current status filter in the same way.
    /// </summary>
    private void OnClassChanged(string className)
    {
        ClassName = className;
        FilterStudentList();
    }

    /// <summary>
    /// Opens the activity form for the clicked row's student; the form is rendered by the block at
    /// the end of BuildRenderTree.
    /// </summary>
    private void OpenStudentActivityForm(DtoForStudentAttendanceStatus attendance)
    {
        ShowActivityForm = true;
        StudentId = attendance.StudentId;

    }

    #region Layout

    /// <summary>
    /// Sequence numbers are fixed literals so the diff can match frames between renders. New frames
    /// need their own constant numbers in source order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // During initialization only the spinner is rendered, plus the activity form if it is
        // open.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Loading Attendance Report");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card mt-1");
            builder.AddAttribute(5, "style", "border-top: 3px solid #002a5c");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header py-1 px-2");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1 flex-column flex-md-row");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex gap-1");
            // One toolbar button per sub-menu action. Its click handler and disabled state are
            // resolved by ActionService from the action's Function and Method names.
            foreach (var action in SubMenu?.Actions)
            {
                builder.OpenComponent<ScomsButton>(12);
                builder.AddComponentParameter(13, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(14, "Title", action?.Title);
                builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
                // The lambda captures the foreach variable, which is a fresh variable on each
                // iteration, so each button keeps its own action.
                builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(17, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(19, "i");
                    iconBuilder.AddAttribute(20, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // Shown as soon as initialization ends; a selection goes to DateSelectedAsync, which
            // refetches the matrix.
            builder.OpenComponent<DatePickerComponent>(22);
            builder.AddComponentParameter(23, "OnSelect", EventCallback.Factory.Create<string>(this, DateSelectedAsync));
            builder.AddComponentParameter(24, "Width", "300px");
            builder.AddComponentParameter(25, "SelectedDate", SelectedDate);
            builder.CloseComponent();

            // The filter toolbar appears only after the first data load has started.
            if (LoadDetails)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", " d-flex flex-column flex-sm-row gap-1 flex-grow-1");

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "d-flex gap-1");

                builder.OpenComponent<ScomsRadioGroup<bool>>(30);
                builder.AddComponentParameter(31, "SelectedOption", DisplayInList);
                // Switching between list and graph only flips the flag; no refetch is needed,
                // because both views read the same response.
                builder.AddComponentParameter(32, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, value => DisplayInList = value));
                builder.AddComponentParameter(33, "ChildContent", (RenderFragment)(radioBuilder =>
                {
                    radioBuilder.OpenComponent<ScomsRadio<bool>>(34);
                    radioBuilder.AddComponentParameter(35, "Value", true);
                    radioBuilder.AddComponentParameter(36, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(37, "List")));
                    radioBuilder.CloseComponent();

                    radioBuilder.OpenComponent<ScomsRadio<bool>>(39);
                    radioBuilder.AddComponentParameter(40, "Value", false);
                    radioBuilder.AddComponentParameter(41, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(42, "Graph")));
                    radioBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                if (DisplayInList)
                {
                    builder.OpenElement(43, "div");
                    builder.AddAttribute(44, "class", "flex-grow-1");
                    // Class names act as both text and value; the chosen value is compared with
                    // each row's ClassName in FilterStudentList.
                    builder.OpenComponent<ScomsDropdownList<string, DtoForStudentClasses>>(45);
                    builder.AddComponentParameter(46, "EnableFilter", true);
                    builder.AddComponentParameter(47, "DataSource", (IEnumerable<DtoForStudentClasses>)StudentClasses);
                    builder.AddComponentParameter(48, "Placeholder", "Class");
                    builder.AddComponentParameter(49, "SelectedValue", ClassName);
                    builder.AddComponentParameter(50, "GetItemText", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
                    builder.AddComponentParameter(51, "GetItemValue", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
                    builder.AddComponentParameter(52, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, OnClassChanged));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();

                if (DisplayInList)
                {
                    builder.OpenElement(53, "div");
                    builder.AddAttribute(54, "class", "d-flex gap-1 flex-grow-1");

                    // Radio values must match the literal strings in FilterStudentList's switch.
                    builder.OpenComponent<ScomsRadioGroup<string>>(55);
                    builder.AddComponentParameter(56, "SelectedOption", PresentAbsentStatus);
                    builder.AddComponentParameter(57, "SelectedOptionChanged", EventCallback.Factory.Create<string>(this, OnStatusChanged));
                    builder.AddComponentParameter(58, "ChildContent", (RenderFragment)(radioBuilder =>
                    {
                        radioBuilder.OpenComponent<ScomsRadio<string>>(59);
                        radioBuilder.AddComponentParameter(60, "Value", "All");
                        radioBuilder.AddComponentParameter(61, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(62, "All")));
                        radioBuilder.CloseComponent();

                        radioBuilder.OpenComponent<ScomsRadio<string>>(64);
                        radioBuilder.AddComponentParameter(65, "Value", "Present");
                        radioBuilder.AddComponentParameter(66, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(67, "Present")));
                        radioBuilder.CloseComponent();

                        radioBuilder.OpenComponent<ScomsRadio<string>>(69);
                        radioBuilder.AddComponentParameter(70, "Value", "Absent");
                        radioBuilder.AddComponentParameter(71, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(72, "Absent")));
                        radioBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();

                    builder.OpenElement(74, "div");
                    builder.AddAttribute(75, "class", "ms-auto");
                    builder.OpenComponent<ScomsTextBox>(76);
                    builder.AddComponentParameter(77, "Placeholder", "Search");
                    // Search is done inside the grid and leaves StudentInfoes unchanged, so it
                    // does not affect DisableExportBtn.
                    builder.AddComponentParameter(78, "OnInput", EventCallback.Factory.Create<string>(this, e => AttendanceGridView.Search(e)));
                    // Bound both ways, so clearing SearchText in FilterStudentList also empties
                    // the box on the next render.
                    builder.AddComponentParameter(79, "value", SearchText);
                    builder.AddComponentParameter(80, "valueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(82, "div");
                    builder.OpenComponent<ScomsButton>(83);
                    builder.AddComponentParameter(84, "Title", "Choose Columns");
                    builder.AddComponentParameter(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AttendanceGridView.ShowColumnSelector()));
                    builder.AddComponentParameter(86, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(87, "<i class=\"fa fa-table-columns\"></i>")));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Closes the toolbar row, the card header and the card, in that order; the grid or
            // chart below renders after the card.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (LoadDetails)
            {
                // Replaces the grid or chart while a matrix request is in flight.
                if (ShowDataSpinner)
                {
                    builder.OpenComponent<ScomsSpinner>(88);
                    builder.CloseComponent();
                }
                else if (DisplayInList)
                {
                    builder.OpenComponent<ScomsGridView<DtoForStudentAttendanceStatus>>(89);
                    builder.AddComponentParameter(90, "DataSource", (IEnumerable<DtoForStudentAttendanceStatus>)StudentInfoes);
                    builder.AddComponentParameter(91, "AllowColumnsSelection", true);
                    builder.AddComponentParameter(92, "EnableSorting", true);
                    // The page size comes from the JS calculatePageSize call made during
                    // initialization.
                    builder.AddComponentParameter(93, "PageSize", PageSize);
                    builder.AddComponentParameter(94, "EnablePagination", true);
                    builder.AddComponentParameter(95, "SetGridRowColor", (Func<DtoForStudentAttendanceStatus, string>)GetRowColor);
                    builder.AddComponentParameter(96, "EnableHover", true);
                    builder.AddComponentParameter(97, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<GridColumns>(98);
                        gridBuilder.AddComponentParameter(99, "ChildContent", (RenderFragment)(columnBuilder =>
                        {
                            columnBuilder.OpenComponent<GridColumn>(100);
                            columnBuilder.AddComponentParameter(101, "Heading", "Student Name");
                            columnBuilder.AddComponentParameter(102, "Field", "StudentName");
                            columnBuilder.CloseComponent();

                            columnBuilder.OpenComponent<GridColumn>(104);
                            columnBuilder.AddComponentParameter(105, "Heading", "Class");
                            columnBuilder.AddComponentParameter(106, "Field", "ClassName");
                            columnBuilder.CloseComponent();

                            columnBuilder.OpenComponent<GridColumn>(108);
                            columnBuilder.AddComponentParameter(109, "Heading", "Section");
                            columnBuilder.AddComponentParameter(110, "Field", "SectionName");
                            columnBuilder.CloseComponent();

                            columnBuilder.OpenComponent<GridColumn>(112);
                            columnBuilder.AddComponentParameter(113, "Heading", "Roll No");
                            columnBuilder.AddComponentParameter(114, "Field", "RollNo");
                            columnBuilder.CloseComponent();

                            // The In Time and Out Time columns appear only when the tenant office
                            // profile turns on ShowAttendanceTime.
                            if (AuthResponse?.TenantOfficesProfile?.ShowAttendanceTime == true)
                            {
                                columnBuilder.OpenComponent<GridColumn>(115);
                                columnBuilder.AddComponentParameter(116, "Heading", "In Time");
                                columnBuilder.AddComponentParameter(117, "Field", "InTime");
                                columnBuilder.AddComponentParameter(118, "Template", (RenderFragment<object>)(context => templateBuilder =>
                                {
                                    var status = context as DtoForStudentAttendanceStatus;
                                    // Times arrive as strings, are parsed with DateTime.Parse
                                    // under the current culture, and are converted from UTC to
                                    // local time, so a cell shows something like "3:05:09 PM". A
                                    // blank value leaves the cell empty.
                                    if (!string.IsNullOrWhiteSpace(status.InTime))
                                    {
                                        templateBuilder.OpenElement(119, "span");
                                        templateBuilder.AddContent(120, TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(status.InTime)).ToString("h:mm:ss tt"));
                                        templateBuilder.CloseElement();
                                    }
                                }));
                                columnBuilder.CloseComponent();

                                columnBuilder.OpenComponent<GridColumn>(122);
                                columnBuilder.AddComponentParameter(123, "Heading", "Out Time");
                                columnBuilder.AddComponentParameter(124, "Field", "OutTime");
                                columnBuilder.AddComponentParameter(125, "Template", (RenderFragment<object>)(context => templateBuilder =>
                                {
                                    var status = context as DtoForStudentAttendanceStatus;
                                    if (!string.IsNullOrWhiteSpace(status.OutTime))
                                    {
                                        templateBuilder.OpenElement(126, "span");
                                        templateBuilder.AddContent(127, TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(status.OutTime)).ToString("h:mm:ss tt"));
                                        templateBuilder.CloseElement();
                                    }
                                }));
                                columnBuilder.CloseComponent();
                            }

                            columnBuilder.OpenComponent<GridColumn>(128);
                            // Marked not exportable because it holds only buttons.
                            columnBuilder.AddComponentParameter(129, "Exportable", false);
                            columnBuilder.AddComponentParameter(130, "Heading", "Action");
                            columnBuilder.AddComponentParameter(131, "Template", (RenderFragment<object>)(context => templateBuilder =>
                            {
                                var attendance = context as DtoForStudentAttendanceStatus;
                                // View permission adds the eye button that opens the profile, and
                                // Create permission adds the Notes button that opens the activity
                                // form. When OperationPermissions is null, neither button appears.
                                if (SubMenu.OperationPermissions?.Contains(PermissionType.View) ?? false)
                                {
                                    templateBuilder.OpenElement(132, "button");
                                    templateBuilder.AddAttribute(133, "style", "border:none;");
                                    templateBuilder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToProfileAsync(attendance.StudentId)));
                                    templateBuilder.AddMarkupContent(135, "<i class=\"fa fa-eye\"></i>");
                                    templateBuilder.CloseElement();
                                }
                                if (SubMenu.OperationPermissions?.Contains(PermissionType.Create) ?? false)
                                {
                                    templateBuilder.OpenComponent<ScomsButton>(136);
                                    templateBuilder.AddComponentParameter(137, "ButtonClass", "brand-color p-0 m-0 border-0");
                                    templateBuilder.AddComponentParameter(138, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenStudentActivityForm(attendance)));
                                    templateBuilder.AddComponentParameter(139, "Title", "Notes");
                                    templateBuilder.AddComponentParameter(140, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(141, "<i class=\"fa fa-tasks\"></i>")));
                                    templateBuilder.CloseComponent();
                                }
                            }));
                            columnBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }));
                    // Reassigned each time the grid renders; search, the column chooser and both
                    // exports act through this reference.
                    builder.AddComponentReferenceCapture(142, grid => AttendanceGridView = (ScomsGridView<DtoForStudentAttendanceStatus>)grid);
                    builder.CloseComponent();
                }
                else
                {
                    // Graph view: a bar chart of the per-class totals, with class names on the x
                    // axis and present and absent counts as two series.
                    builder.OpenElement(143, "div");
                    builder.AddAttribute(144, "class", "card");
                    builder.OpenElement(145, "div");
                    builder.AddAttribute(146, "class", "card-body w-100");
                    builder.AddAttribute(147, "style", "position: relative; height: 65vh;");
                    builder.OpenComponent<ScomsChart<AttendanceMatrix>>(148);
                    builder.AddComponentParameter(149, "Title", "Students Summary");
                    builder.AddComponentParameter(150, "XAxisTitle", "");
                    builder.AddComponentParameter(151, "YAxisTitle", "No. of Students");
                    builder.AddComponentParameter(152, "DataSource", Matrix);
                    builder.AddComponentParameter(153, "XName", "ClassName");
                    builder.AddComponentParameter(154, "YNames", new List<string> { "TotalPresents", "TotalAbsents" });
                    builder.AddComponentParameter(155, "ChartType", "bar");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        // Sits outside the spinner branch, so an open form renders whichever branch is shown.
        // ForAttendance is always true from this page.
        if (ShowActivityForm)
        {
            builder.OpenComponent<StudentActivityEntryComponent>(156);
            builder.AddComponentParameter(157, "ForAttendance", true);
            builder.AddComponentParameter(158, "StudentId", StudentId);
            builder.AddComponentParameter(159, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowActivityForm = false));
            builder.CloseComponent();
        }
    }

    #endregion Layout
}
