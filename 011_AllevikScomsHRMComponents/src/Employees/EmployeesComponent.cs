/*
 * Shows staff for one office and job status in a sortable, filterable, paginated grid, with
 * export, ID-card PDF generation and a phone-number search that leads into an employee form
 * dialog. On start it reads the saved grid filter from StaffGridStateHandler to choose office and
 * status. It then loads employees and the user's offices together, and reapplies the saved column
 * filters to the grid. Office, status and column-filter changes are written back into that same
 * StaffGridFilter and handed to the state handler, whose OnChange event re-renders this component
 * until DisposeAsync unsubscribes. The render tree is built by hand, and the grid reference it
 * captures is what the export, ID-card and column-chooser actions read.
 */
using System.Linq.Expressions;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.HRM.Components.Profile;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ImagePopup;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Employees;

public class EmployeesComponent : ComponentBase, IAsyncDisposable
{
    [Inject] public BarCodeService BarCodeService { get; set; } = default!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    /// <summary>
    /// Holds the StaffGridFilter this component reads at start-up and writes back after every
    /// office, status or column-filter change.
    /// </summary>
    [Inject] public StaffGridStateHandler StaffGridStateHandler { get; set; } = null!;
    [Inject] public IUserOfficeClient UserOfficeClient { get; set; } = null!;
    [Inject] public ITemplateDesignClient TemplateClient { get; set; } = null!;
    [Inject] public IPreviewer Previewer { get; set; } = null!;
    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; } = null!;
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] public StateContainerService ContainerService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    /// <summary>
    /// When blank, filled from the organization ID stored in local storage, then passed to the
    /// employee form dialog.
    /// </summary>
    [Parameter] public string? TenantId { get; set; }
    /// <summary>
    /// Consulted only when ActionsTemplate is null; true selects the fixed Refresh and Add buttons
    /// instead of the submenu's configured actions.
    /// </summary>
    [Parameter] public bool ShowStaticActions { get; set; }

    /// <summary>
    /// Adds both the "ID" column and a per-row "Generate Id Card" button column to the grid.
    /// </summary>
    [Parameter] public bool ShowActionColumn { get; set; }
    [Parameter] public RenderFragment? ActionsTemplate { get; set; }
    /// <summary>
    /// If the parent supplies none, it is asked from the page script at start-up; the grid receives
    /// this value minus 4.
    /// </summary>
    [Parameter] public int? PageSize { get; set; }
    /// <summary>
    /// When false, clicking a row does nothing instead of opening the staff profile.
    /// </summary>
    [Parameter] public bool EnableNavigation { get; set; } = true;

    /// <summary>
    /// Grid data source, replaced as a whole on every refresh; null until the first load finishes.
    /// </summary>
    public List<DtoForEmployeeDashboard>? EmployeeInfoes { get; set; }
    public bool ShowSpinner { get; set; }
    public ScomsGridView<DtoForEmployeeDashboard>? EmployeesGrid { get; set; }
    public bool ShowFormDialog { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    /// <summary>
    /// Integer form of JobStatus; cast to short for the employee request and back to JobStatus for
    /// the Excel file name.
    /// </summary>
    public int StatusId { get; set; }
    public bool ShowPdfSpinner { get; set; }
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public List<DtoForUserOffice>? UserOffices { get; set; }
    public short OfficeId { get; set; }
    public StaffGridFilterDto? StaffGridFilter { get; set; }
    public bool ShowSearchStaffPanel { get; set; }
    public string? SearchPanelPrimaryBtnTxt { get; set; }
    public bool DisableSearchPanelPrimaryBtn { get; set; }
    /// <summary>
    /// Bound to the mobile-number box; cleared each time the search panel opens and passed to the
    /// form dialog as PhoneNo.
    /// </summary>
    public string StaffPhoneNo { get; set; } = null!;
    /// <summary>
    /// Tells the form dialog which staff to edit; 0 is set when the phone search found nobody, so
    /// the form starts a new employee.
    /// </summary>
    public int EmployeeId { get; set; }

    #region Components Methods

    protected override async Task OnInitializedAsync()
    {
        // The spinner branch in BuildRenderTree hides the toolbar and grid until loading
        // completes.
        ShowSpinner = true;
        // Route parameters get a leading "/" before lookup; the submenu's Actions feed the toolbar
        // when no template or static actions are used.
        SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
        // The ??= operator only calls the script when the parent passed no PageSize, so a supplied
        // value is kept.
        PageSize ??= await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

        // May come back null, which is why later reads of AuthResponse use null-conditional
        // access.
        AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

        // Subscribed before any await below, so filter changes raised by the state handler
        // re-render this component.
        StaffGridStateHandler.OnChange += StateHasChanged;
        StaffGridFilter = StaffGridStateHandler.StaffGridFilter;
        // A saved office above zero wins, otherwise the configured default is used; e.g. saved 3
        // gives 3, saved 0 gives ScomsConfig.OfficeId.
        OfficeId = StaffGridFilter.OfficeId > 0 ? StaffGridFilter.OfficeId : ScomsConfig.OfficeId;
        // Same fallback for status: a saved status above zero is kept, otherwise Continue is used.
        StatusId = (int)StaffGridFilter.JobStatus > 0 ? (int)StaffGridFilter.JobStatus : (int)JobStatus.Continue;

        try
        {
            if (string.IsNullOrWhiteSpace(TenantId))
                TenantId = AuthResponse?.OrgnId.ToString();

            // Started without awaiting so the employee and office requests run at the same time;
            // RefreshEmployeesAsync reports its own request errors as toasts.
            var getStaffsTask = RefreshEmployeesAsync();
            var getOfficesTask = UserOfficeClient.GetUserOfficesAsync((short)AuthResponse?.EmployeeInfo?.StaffId!);
            var tasks = new List<Task>
            {
                getOfficesTask,
                getStaffsTask
            };

            // Waits for both requests; a failure from either surfaces in the catch blocks below.
            await Task.WhenAll(tasks).ConfigureAwait(false);


            // Reading Result does not block here because WhenAll has already completed this task.
            UserOffices = getOfficesTask.Result;
        }
        catch (HttpRequestException hex)
        {
            HandleException.HttpRequestException(hex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Clearing the spinner lets the grid render again, and the re-render is requested
            // before FilterAsync, which works through the EmployeesGrid reference captured while
            // rendering the grid.
            ShowSpinner = false;
            await InvokeAsync(StateHasChanged);
            // Reapplies the column filters saved in the state handler, so the grid shows the same
            // filtered view as the last visit.
            await EmployeesGrid!.FilterAsync(StaffGridFilter?.Columns).ConfigureAwait(false);
        }
    }

    #endregion

    /// <summary>
    /// Reloads the grid for the current OfficeId and StatusId; also wired directly as the toolbar's
    /// Refresh button handler.
    /// </summary>
    public async Task RefreshEmployeesAsync()
    {
        try
        {
            ShowSpinner = true;
            // StatusId is narrowed to short for the client call; both filters must be set before
            // calling, as the office and status handlers do.
            EmployeeInfoes = await EmployeeInfoClient.EmployeeInfoesAsync(OfficeId, (short)StatusId)
                .ConfigureAwait(false);
        }
        catch (HttpRequestException hex)
        {
            HandleException.HttpRequestException(hex, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            // Because of ConfigureAwait(false) the code may resume off the renderer's context, so
            // the re-render is dispatched through InvokeAsync.
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    #region Event Method

    /// <summary>
    /// OfficeId is updated first because RefreshEmployeesAsync reads it; only then are the stored
    /// filters changed.
    /// </summary>
    private async Task OnOfficeChangedAsync(short officeId)
    {
        OfficeId = officeId;

        await RefreshEmployeesAsync().ConfigureAwait(false);
        // Column filters are cleared so filters chosen for the previous office are not reapplied
        // to the new office's list.
        StaffGridFilter!.Columns = [];
        StaffGridFilter.OfficeId = officeId;
        // Persists the new office and the empty column list through the state handler, which also
        // raises its OnChange event.
        await InvokeAsync(() => StaffGridStateHandler.SetStudentGridFilter(StaffGridFilter));
    }

    private async Task HandleRowSelectAsync(DtoForEmployeeDashboard employeeInfo)
    {
        // Stops both when navigation is switched off and when the staff-profile menu is not
        // accessible to the user.
        if (!EnableNavigation) return;

        if (!MenuService.IsMainMenuAccessible(MenuService.GetApplicationUrl("hr"),
                MenuService.GetMainMenuUrl("hr", "staffProfile")))
        {
            return;
        }

        // The selected staff ID is stored under "employeeId" before navigating, so it is already
        // in place when the profile route loads.
        await ContainerService.SetValueAsync("employeeId",
                employeeInfo.StaffId.ToString())
            .ConfigureAwait(false);
        // forceLoad false keeps navigation client-side, and replace false adds a new history
        // entry.
        NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("hr", "staffProfile"),
            false, false);
    }

    /// <summary>
    /// Any status other than the Present name, including a null status, gets a light red row;
    /// present staff get white.
    /// </summary>
    private static string RowColorProvider(DtoForEmployeeDashboard employeeInfo)
    {
        return employeeInfo.Status != AttendanceStatusType.Present.ToString() ? "#FFEBEB" : "#FFFFFF";
    }

    /// <summary>
    /// Takes the headings and rows of the columns currently visible in the grid, so export follows
    /// the user's column selection; both are null if the grid has not been captured yet.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = EmployeesGrid?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = EmployeesGrid?.GetVisibleData();
        return (columns!, data!);
    }

    public async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
    }

    /// <summary>
    /// The file name uses the enum name of the current status; e.g. StatusId equal to
    /// JobStatus.Continue gives "Employees_Continue", while a value with no enum member gives its
    /// digits.
    /// </summary>
    public async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService
            .ExportToExcelAsync(columns, data, $"Employees_{(JobStatus)StatusId}")
            .ConfigureAwait(false);
    }


    /// <summary>
    /// The Add button first opens the phone search panel; the form dialog opens only from the
    /// search result.
    /// </summary>
    private void OnAddBtnClicked()
    {
        OpenSearchStaffPanel();
    }

    /// <summary>
    /// True when the grid has not been captured, has no sorted data, or that data is empty.
    /// </summary>
    public bool DisableExportBtn()
    {
        return EmployeesGrid?.SortedDataSource is not { } || EmployeesGrid.SortedDataSource.Any() != true;
    }

    /// <summary>
    /// Both outcomes close the dialog, but only a true result reloads the employee list.
    /// </summary>
    private async Task OnFormDialogCloseAsync(bool status)
    {
        if (!status)
        {
            ShowFormDialog = false;
            return;
        }

        ShowFormDialog = false;
        await RefreshEmployeesAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Same order as the office handler: set StatusId, reload, clear column filters, then persist
    /// the new job status.
    /// </summary>
    private async Task OnStatusChangedAsync(int statusId)
    {
        StatusId = statusId;
        await RefreshEmployeesAsync().ConfigureAwait(false);
        StaffGridFilter!.Columns = [];
        StaffGridFilter.JobStatus = (JobStatus)statusId;
        await InvokeAsync(() => StaffGridStateHandler.SetStudentGridFilter(StaffGridFilter));
    }

    /// <summary>
    /// Produces cards for the grid's current rows in their sorted order.
    /// </summary>
    public async Task GenerateIdCardsAsync()
    {
        await ExportIdCardsToPdfAsync(
                EmployeesGrid?.SortedDataSource?.ToList()!)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Wraps one row in a list so single and bulk card generation share ExportIdCardsToPdfAsync.
    /// </summary>
    private async Task GenerateIdCardAsync(DtoForEmployeeDashboard staffInfo)
    {
        List<DtoForEmployeeDashboard> staffInfos = [staffInfo];

        await ExportIdCardsToPdfAsync(staffInfos).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds one card per staff row, fetches the office's ID-card template, renders the PDF in
    /// page script and opens it in the previewer; every failure is turned into an error toast.
    /// </summary>
    private async Task ExportIdCardsToPdfAsync(List<DtoForEmployeeDashboard> staffInfoes)
    {
        try
        {
            ShowPdfSpinner = true;
            List<StaffIdCardDto> idCards = [];
            foreach (var record in staffInfoes)
            {
                // The photo name is prefixed with the configured base URL, or left empty when
                // blank; StaffName joins the names with a space, e.g. "Ana" and "Lee" give "Ana
                // Lee", and Address is like "Lakeside - 5".
                var staffIdCard = new StaffIdCardDto
                {
                    MobileNo = record?.MobileNo,
                    Designation = record?.PositionName,
                    ProfilePicture = !string.IsNullOrWhiteSpace(record?.Photo)
                        ? $"{ScomsConfig.EmployeeProfilePictureBaseUrl}{record?.Photo}"
                        : string.Empty,
                    StaffName = record?.FirstName + ' ' + record?.LastName,
                    StaffCode = record?.Code,
                    StaffId = (record?.StaffId).Value,
                    Dob = record?.Dob,
                    BloodGroup = record?.BloodGroup,
                    CitizenshipNo = record?.CitizenshipNo,
                    Address = record?.Vdc + " - " + record?.WardNo,
                    Email = record?.Email,
                    QrCode =
                        QrCodeService.GenerateQrCode(
                            $"Name: {record?.FirstName} {record?.LastName}\n" +
                            $"Designation: {record?.PositionName}\n" +
                            $"Code: {record?.Code}\n" +
                            $"Mobile No: {record?.MobileNo}\n" +
                            $"Dob: {record?.Dob}\n" +
                            $"Blood Group: {record?.BloodGroup}\n" +
                            $"Citizenship No: {record?.CitizenshipNo}\n" +
                            $"Address: {record?.Vdc + " - " + record?.WardNo}"),
                    BarCode = await BarCodeService.GenerateBarCodeAsync(new BarCode()
                        { Value = record?.StaffId.ToString() }).ConfigureAwait(false),
                };

                // Barcodes are awaited one record at a time, so card building runs sequentially in
                // list order.
                idCards.Add(staffIdCard);
            }

            // The template is fetched after the cards are built, so a missing template is only
            // reported once every barcode has been produced.
            var transactionTemplate = await TemplateClient
                .GetDefaultTemplateAsync(OfficeId, TemplateType.IdCard).ConfigureAwait(false);

            // A template with no ReceiptTemplate entries ends the export with an error toast and
            // no preview.
            if (transactionTemplate?.ReceiptTemplate?.Any() != true)
            {
                ToastService.ShowError(
                    "Id card template is missing, please design the id card template first, or contact with service provider.");
                return;
            }


            // The script receives the cards plus both template parts and returns a URL for the
            // PDF; ConfigureAwait(true) resumes on the captured context before the previewer
            // opens.
            var pdfUrl = await JSRuntime.InvokeAsync<string>("generateStaffIDCardPdf", idCards,
                    transactionTemplate.TemplateMaster,
                    transactionTemplate.ReceiptTemplate)
                .ConfigureAwait(true);

            Previewer.OpenPreviewer(pdfUrl, "ID Card");
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message);
        }
        catch (JSException)
        {
            ToastService.ShowError("Error while generating ID card, please try again.");
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs after both success and failure, including the missing-template return, so the
            // PDF spinner is always cleared.
            ShowPdfSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Removes the handler added in OnInitializedAsync so the state handler stops re-rendering
        // this component after disposal.
        StaffGridStateHandler.OnChange -= StateHasChanged;
        await ValueTask.CompletedTask;
    }

    /// <summary>
    /// Keeps at most one saved filter per field: an existing entry with the same Field is replaced,
    /// e.g. filtering FirstName twice keeps only the latest.
    /// </summary>
    private void OnGridFilterChanged(GridColumn column)
    {
        var existingColumn = StaffGridFilter!.Columns.FirstOrDefault(x => x.Field == column.Field);
        if (existingColumn is not null)
        {
            StaffGridFilter.Columns.Remove(existingColumn);
        }

        StaffGridFilter.Columns.Add(column);
        // Persists the updated column list so FilterAsync can reapply it on the next
        // initialization.
        StaffGridStateHandler.SetStudentGridFilter(StaffGridFilter);
    }

    /// <summary>
    /// Resets the panel for a fresh search; the primary button starts disabled until ten digits are
    /// entered.
    /// </summary>
    private void OpenSearchStaffPanel()
    {
        ShowSearchStaffPanel = true;
        SearchPanelPrimaryBtnTxt = "Search";
        DisableSearchPanelPrimaryBtn = true;
        StaffPhoneNo = string.Empty;
    }

    /// <summary>
    /// Bound to the search dialog's close event; false simply hides the panel, true looks up the
    /// entered phone number.
    /// </summary>
    private async Task SubmitStaffSearchPanelSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowSearchStaffPanel = false;
            return;
        }

        try
        {
            DisableSearchPanelPrimaryBtn = true;
            SearchPanelPrimaryBtnTxt = "Searching...";
            var staffInfo = await EmployeeInfoClient.EmployeeInfoAsync(StaffPhoneNo).ConfigureAwait(false);
            // The panel closes once the lookup returns, whatever the result.
            ShowSearchStaffPanel = false;
            // No match opens the form for a new employee, with EmployeeId 0 and the entered number
            // passed as PhoneNo.
            if (staffInfo is null)
            {
                ToastService.ShowInfo(
                    $"Staff not available with phone number {StaffPhoneNo}. Please Fill the form below.");
                ShowFormDialog = true;
                EmployeeId = 0;
                return;
            }

            // A match not in Continue status only shows a message; EmployeeId is recorded but the
            // form dialog stays closed.
            if (staffInfo.StatusId != (int)JobStatus.Continue)
            {
                ToastService.ShowInfo(
                    $"Staff with phone number {StaffPhoneNo} already exists but not in continue status.");
                EmployeeId = staffInfo.StaffId;
                return;
            }

            // A match in Continue status opens the form for that existing staff ID.
            ToastService.ShowInfo($"Staff with phone number {StaffPhoneNo} already exists.");
            EmployeeId = staffInfo.StaffId;
            ShowFormDialog = true;
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Restores the button text and enables it after every lookup, including failed ones.
            DisableSearchPanelPrimaryBtn = false;
            SearchPanelPrimaryBtnTxt = "Search";
        }
    }

    /// <summary>
    /// Reads the bound StaffPhoneNo rather than the event value; e.g. 9 characters keep the button
    /// disabled and 10 enable it.
    /// </summary>
    private void InputStaffPhoneNumber(string value)
    {
        DisableSearchPanelPrimaryBtn = StaffPhoneNo.Length < 10;
    }

    /// <summary>
    /// Enter submits the same way as the primary button, but only under the same ten-character and
    /// enabled-button conditions.
    /// </summary>
    private async Task OnParentPhoneNumberKeyDownAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            if (StaffPhoneNo.Length < 10 || DisableSearchPanelPrimaryBtn)
            {
                return;
            }

            await SubmitStaffSearchPanelSubmitAsync(true).ConfigureAwait(false);
        }
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed constants per call site, as render-tree diffing needs; the form
    /// dialog and search panel sit outside the spinner branch, so they render whether or not the
    /// loading spinner shows.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Loading Staffs");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }
        else
        {
            // The PDF spinner is drawn above the toolbar, while the grid stays rendered and keeps
            // its reference.
            if (ShowPdfSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.AddComponentParameter(4, "Centered", true);
                builder.AddComponentParameter(5, "Label", "Generating Id Cards...");
                builder.CloseComponent();
            }

            BuildToolbar(builder);
            BuildEmployeesGrid(builder);
        }

        if (ShowFormDialog)
        {
            builder.OpenComponent<EmployeeFormComponent>(188);
            builder.AddComponentParameter(189, "DialogClose",
                EventCallback.Factory.Create<bool>(this, OnFormDialogCloseAsync));
            builder.AddComponentParameter(190, "TenantId", TenantId);
            builder.AddComponentParameter(191, "PhoneNo", StaffPhoneNo);
            builder.AddComponentParameter(192, "Id", EmployeeId);
            builder.AddComponentParameter(193, "DialogTitle", "New Employee");
            builder.CloseComponent();
        }

        BuildSearchStaffPanel(builder);
    }

    /// <summary>
    /// Actions are chosen in this order: a supplied ActionsTemplate, then the static Refresh and
    /// Add buttons, then the submenu's configured actions.
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card");
        builder.AddAttribute(8, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "card-header py-1 px-2");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "d-flex gap-1 align-items-center");

        if (ActionsTemplate is not null)
        {
            builder.AddContent(13, ActionsTemplate);
        }
        else if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(14);
            builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(16, "Title", "Refresh Staffs");
            builder.AddComponentParameter(17, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, RefreshEmployeesAsync));
            builder.AddAttribute(18, "ChildContent",
                (RenderFragment)(content => content.AddMarkupContent(19, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(21);
            builder.AddComponentParameter(22, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(23, "Title", "Add Staff");
            builder.AddComponentParameter(24, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClicked));
            builder.AddAttribute(25, "ChildContent",
                (RenderFragment)(content => content.AddMarkupContent(26, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();
        }
        else
        {
            // Each configured action dispatches by its Function name through ActionService, and
            // its disabled state is decided from its Method name; with no submenu, no buttons are
            // drawn.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(27);
                builder.AddComponentParameter(28, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(29, "Title", action?.Title);
                builder.AddComponentParameter(30, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(31, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(32, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(34, "i");
                    content.AddAttribute(35, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        // An auto-margin spacer inside the flex row pushes the dropdowns and column button to the
        // right edge.
        builder.AddMarkupContent(36, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(37, "div");
        builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(38);
        builder.AddComponentParameter(39, "Label", "Office");
        builder.AddComponentParameter(40, "EnableFilter", true);
        builder.AddComponentParameter(41, "FloatingLabel", true);
        // Offices are keyed by their short OfficeId, so the selected value matches the OfficeId
        // property directly.
        builder.AddComponentParameter(42, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
        builder.AddComponentParameter(43, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
        builder.AddComponentParameter(44, "SelectedValue", OfficeId);
        builder.AddComponentParameter(45, "SelectedValueChanged",
            EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
        builder.AddComponentParameter(46, "Placeholder", "Office");
        builder.AddComponentParameter(47, "DataSource", UserOffices);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(49, "div");
        builder.OpenComponent<ScomsDropdownList<int, string>>(50);
        builder.AddComponentParameter(51, "Label", "Job Status");
        builder.AddComponentParameter(52, "EnableFilter", true);
        builder.AddComponentParameter(53, "FloatingLabel", true);
        // The list items are the JobStatus names, and each item's value is parsed back into its
        // integer, e.g. "Continue" maps to (int)JobStatus.Continue, matching StatusId.
        builder.AddComponentParameter(54, "GetItemValue",
            new Func<string, int>(item => (int)System.Enum.Parse(typeof(JobStatus), item)));
        builder.AddComponentParameter(55, "GetItemText", new Func<string, string>(item => item.ToString()));
        builder.AddComponentParameter(56, "SelectedValue", StatusId);
        builder.AddComponentParameter(57, "SelectedValueChanged",
            EventCallback.Factory.Create<int>(this, OnStatusChangedAsync));
        builder.AddComponentParameter(58, "Placeholder", "Job Status");
        builder.AddComponentParameter(59, "DataSource", System.Enum.GetNames(typeof(JobStatus)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.OpenComponent<ScomsButton>(62);
        builder.AddComponentParameter(63, "Title", "Choose Columns");
        builder.AddComponentParameter(64, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => EmployeesGrid!.ShowColumnSelector()));
        builder.AddAttribute(65, "ChildContent",
            (RenderFragment)(content => content.AddMarkupContent(66, "<i class=\"fa fa-table-columns\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildEmployeesGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForEmployeeDashboard>>(68);
        builder.AddComponentParameter(69, "DataSource", EmployeeInfoes);
        builder.AddComponentParameter(70, "AllowColumnsSelection", true);
        builder.AddComponentParameter(71, "OnRowClicked",
            EventCallback.Factory.Create<DtoForEmployeeDashboard>(this, HandleRowSelectAsync));
        builder.AddComponentParameter(72, "SetGridRowColor",
            new Func<DtoForEmployeeDashboard, string>(RowColorProvider));
        builder.AddComponentParameter(73, "EnableSorting", true);
        // The grid shows four rows fewer than PageSize; e.g. 20 gives 16 rows per page.
        builder.AddComponentParameter(74, "PageSize", PageSize!.Value - 4);
        builder.AddComponentParameter(75, "EnablePagination", true);
        builder.AddComponentParameter(76, "FilterChanged",
            EventCallback.Factory.Create<GridColumn>(this, OnGridFilterChanged));
        builder.AddComponentParameter(77, "EnableHover", true);
        builder.AddAttribute(78, "ChildContent", (RenderFragment)(gridContent =>
        {
            gridContent.OpenComponent<GridColumns>(79);
            gridContent.AddAttribute(80, "ChildContent", (RenderFragment)BuildGridColumns);
            gridContent.CloseComponent();
        }));
        // Captures the grid instance into EmployeesGrid, which the filter, export, ID-card and
        // column-chooser code all read.
        builder.AddComponentReferenceCapture(187,
            value => EmployeesGrid = (ScomsGridView<DtoForEmployeeDashboard>)value);
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<GridColumn>(81);
        columns.AddComponentParameter(82, "Exportable", false);
        columns.AddComponentParameter(83, "MinWidth", "60px");
        columns.AddComponentParameter(84, "Heading", "Image");
        columns.AddComponentParameter(85, "Sortable", false);
        columns.AddComponentParameter(86, "Field", "ProfilePicture");
        // The image column is neither sortable nor exported; it shows a photo when one exists,
        // otherwise a persona with the name initials.
        columns.AddAttribute(87, "Template", (RenderFragment<object>)(context => content =>
        {
            var employee = context as DtoForEmployeeDashboard;
            if (string.IsNullOrWhiteSpace(employee?.Photo))
            {
                content.OpenComponent<ScomsPersona>(88);
                content.AddComponentParameter(89, "Size", "30px");
                content.AddComponentParameter(90, "BackgroundColor", ScomsConfig.ColorPalette.Secondary);
                content.AddComponentParameter(91, "Color", "black");
                // Initials join the first letter of each name, e.g. "Ana" and "Lee" give "AL".
                content.AddComponentParameter(92, "Initials",
                    employee?.FirstName.Substring(0, 1) + employee?.LastName.Substring(0, 1));
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<ImagePopup>(93);
                content.AddComponentParameter(94, "ImageHeight", "30px");
                content.AddComponentParameter(95, "ImageWidth", "30px");
                content.AddComponentParameter(96, "ImageUrl",
                    ScomsConfig.EmployeeProfilePictureBaseUrl + employee?.Photo);
                content.AddComponentParameter(97, "ImageRadius", "50%");
                content.CloseComponent();
            }
        }));
        columns.CloseComponent();

        if (ShowActionColumn)
        {
            AddTextColumn(columns, 98, "ID", "StaffId", "100px");
        }

        AddTextColumn(columns, 104, "Code", "Code", "100px");
        AddTextColumn(columns, 111, "Device No", "EnrollNo", "100px");
        AddTextColumn(columns, 118, "First Name", "FirstName", "150px", autoFocus: true);
        AddTextColumn(columns, 126, "Last Name", "LastName", "150px");
        AddTextColumn(columns, 133, "Designation", "PositionName", "150px");
        AddTextColumn(columns, 140, "Join Date", "JoinDate", "120px");
        AddTextColumn(columns, 147, "Pan No", "PanNo", "120px");
        AddTextColumn(columns, 154, "Gender", "Gender", "100px");
        AddTextColumn(columns, 161, "MobileNo", "MobileNo", "120px");

        columns.OpenComponent<GridColumn>(168);
        columns.AddComponentParameter(169, "Heading", "Address");
        columns.AddComponentParameter(170, "Filterable", true);
        columns.AddComponentParameter(171, "MinWidth", "200px");
        columns.AddComponentParameter(172, "Field", "Vdc");
        // Filters and sorts on Vdc but displays a full address built by AddressHelper using the
        // tenant's address formatting, or the default formatting when none is stored.
        columns.AddAttribute(173, "Template", (RenderFragment<object>)(context => content =>
        {
            var employee = context as DtoForEmployeeDashboard;
            content.OpenElement(174, "span");
            content.AddContent(175, AddressHelper.GenerateAddress(employee?.ZoneName, employee?.DistrictName,
                employee?.Vdc, employee?.WardNo, string.Empty,
                AuthResponse?.TenantOfficesProfile?.AddressFormatting ?? default));
            content.CloseElement();
        }));
        columns.CloseComponent();

        if (ShowActionColumn)
        {
            columns.OpenComponent<GridColumn>(176);
            columns.AddComponentParameter(177, "Exportable", false);
            columns.AddComponentParameter(178, "Heading", "Action");
            columns.AddComponentParameter(179, "StopPropagation", true);
            // StopPropagation keeps a click on the ID-card button from also firing the row click
            // that opens the profile.
            columns.AddAttribute(180, "Template", (RenderFragment<object>)(context => content =>
            {
                var employee = context as DtoForEmployeeDashboard;
                content.OpenComponent<ScomsButton>(181);
                content.AddComponentParameter(182, "ButtonClass", "m-0 p-0 brand-color");
                content.AddComponentParameter(183, "Title", "Generate Id Card");
                content.AddComponentParameter(184, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => GenerateIdCardAsync(employee!)));
                content.AddAttribute(185, "ChildContent",
                    (RenderFragment)(icon => icon.AddMarkupContent(186, "<i class=\"fa fa-id-card\"></i>")));
                content.CloseComponent();
            }));
            columns.CloseComponent();
        }
    }

    /// <summary>
    /// Each column is wrapped in its own region, so the inner numbers 0 to 6 repeat without
    /// colliding; only the outer sequence passed by the caller must differ per column.
    /// </summary>
    private static void AddTextColumn(RenderTreeBuilder columns, int sequence, string heading, string field,
        string minWidth, bool autoFocus = false)
    {
        columns.OpenRegion(sequence);
        columns.OpenComponent<GridColumn>(0);
        columns.AddComponentParameter(1, "Heading", heading);
        columns.AddComponentParameter(2, "Filterable", true);
        // AutoFocus is added only when requested; skipping its sequence number is allowed inside
        // the region.
        if (autoFocus)
        {
            columns.AddComponentParameter(3, "AutoFocus", true);
        }

        columns.AddComponentParameter(4, "MinWidth", minWidth);
        columns.AddComponentParameter(5, "Field", field);
        columns.AddComponentParameter(6, "Sortable", true);
        columns.CloseComponent();
        columns.CloseRegion();
    }

    /// <summary>
    /// The dialog is always in the render tree and its visibility follows ShowSearchStaffPanel; its
    /// OnClose result is handled by SubmitStaffSearchPanelSubmitAsync.
    /// </summary>
    private void BuildSearchStaffPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(194);
        builder.AddComponentParameter(195, "ShowDialog", ShowSearchStaffPanel);
        builder.AddComponentParameter(196, "Width", "300px");
        builder.AddComponentParameter(197, "OnClose",
            EventCallback.Factory.Create<bool>(this, SubmitStaffSearchPanelSubmitAsync));
        builder.AddComponentParameter(198, "PrimaryButtonText", SearchPanelPrimaryBtnTxt);
        builder.AddComponentParameter(199, "DisablePrimaryButton", DisableSearchPanelPrimaryBtn);
        builder.AddComponentParameter(200, "ShowAsPanel", true);
        builder.AddAttribute(201, "Title", (RenderFragment)(title => title.AddContent(202, "Search Employee")));
        builder.AddAttribute(203, "ChildContent", (RenderFragment)(content =>
        {
            // Supplies the ValueExpression the input component expects for a bound value, pointing
            // at StaffPhoneNo.
            Expression<Func<string>> phoneNoExpression = () => StaffPhoneNo;

            content.OpenElement(204, "div");
            content.OpenComponent<ScomsMaskTextBox>(205);
            content.AddComponentParameter(207, "OnInput",
                EventCallback.Factory.Create<string>(this, InputStaffPhoneNumber));
            // The mask restricts the entry to ten digits, the same length the button and Enter
            // checks require.
            content.AddComponentParameter(208, "Mask", "0000000000");
            content.AddComponentParameter(209, "Placeholder", "Mobile Number");
            content.AddComponentParameter(210, "Label", "Enter Mobile Number");
            content.AddComponentParameter(211, "EnableRequiredSymbol", true);
            content.AddComponentParameter(212, "OnKeyDown",
                EventCallback.Factory.Create<KeyboardEventArgs>(this, OnParentPhoneNumberKeyDownAsync));
            content.AddComponentParameter(213, "Value", StaffPhoneNo);
            // Writes each change back into StaffPhoneNo, which the length checks and the lookup
            // then read.
            content.AddComponentParameter(214, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => StaffPhoneNo = value));
            content.AddComponentParameter(215, "ValueExpression", phoneNoExpression);
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion
}
