/*
 * Shows the student list for a dashboard grid, lets the user change the search filters, add
 * students, export the list, and bulk-import students from an Excel file. On initialization the
 * filter is restored from the injected StudentGridStateHandler and the list is fetched through
 * DashboardClient. Each filter change refetches the list, clears the saved column filters and
 * writes the filter back to the handler. Adding a student goes either through an onboarding picker
 * or through a parent lookup by phone number, followed by a student form dialog. The Excel import
 * first checks required fields and formats per row, then maps names to ids from master data lists,
 * and sends a bulk request only when no error message has been collected.
 */
using System.Globalization;
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Dashboard;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ExcelService;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.Validation;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using ColumnFilterType = Allevik.Scoms.Shared.Components.Grid.Enum.ColumnFilterType;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Students;

public partial class StudentsComponent : ComponentBase, IAsyncDisposable
{
    [Inject]
    public IExcelFileManager ExcelFileManager { get; set; } = null!;

    [Inject]
    public JsInteropService JsInteropService { get; set; } = null!;

    [Inject]
    public IMasterDataService MasterDataService { get; set; } = null!;

    /// <summary>
    /// Holds the shared StudentGridFilter that this component reads on init and writes back after
    /// each change; its OnChange event is subscribed during initialization and unsubscribed in
    /// DisposeAsync.
    /// </summary>
    [Inject]
    public StudentGridStateHandler StudentGridStateHandler { get; set; } = null!;

    [Inject]
    public IExportService ExportService { get; set; } = null!;

    [Inject]
    public IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = null!;

    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; } = null!;

    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    public IBusStopClient BusStopClient { get; set; } = null!;

    [Inject]
    public IBusRouteStopClient BusRouteStopClient { get; set; } = null!;

    [Inject]
    public IHouseClient HouseClient { get; set; } = null!;

    [Inject]
    public IToastService ToastService { get; set; } = null!;

    [Inject]
    public ITenantService TenantService { get; set; } = null!;

    [Inject]
    public IDashboardClient DashboardClient { get; set; } = null!;

    /// <summary>
    /// Used to hand the selected student id to the profile page under the key "studentId", both for
    /// same-tab navigation and for opening a new tab.
    /// </summary>
    [Inject]
    public StateContainerService ContainerService { get; set; } = null!;

    [Inject]
    public IParentClient ParentClient { get; set; } = null!;

    [Parameter]
    public Guid SubMenuId { get; set; }

    /// <summary>
    /// ApplicationUrl and MenuUrl are passed to MenuService.GetSubMenu with a leading "/" added,
    /// together with SubMenuId.
    /// </summary>
    [Parameter]
    public string ApplicationUrl { get; set; } = null!;

    [Parameter]
    public string MenuUrl { get; set; } = null!;

    /// <summary>
    /// Grid reference used to reapply saved column filters and to read rows for export; it is only
    /// used behind null checks because it can still be unset while OnInitializedAsync runs.
    /// </summary>
    private ScomsGridView<DtoForStudentInfoDisplayInDashboard> StudentsGrid = null!;

    public bool ShowSpinner { get; set; } = false;

    public StudentSearchModel StudentSearch { get; set; } = new();

    public DtoForParent Parent { get; set; } = null!;

    public bool ShowOnboardingStudentsDialog { get; set; }

    /// <summary>
    /// Last list returned by the server; the export buttons are enabled or disabled from this list,
    /// not from the filtered one.
    /// </summary>
    public List<DtoForStudentInfoDisplayInDashboard> StudentInfoes { get; set; } = null!;

    /// <summary>
    /// Either the same list instance as StudentInfoes or, when BusStopOnly is set, a new list
    /// holding only rows with a BusStopId above zero.
    /// </summary>
    public List<DtoForStudentInfoDisplayInDashboard> FilteredStudentInfoes { get; set; } = null!;

    public List<DtoForBusStop> BusStops { get; set; } = null!;

    public List<DtoForHouse> Houses { get; set; } = null!;

    /// <summary>
    /// Rows per grid page, obtained from the JavaScript function calculatePageSize during
    /// initialization.
    /// </summary>
    public int PageSize { get; set; }

    public bool ShowStudentFormDialog { get; set; }
    /// <summary>
    /// Bound to the parent panel input; the search button and the Enter key act only when it holds
    /// exactly 10 characters.
    /// </summary>
    public string ParentPhoneNo { get; set; } = null!;

    public bool ShowParentPanel { get; set; }

    public bool DisableParentPanelPrimaryBtn { get; set; }

    public string ParentPanelPrimaryBtnTxt { get; set; } = "Search";

    public bool ShowParentConfirmationDialog { get; set; }

    public DtoForStudentEntranceForm OnboardingStudent { get; set; } = null!;

    public bool ShowStudentFormDialogForOnboarding { get; set; }

    public bool ShowOnboardingOrRegularOptionDialog { get; set; }

    public bool IsOnboardingOption { get; set; }

    public DtoForSubMenus SubMenu { get; set; } = null!;

    public List<DtoForYear> Years { get; set; } = null!;

    public DtoForOfficeDetail OfficeDetails { get; set; } = null!;

    public bool BusStopOnly { get; set; }

    /// <summary>
    /// The same object the state handler exposes; handlers change it in place and then pass it back
    /// through SetStudentGridFilter so that listeners get OnChange.
    /// </summary>
    public StudentGridFilterDto StudentGridFilter { get; set; } = null!;

    public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;

    public bool ShowImportSpinner { get; set; }

    public bool ShowImportStudentsPanel { get; set; }

    public bool DisableImportStudentsPanelPrimaryBtn { get; set; }

    public string ImportStudentsPanelPrimaryBtnText { get; set; } = "Import";

    /// <summary>
    /// First filled by ValidateStudentImport, then extended by OnImportBtnSubmitAsync with lookup
    /// failures; any entry stops the bulk request from being sent.
    /// </summary>
    public List<string> ExcelErrorMsgs { get; set; } = null!;

    /// <summary>
    /// Raw rows read from the uploaded workbook, in sheet order; list positions are turned into
    /// sheet row numbers for messages.
    /// </summary>
    public List<DoForStudentImport> ExcelStudentImports { get; set; } = null!;

    #region Initialize

    /// <summary>
    /// Loads everything the page needs, running the whole block a second time once if an
    /// HttpRequestException escapes it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Records that the single retry has already been used, so a second HttpRequestException is
        // reported instead of looping again.
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;

                // Get submenu
                SubMenu = MenuService.GetSubMenu(
                    "/" + ApplicationUrl,
                    "/" + MenuUrl,
                    SubMenuId
                );
                // Get auth response
                AuthResponse =
                    await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>(
                        "orgnInfo"
                    ).ConfigureAwait(false);

                PageSize = await JSRuntime
                    .InvokeAsync<int>("calculatePageSize")
                    .ConfigureAwait(false);

                // Office Details
                OfficeDetails =
                    await LocalStorageService.GetItemAsync<DtoForOfficeDetail>(
                        "officeDetails"
                    ).ConfigureAwait(false);

                // Years
                Years = await MasterDataService.GetYearsAsync().ConfigureAwait(false);

                // Set student search
                StudentSearch.YearId = await LocalStorageService
                    .GetItemAsync<short>("userYear")
                    .ConfigureAwait(false);
                // Office id is read from local storage as a short; a missing key gives the type's
                // default.
                StudentSearch.OfficeId = await LocalStorageService
                    .GetItemAsync<short>("officeId")
                    .ConfigureAwait(false);

                // Subscribe to state changes
                StudentGridStateHandler.OnChange += OnStudentGridFilterChanged;
                // Student Grid Filter
                StudentGridFilter = StudentGridStateHandler.StudentGridFilter;
                // An empty or whitespace saved status falls back to the key of the first entry in
                // ScomsConfig.StudentStatusList.
                StudentSearch.Status = string.IsNullOrWhiteSpace(StudentGridFilter.Status)
                    ? ScomsConfig.StudentStatusList.FirstOrDefault().Key
                    : StudentGridFilter.Status;
                StudentSearch.FreeType = StudentGridFilter.ScholarShip;
                StudentSearch.BusStop = StudentGridFilter.BusStopId;
                // A saved year above zero wins; otherwise ScomsConfig.UserYear is used, e.g. a
                // saved YearId of 0 selects ScomsConfig.UserYear.
                StudentSearch.YearId =
                    StudentGridFilter.YearId > 0
                        ? StudentGridFilter.YearId
                        : ScomsConfig.UserYear;
                BusStopOnly = StudentGridFilter.IsBusStopOnly;

                StudentSearch.DsBr = StudentGridFilter.ScholarType;

                // Bus stops and houses are fetched on the thread pool so both requests run while
                // the student list loads.
                var busStopsTask = Task.Run(async () =>
                    await BusStopClient.BusStopsAsync().ConfigureAwait(false)
                );
                var housesTask = Task.Run(async () =>
                    await HouseClient.GetHousesAsync().ConfigureAwait(false)
                );

                // Calling LoadStudentsAsync here starts it at once, so it overlaps the two fetches
                // above; it catches its own exceptions, so a failed student load never triggers
                // the retry path.
                Task[] tasks =
                [
                    // Load students
                    LoadStudentsAsync(),
                ];

                // Wait for all tasks to complete
                await Task.WhenAll(busStopsTask, housesTask).ConfigureAwait(false);
                // Waits for the student load started above; it does not throw because
                // LoadStudentsAsync handles its own errors.
                await Task.WhenAll(tasks).ConfigureAwait(false);

                // assign values for the tasks
                BusStops = busStopsTask.Result;
                Houses = housesTask.Result;
            }
            catch (HttpRequestException ex)
            {
                // Second HTTP failure in a row: report it through HandleException and leave the
                // loop without retrying.
                if (hasUnauthorizedRetry)
                {
                    // handle 403 or other errors here
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }

                // Trigger the retry mechanism
                retry = true;
                // First HTTP failure: the do-while condition runs the whole block again, including
                // the local storage reads and the fetches.
                hasUnauthorizedRetry = true; // Avoid infinite retry loop for unauthorized errors
            }
            catch (Exception ex)
            {
                // Non-HTTP failures only show their message; retry stays false, so the loop ends.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every pass, including the one that breaks out, so the spinner is cleared
                // and any saved column filters are reapplied to the grid if it already exists.
                ShowSpinner = false;
                if (StudentsGrid is not null)
                    await StudentsGrid.FilterAsync(StudentGridFilter?.Columns).ConfigureAwait(false);
            }
        } while (retry);
    }

    #endregion

    #region Load Students

    /// <summary>
    /// Resets status, DsBr, scholarship and bus stop in the search model and reloads; the year is
    /// kept and StudentGridFilter is not changed.
    /// </summary>
    private async Task RefreshStudentsAsync()
    {
        StudentSearch.Status = ScomsConfig.StudentStatus.FirstOrDefault();
        StudentSearch.DsBr = string.Empty;
        StudentSearch.FreeType = ScholarShips.None;
        StudentSearch.BusStop = 0;
        await LoadStudentsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches the list for the current StudentSearch and rebuilds FilteredStudentInfoes from it
    /// using BusStopOnly.
    /// </summary>
    private async Task LoadStudentsAsync()
    {
        try
        {
            ShowSpinner = true;
            var response = await DashboardClient
                .StudentListForDashboardAsync(StudentSearch)
                .ConfigureAwait(false);

            StudentInfoes = response;
            // Example: with BusStopOnly set and rows whose BusStopId values are 0, 4 and 7, only
            // the rows with 4 and 7 remain.
            if (BusStopOnly)
                FilteredStudentInfoes = StudentInfoes
                    .Where(x => x.BusStopId > 0)
                    .ToList();
            else
                FilteredStudentInfoes = StudentInfoes;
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
            // ConfigureAwait(false) can resume off the renderer's context, so the re-render is
            // marshalled back through InvokeAsync; it is started but not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    #endregion

    #region Filter Changes

    /// <summary>
    /// Each filter handler follows the same order: update StudentSearch, reload, clear the saved
    /// column filters, store the new value, then publish the filter so OnChange fires.
    /// </summary>
    private async Task OnYearChangedAsync(short yearId)
    {
        StudentSearch.YearId = yearId;
        await LoadStudentsAsync().ConfigureAwait(false);
        StudentGridFilter.Columns = [];
        StudentGridFilter.YearId = yearId;
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    /// <summary>
    /// A busStopId of 0 clears the bus stop filter; GetFileName also treats 0 as no bus stop.
    /// </summary>
    public async Task BusStopChangedAsync(short busStopId)
    {
        StudentSearch.BusStop = busStopId;
        await LoadStudentsAsync().ConfigureAwait(false);
        StudentGridFilter.Columns = [];
        StudentGridFilter.BusStopId = busStopId;
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    public async Task StatusChangedAsync(string value)
    {
        StudentSearch.Status = value;
        await LoadStudentsAsync().ConfigureAwait(false);
        StudentGridFilter.Columns = [];
        StudentGridFilter.Status = value;
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    public async Task DsBrChangedAsync(string value)
    {
        StudentSearch.DsBr = value;
        await LoadStudentsAsync().ConfigureAwait(false);
        StudentGridFilter.Columns = [];
        StudentGridFilter.ScholarType = value;
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    public async Task FreeTypeChangedAsync(ScholarShips scholarship)
    {
        StudentSearch.FreeType = scholarship;
        await LoadStudentsAsync().ConfigureAwait(false);
        StudentGridFilter.Columns = [];
        StudentGridFilter.ScholarShip = scholarship;
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    #endregion

    #region Student Grid Actions

    /// <summary>
    /// Does nothing unless the student profile menu is accessible; otherwise it stores the row's id
    /// and navigates in the same tab.
    /// </summary>
    private async Task HandleRowSelectAsync(DtoForStudentInfoDisplayInDashboard studentInfo)
    {
        if (
            !MenuService.IsMainMenuAccessible(
                MenuService.GetApplicationUrl("students"),
                MenuService.GetMainMenuUrl("students", "studentProfile")
            )
        )
            return;

        // With a null row the null-conditional passes null as the stored value.
        await ContainerService
            .SetValueAsync("studentId", studentInfo?.StudentId.ToString())
            .ConfigureAwait(false);

        // The two false arguments keep client-side navigation and add a history entry rather than
        // replacing the current one.
        NavigationManager.NavigateTo(
            MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile"),
            false,
            false
        );
    }

    /// <summary>
    /// Both student form dialogs are closed whatever the result; only a true result reloads the
    /// list.
    /// </summary>
    private async Task OnDialogSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowStudentFormDialog = false;
            ShowStudentFormDialogForOnboarding = false;
            return;
        }

        ShowStudentFormDialog = false;
        ShowStudentFormDialogForOnboarding = false;
        await LoadStudentsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Starts the regular add flow with an empty phone number and the search button disabled until
    /// 10 characters are entered.
    /// </summary>
    private void OpenParentPanel()
    {
        ParentPanelPrimaryBtnTxt = "Search";
        DisableParentPanelPrimaryBtn = true;
        ParentPhoneNo = string.Empty;
        ShowParentPanel = true;
    }

    private void InputParentPhoneNumber(string value)
    {
        // Example: 9 characters keep the button disabled and 10 enable it; the check reads the
        // bound ParentPhoneNo property.
        DisableParentPanelPrimaryBtn = ParentPhoneNo.Length != 10;
    }

    /// <summary>
    /// On true, looks up the parent by phone number; on success the panel closes and the
    /// confirmation dialog opens, and on failure the panel stays open with the error shown.
    /// </summary>
    private async Task HandleParentPanelSubmitAsync(bool status)
    {
        if (status)
        {
            try
            {
                DisableParentPanelPrimaryBtn = true;
                ParentPanelPrimaryBtnTxt = "Searching...";
                Parent = await ParentClient.ParentProfileAsync(ParentPhoneNo).ConfigureAwait(false);
                ShowParentPanel = false;
                ShowParentConfirmationDialog = true;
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
                // The button is always re-enabled and relabelled, whether or not the lookup
                // succeeded.
                DisableParentPanelPrimaryBtn = false;
                ParentPanelPrimaryBtnTxt = "Search";
            }
        }
        else
            ShowParentPanel = false;
    }

    /// <summary>
    /// Confirming the found parent moves on to the student form dialog; declining only closes the
    /// confirmation.
    /// </summary>
    private void HandleParentConfirmationDialog(bool status)
    {
        if (!status)
            ShowParentConfirmationDialog = false;
        else
        {
            ShowParentConfirmationDialog = false;
            ShowStudentFormDialog = true;
        }
    }

    private async Task OnParentPhoneNumberKeyDownAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            // Enter with a number that is not exactly 10 characters is ignored, matching the rule
            // that disables the search button.
            if (ParentPhoneNo.Length != 10)
                return;

            await HandleParentPanelSubmitAsync(true).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Builds the shared input for both exports: 12 headers whose order matches the 12 projected
    /// fields, so "Admission No" is paired with RegistrationNo.
    /// </summary>
    private (List<string> columns, List<dynamic> data) PrepareExportData()
    {
        var columns = new List<string>
        {
            "Student ID",
            "Ac Group",
            "Admission No",
            "First Name",
            "Last Name",
            "Class",
            "Shift",
            "Section",
            "Roll No",
            "Group",
            "Gender",
            "House"
        };
        // Rows come from the grid's SortedDataSource, so export order follows the grid; if the
        // grid or its source is null, data is null.
        var data = StudentsGrid
            ?.SortedDataSource?.Select(x => new
            {
                x.StudentId,
                x.AcGroup,
                x.RegistrationNo,
                x.FirstName,
                x.LastName,
                x.ClassName,
                x.ShiftName,
                x.SectionName,
                x.RollNo,
                x.GroupType,
                x.Gender,
                x.HouseName,
            })
            .ToList<dynamic>();

        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService
            .ExportToPdfAsync(columns, data)
            .ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService
            .ExportToExcelAsync(columns, data, GetFileName())
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the Excel file name from the active filters, e.g. status "I" with no DsBr, no
    /// scholarship and bus stop 0 gives "Students_&lt;SYear&gt;_Inactive".
    /// </summary>
    private string GetFileName()
    {
        var fileName =
            $"Students_{Years.FirstOrDefault(x => x.AyearId == StudentSearch.YearId)?.SYear}";
        // Only "A" and "I" add a suffix; any other status adds nothing.
        var status = StudentSearch.Status switch
        {
            "A" => "_Active",
            "I" => "_Inactive",
            _ => string.Empty
        };
        fileName += status;
        if (!string.IsNullOrWhiteSpace(StudentSearch.DsBr))
            fileName += $"_{StudentSearch.DsBr}";
        // A FreeType above zero is appended through interpolation, which writes its enum member
        // name.
        if (StudentSearch.FreeType > 0)
            fileName += $"_{StudentSearch.FreeType}";
        // The bus stop name comes from BusStops; an id not found there appends just "_".
        if (StudentSearch.BusStop > 0)
            fileName +=
                $"_{BusStops.FirstOrDefault(x => x.BusStopID == StudentSearch.BusStop)?.BusStopName}";

        return fileName;
    }

    /// <summary>
    /// Both export buttons are disabled when no list has loaded yet or the last load returned no
    /// rows.
    /// </summary>
    private bool DisablePdfBtn()
    {
        return StudentInfoes == null || !StudentInfoes.Any();
    }

    private bool DisableExcelBtn()
    {
        return StudentInfoes == null || !StudentInfoes.Any();
    }

    #endregion

    #region Onboarding Students

    /// <summary>
    /// Picking an entry in the onboarding list keeps it for the form, closes the list and opens the
    /// onboarding form dialog.
    /// </summary>
    private void OnOnboardingStudentClicked(DtoForStudentEntranceForm onboardingStudent)
    {
        OnboardingStudent = onboardingStudent;
        ShowOnboardingStudentsDialog = false;
        ShowStudentFormDialogForOnboarding = true;
    }

    private void OnAddOnboardingStudentClicked()
    {
        ShowOnboardingStudentsDialog = true;
    }

    /// <summary>
    /// Opens the choice dialog with the regular flow preselected.
    /// </summary>
    private void OpenRegularOrOnboardingOptionDialog()
    {
        ShowOnboardingOrRegularOptionDialog = true;
        IsOnboardingOption = false;
    }

    /// <summary>
    /// On confirm, IsOnboardingOption decides between the onboarding list and the parent phone
    /// lookup; cancel only closes the dialog.
    /// </summary>
    private void SubmitRegularOrOnboardingOptionDialog(bool status)
    {
        if (!status)
        {
            ShowOnboardingOrRegularOptionDialog = false;
            return;
        }

        ShowOnboardingOrRegularOptionDialog = false;

        if (IsOnboardingOption)
            ShowOnboardingStudentsDialog = true;
        else
            OpenParentPanel();
    }

    #endregion

    #region Row Color

    /// <summary>
    /// Row colour: a bus stop takes priority over FreeId, e.g. BusStopId 3 with FreeId 2 gives
    /// light blue, BusStopId 0 with FreeId 2 gives light green, and a null row gives white.
    /// </summary>
    private static string SetColorForStudentGrid(DtoForStudentInfoDisplayInDashboard student)
    {
        if (student?.BusStopId > 0)
        {
            return "#c5e2ee"; // light blue
        }

        if (student?.FreeId > 1)
        {
            return "#d0edc8"; // light green
        }

        return "#ffffff";
    }

    #endregion

    /// <summary>
    /// Toggles the bus stop subset locally from StudentInfoes without a server call, then clears
    /// the column filters and saves the flag.
    /// </summary>
    private void OnBusStopCheckChanged(bool isChecked)
    {
        BusStopOnly = isChecked;
        FilteredStudentInfoes = BusStopOnly
            ? StudentInfoes.Where(x => x.BusStopId > 0).ToList()
            : StudentInfoes;

        StudentGridFilter.Columns = [];
        StudentGridFilter.IsBusStopOnly = isChecked;
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    #region Open Student Profile

    /// <summary>
    /// Stores the id through ContainerService and opens the profile URL in a new tab; the id is not
    /// part of the URL, and a null URL is replaced by an empty string.
    /// </summary>
    private async Task OpenStudentProfileAsync(int studentId)
    {
        await ContainerService
            .SetValueAsync("studentId", studentId.ToString())
            .ConfigureAwait(false);

        await JSRuntime.InvokeVoidAsync(
                "window.open",
                MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile")
                    ?? string.Empty,
                "_blank"
            )
            .ConfigureAwait(false);
    }

    #endregion

    #region Grid Filter

    /// <summary>
    /// Replaces any saved filter for the same Field before adding the new one, so the list holds at
    /// most one entry per field.
    /// </summary>
    private void OnGridFilterChanged(GridColumn column)
    {
        var existing = StudentGridFilter.Columns.FirstOrDefault(x => x.Field == column.Field);
        if (existing != null)
            StudentGridFilter.Columns.Remove(existing);
        StudentGridFilter.Columns.Add(column);
        StudentGridStateHandler.SetStudentGridFilter(StudentGridFilter);
    }

    // The filter handlers raise OnChange after awaits that leave the renderer's context.
    private void OnStudentGridFilterChanged() => InvokeAsync(StateHasChanged);

    #endregion

    #region Dispose

    /// <summary>
    /// Removes the handler added during initialization so the shared state handler no longer calls
    /// into this component.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        // Unsubscribe from state changes to prevent memory leaks
        StudentGridStateHandler.OnChange -= OnStudentGridFilterChanged;
        return ValueTask.CompletedTask;
    }

    #endregion

    #region Excel Import

    /// <summary>
    /// Passes a name and a path under the web root to the JavaScript download helper for the import
    /// template.
    /// </summary>
    private async Task DownloadExcelTemplateAsync()
    {
        await JsInteropService
            .DownloadFile("student-bulk-import-template", "/student-bulk-import-template.xlsx")
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the chosen file, parses it and validates it; errors, including an oversized file, are
    /// shown as a toast.
    /// </summary>
    private async Task ImportStudentsAsync(InputFileChangeEventArgs arg)
    {
        try
        {
            ShowImportSpinner = true;
            var file = arg.File;

            // Convert the uploaded file to a Stream
            await using var memoryStream = new MemoryStream();
            // Reading stops with an exception if the file exceeds 512000 bytes (500 × 1024), which
            // the catch below reports.
            await file.OpenReadStream(maxAllowedSize: 512000).CopyToAsync(memoryStream)
                .ConfigureAwait(false); // 500kb limit
            // Rewinds after the copy; without this the reader would start at the end of the stream
            // and find no data.
            memoryStream.Position = 0; // Reset the stream position

            // Read the Excel file
            ExcelStudentImports = ExcelFileManager.ReadExcelFile(memoryStream);

            // Validate the data
            ExcelErrorMsgs = ValidateStudentImport(ExcelStudentImports);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowImportSpinner = false;
        }
    }

    /// <summary>
    /// Returns one message per missing required field and per present field that fails its format
    /// check, so a field never gets both kinds of message.
    /// </summary>
    private static List<string> ValidateStudentImport(List<DoForStudentImport> students)
    {
        List<string> messages = [];

        // An empty or null row list produces exactly one message and skips the per-row checks.
        if (students == null || !students.Any())
        {
            messages.Add("No student data found in the excel file.");
            return messages;
        }

        for (var i = 0; i < students.Count; i++)
        {
            var student = students[i];
            // Converts the zero-based index to a sheet row number, e.g. index 0 reports Row 2 and
            // index 4 reports Row 6, counting the header as row 1.
            var row = i + 2;
            if (string.IsNullOrWhiteSpace(student.FirstName))
                messages.Add($"Column 'First Name', Row {row}: First name is required.");
            // The format check runs only when the value is present, so blank names get only the
            // "required" message.
            if (!string.IsNullOrWhiteSpace(student.FirstName) &&
                !StringHelper.IsAlphabets(student.FirstName))
                messages.Add(
                    $"Column 'First Name', Row {row}: First name should not contain numeric characters.");

            if (string.IsNullOrWhiteSpace(student.LastName))
                messages.Add($"Column 'Last Name', Row {row}: Last name is required.");
            if (!string.IsNullOrWhiteSpace(student.LastName) &&
                !StringHelper.IsAlphabets(student.LastName))
                messages.Add(
                    $"Column 'Last Name', Row {row}: Last name should not contain numeric characters.");

            if (string.IsNullOrWhiteSpace(student.ClassName))
                messages.Add(
                    $"Column 'Class Name', Row {row}: Class name is required.");

            if (string.IsNullOrWhiteSpace(student.SectionName))
                messages.Add(
                    $"Column 'Section Name', Row {row}: Section name is required.");

            if (string.IsNullOrWhiteSpace(student.ShiftName))
                messages.Add(
                    $"Column 'Shift Name', Row {row}: Shift name is required.");

            if (string.IsNullOrWhiteSpace(student.Dob))
                messages.Add($"Column 'DOB', Row {row}: Date of birth is required.");
            // Dates must match IsValidDate's exact pattern; a present but badly formatted value
            // gets the "invalid" message.
            if (!string.IsNullOrWhiteSpace(student.Dob) && !IsValidDate(student.Dob))
                messages.Add($"Column 'DOB', Row {row}: Date of birth is invalid.");
            
            if (string.IsNullOrWhiteSpace(student.Gender))
                messages.Add($"Column 'Gender', Row {row}: Gender is required.");

            if (string.IsNullOrWhiteSpace(student.FatherFirstName))
                messages.Add(
                    $"Column 'Father's First Name', Row {row}: Father's first name is required.");
            if (!string.IsNullOrWhiteSpace(student.FatherFirstName) &&
                !StringHelper.IsAlphabets(student.FatherFirstName))
                messages.Add(
                    $"Column 'Father's First Name', Row {row}: Father's first name should not contain numeric characters.");

            if (string.IsNullOrWhiteSpace(student.FatherLastName))
                messages.Add(
                    $"Column 'Father's Last Name', Row {row}: Father's last name is required.");
            if (!string.IsNullOrWhiteSpace(student.FatherLastName) &&
                !StringHelper.IsAlphabets(student.FatherLastName))
                messages.Add(
                    $"Column 'Father's Last Name', Row {row}: Father's last name should not contain numeric characters.");

            if (string.IsNullOrWhiteSpace(student.MotherFirstName))
                messages.Add(
                    $"Column 'Mother's First Name', Row {row}: Mother's first name is required.");
            if (!string.IsNullOrWhiteSpace(student.MotherFirstName) &&
                !StringHelper.IsAlphabets(student.MotherFirstName))
                messages.Add(
                    $"Column 'Mother's First Name', Row {row}: Mother's first name should not contain numeric characters.");

            if (string.IsNullOrWhiteSpace(student.MotherLastName))
                messages.Add(
                    $"Column 'Mother's Last Name', Row {row}: Mother's last name is required.");
            if (!string.IsNullOrWhiteSpace(student.MotherLastName) &&
                !StringHelper.IsAlphabets(student.MotherLastName))
                messages.Add(
                    $"Column 'Mother's Last Name', Row {row}: Mother's last name should not contain numeric characters.");

            if (string.IsNullOrWhiteSpace(student.FatherContactNo))
                messages.Add(
                    $"Column 'Father's Contact No', Row {row}: Father's contact number is required.");
            // Contact numbers are checked with MobileNoValidation only when present.
            if (!string.IsNullOrWhiteSpace(student.FatherContactNo) &&
                !MobileNoValidation.IsValidMobileNumber(student.FatherContactNo))
                messages.Add(
                    $"Column 'Father's Contact No', Row {row}: Father's contact number is invalid.");

            if (string.IsNullOrWhiteSpace(student.MotherContactNo))
                messages.Add(
                    $"Column 'Mother's Contact No', Row {row}: Mother's contact number is required.");
            if (!string.IsNullOrWhiteSpace(student.MotherContactNo) &&
                !MobileNoValidation.IsValidMobileNumber(student.MotherContactNo))
                messages.Add(
                    $"Column 'Mother's Contact No', Row {row}: Mother's contact number is invalid.");

            if (string.IsNullOrWhiteSpace(student.Year))
                messages.Add($"Column 'Year', Row {row}: Year is required.");
            if (string.IsNullOrWhiteSpace(student.Office))
                messages.Add($"Column 'Office', Row {row}: Office is required.");

            if (string.IsNullOrWhiteSpace(student.Zone))
                messages.Add($"Column 'Zone', Row {row}: Zone is required.");

            if (string.IsNullOrWhiteSpace(student.District))
                messages.Add(
                    $"Column 'District', Row {row}: District is required.");

            if (string.IsNullOrWhiteSpace(student.Vdc))
                messages.Add($"Column 'VDC', Row {row}: VDC is required.");
        }

        return messages;
    }
    
    /// <summary>
    /// Requires the exact pattern yyyy/MM/dd under the invariant culture, so single-digit months or
    /// days without a leading zero, or other separators, are rejected; null or whitespace returns
    /// false.
    /// </summary>
    public static bool IsValidDate(string dateString)
    {
        if (string.IsNullOrWhiteSpace(dateString))
            return false;

        // parse date string. date string formst should be yyyy/MM/dd
        return DateTime.TryParseExact(dateString, "yyyy/MM/dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out _);
    }

    /// <summary>
    /// Opens the import panel with its button text reset.
    /// </summary>
    private void OnImportStudents()
    {
        ShowImportStudentsPanel = true;
        ImportStudentsPanelPrimaryBtnText = "Import";
    }

    /// <summary>
    /// On confirm, maps every row's names to ids, appends a message for each unknown name, builds
    /// the bulk request, and sends it only if ExcelErrorMsgs is still empty.
    /// </summary>
    private async Task OnImportBtnSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowImportStudentsPanel = false;
            return;
        }

        try
        {
            DisableImportStudentsPanelPrimaryBtn = true;
            ImportStudentsPanelPrimaryBtnText = "Importing...";
            
            // Get data
            var yearsTask = MasterDataService.GetYearsAsync();
            var officesTask = MasterDataService.GetOfficesListAsync();
            var classesTask = MasterDataService.GetClassesAsync();
            var sectionsTask = MasterDataService.GetSectionsAsync();
            var busRouteStopsTask = BusRouteStopClient.BusRouteStopsAsync();
            var statesTask = MasterDataService.GetStatesAsync();
            var districtsTask = MasterDataService.GetDistrictsAsync();
            var municipalitiesTask = MasterDataService.GetMunicipalitiesAsync();
            var groupTypesTask = MasterDataService.GetGroupTypesAsync();
            var shiftTask = MasterDataService.GetShiftsAsync();
            await Task.WhenAll(yearsTask, officesTask, classesTask, sectionsTask, busRouteStopsTask, statesTask,
                districtsTask, municipalitiesTask, groupTypesTask, shiftTask).ConfigureAwait(false);

            var years = yearsTask.Result;
            var offices = officesTask.Result;
            var classes = classesTask.Result;
            var sections = sectionsTask.Result;
            var busRouteStops = busRouteStopsTask.Result;
            var states = statesTask.Result;
            var districts = districtsTask.Result;
            var municipalities = municipalitiesTask.Result;
            var groupTypes = groupTypesTask.Result;
            var shifts = shiftTask.Result;

            var importData = new DtoForBulkStudentImport();

            // Every row is turned into a request entry even when it has errors, so all problems
            // across the file are reported in one pass.
            foreach (var student in ExcelStudentImports)
            {
                // Year Id
                var ayearId = years.FirstOrDefault(x =>
                    x.SYear.Equals(student.Year, StringComparison.OrdinalIgnoreCase))?.AyearId ?? 0;
                if (ayearId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'Year', Row {ExcelStudentImports.IndexOf(student) + 2}: Year '{student.Year}' does not exist.");

                // Office Id
                var officeId = offices
                    .FirstOrDefault(x =>
                        x.Name.Equals(student.Office, StringComparison.OrdinalIgnoreCase))?.OfficeId ?? 0;
                if (officeId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'Office', Row {ExcelStudentImports.IndexOf(student) + 2}: Office '{student.Office}' does not exist.");

                // Class Id
                var classId = classes.FirstOrDefault(x =>
                    x.ClassName.Equals(student.ClassName, StringComparison.OrdinalIgnoreCase))?.ClassId ?? 0;
                if (classId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'Class Name', Row {ExcelStudentImports.IndexOf(student) + 2}: Class '{student.ClassName}' does not exist.");

                // section Id
                var sectionId = sections.FirstOrDefault(x =>
                    x.SectionName.Equals(student.SectionName, StringComparison.OrdinalIgnoreCase) &&
                    x.ClassID == classId)?.SectionID ?? 0;
                if (sectionId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'Section Name', Row {ExcelStudentImports.IndexOf(student) + 2}: Section '{student.SectionName}' does not exist.");

                // groupTypeId
                var groupTypeId = 0;
                // A blank group takes the first group of the resolved class, or 0 without a
                // message if there is none; a named group must match both name and class.
                if (string.IsNullOrWhiteSpace(student.GroupType))
                    groupTypeId = groupTypes
                        .FirstOrDefault(x =>
                            x.ClassID == classId)?.GroupID ?? 0;
                else
                {
                    groupTypeId = groupTypes
                        .FirstOrDefault(x =>
                            x.GroupType.Equals(student.GroupType, StringComparison.OrdinalIgnoreCase) &&
                            x.ClassID == classId)?.GroupID ?? 0;
                    if (groupTypeId <= 0)
                        ExcelErrorMsgs.Add(
                            $"Column 'Group Type', Row {ExcelStudentImports.IndexOf(student) + 2}: Group '{student.GroupType}' does not exist.");
                }

                // shiftId
                var shiftId = shifts.FirstOrDefault(x =>
                    x.ShiftName.Equals(student.ShiftName, StringComparison.OrdinalIgnoreCase))?.ShiftId ?? 0;
                if (shiftId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'Shift Name', Row {ExcelStudentImports.IndexOf(student) + 2}: Shift '{student.ShiftName}' does not exist.");

                // busStopId
                var busStopId = 0;
                var busRouteId = 0;
                // The bus stop is optional: a blank cell leaves both bus stop and route ids at 0
                // with no message.
                if (!string.IsNullOrWhiteSpace(student.BusStop))
                {
                    var busStop = busRouteStops.FirstOrDefault(x =>
                        x.BusStopName.Equals(student.BusStop, StringComparison.OrdinalIgnoreCase));
                    if (busStop == null)
                        ExcelErrorMsgs.Add(
                            $"Column 'Bus Stop', Row {ExcelStudentImports.IndexOf(student) + 2}: Bus stop '{student.BusStop}' does not exist.");
                    else
                    {
                        // These lookups use the same predicate as the one above, so they read the
                        // ids from the same first matching entry.
                        busStopId = busRouteStops.FirstOrDefault(x =>
                            x.BusStopName.Equals(student.BusStop, StringComparison.OrdinalIgnoreCase))?.BusStopId ?? 0;
                        busRouteId = busRouteStops.FirstOrDefault(x =>
                            x.BusStopName.Equals(student.BusStop, StringComparison.OrdinalIgnoreCase))?.RouteId ?? 0;
                    }
                }

                // state
                var stateId = states.FirstOrDefault(x => x.StateName.Equals(student.Zone, StringComparison.OrdinalIgnoreCase))
                    ?.StateId ?? 0;
                if (stateId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'Zone', Row {ExcelStudentImports.IndexOf(student) + 2}: Zone '{student.Zone}' does not exist.");

                // district
                var districtId = districts
                    .FirstOrDefault(x =>
                        x.DistrictName.Equals(student.District, StringComparison.OrdinalIgnoreCase))
                    ?.DistrictId ?? 0;
                if (districtId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'District', Row {ExcelStudentImports.IndexOf(student) + 2}: District '{student.District}' does not exist.");

                // vdc
                var vdcId = municipalities
                    .FirstOrDefault(x => x.VdcName.Equals(student.Vdc, StringComparison.OrdinalIgnoreCase))
                    ?.VdcId ?? 0;
                if (vdcId <= 0)
                    ExcelErrorMsgs.Add(
                        $"Column 'VDC', Row {ExcelStudentImports.IndexOf(student) + 2}: VDC '{student.Vdc}' does not exist.");

                // Gender
                if (!student.Gender
                        .Equals(GenderTypes.Male.ToString(), StringComparison.OrdinalIgnoreCase) &&
                    !student.Gender
                        .Equals(GenderTypes.Female.ToString(), StringComparison.OrdinalIgnoreCase) &&
                    !student.Gender.Equals(GenderTypes.Other.ToString(), StringComparison.OrdinalIgnoreCase))
                    ExcelErrorMsgs.Add(
                        $"Column 'Gender', Row {ExcelStudentImports.IndexOf(student) + 2}: Gender '{student.Gender}' is invalid.");
                
                // Ids are narrowed to short for the fields that take that type.
                var formattedStudent = new DtoForStudentImport()
                {
                    FirstName = student.FirstName,
                    LastName = student.LastName,
                    Dob = student.Dob,
                    Gender = student.Gender,
                    YearId = ayearId,
                    AdmYearID = ayearId,
                    OfficeId = officeId,
                    StudentDetails =
                    [
                        new()
                        {
                            RollNo = (short)student.RollNo,
                            ClassId = classId,
                            SectionId = sectionId,
                            BusStopId = (short)busStopId,
                            BusRouteId = (short)busRouteId,
                            DsBr = ScomsConfig.Dsbr.FirstOrDefault(),
                            GroupId = (short)groupTypeId,
                            ShiftId = shiftId,
                            YearId = ayearId,
                            AYearId = ayearId,
                            OfficeId = officeId,
                            IsActive = "C"
                        }
                    ],
                    Parent = new()
                    {
                        PFirstName = student.FatherFirstName,
                        PLastName = student.FatherLastName,
                        MFirstName = student.MotherFirstName,
                        MLastName = student.MotherLastName,
                        MobileNo = student.FatherContactNo,
                        MMobileNo = student.MotherContactNo,
                        PhoneO = student.TelephoneNo,
                        PhoneR = student.TelephoneNo,
                        YearId = ayearId,
                        OfficeId = officeId,
                        ZoneID = (short)stateId,
                        DistrictID = (short)districtId,
                        VdcID = (short)vdcId
                    }
                };

                // The account object is created only when dues or an advance payment is present;
                // the two blocks below rely on it already existing.
                if (!string.IsNullOrWhiteSpace(student.DuesAmount) || !string.IsNullOrWhiteSpace(student.AdvancePay))
                {
                    formattedStudent.StudentAccount = new()
                    {
                        ClassId = classId,
                        YearId = ayearId,
                        OfficeId = officeId,
                        SectionId = sectionId,
                        GroupId = (short)groupTypeId,
                        ShiftId = shiftId,
                        IOfficeId = ScomsConfig.IOfficeId,
                        VOfficeId = ScomsConfig.VOfficeId,
                        DateTime = NepDate.NepaliDate.Now.ToString(),
                        LoginUserId = AuthResponse?.UserId
                    };
                }

                if (!string.IsNullOrWhiteSpace(student.DuesAmount))
                {
                    // Convert.ToDecimal throws on non-numeric text, which the general catch
                    // reports and which stops the whole import before anything is sent.
                    formattedStudent.StudentAccount.InvoiceDetails.Add(new()
                    {
                        Amount = Convert.ToDecimal(student.DuesAmount)
                    });
                }

                if (!string.IsNullOrWhiteSpace(student.AdvancePay))
                {
                    formattedStudent.StudentAccount.PaymentAccounts.Add(new()
                    {
                        AccountId = 301,
                        Amount = Convert.ToDecimal(student.AdvancePay),
                    });
                }
                importData.Students.Add(formattedStudent);
            }

            // Return if excel has errors
            if (ExcelErrorMsgs.Any())
                return;

            var response =
                await StudentInfoesClient.ImportBulkStudentsAsync(importData).ConfigureAwait(false);

            // A response that is not successful shows its message and keeps the panel open;
            // success shows the message and closes it.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess(response.Message);
            ShowImportStudentsPanel = false;
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The import button is always re-enabled and relabelled, whether the import succeeded,
            // failed or was stopped by errors.
            DisableImportStudentsPanelPrimaryBtn = false;
            ImportStudentsPanelPrimaryBtnText = "Import";
        }
    }

    #endregion
}
