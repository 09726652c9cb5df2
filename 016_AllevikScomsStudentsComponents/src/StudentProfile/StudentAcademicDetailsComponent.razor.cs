/*
 * Shows one student's academic records, one per year, and lets a permitted user edit a record in a
 * dialog. On startup it fetches the records first and then loads classes, houses, group types and
 * scholarship types at the same time. Opening a record loads the sections and groups for that
 * record's class. The dialog's dropdowns write straight into StudentDetails or into the selected
 * ShiftSection and BusRouteStop objects. On save the code checks the form, copies the selected ids
 * into the record, works out how the bus stop changed, sends the update, reloads the list and
 * tells the parent component. PrepareExportData builds the shared header, columns and rows used by
 * both the PDF and Excel exports.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    /// <summary>
    /// The whole UI is built in the BuildRenderTree override. All UI state lives in public
    /// properties that the handlers change. Handlers are wired with EventCallback.Factory on this
    /// component, so Blazor re-renders after each one finishes.
    /// </summary>
    public class StudentAcademicDetailsComponent : ComponentBase
    {
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IScholarshipTypeClient ScholarshipTypeClient { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IStudentSectionClient StudentSectionClient { get; set; }
        [Inject] public ILocalStorageService LocalStorage { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Parameter] public Func<string, Task>? OnPdfExport { get; set; }
        /// <summary>
        /// Passed only to the edit dialog as its theme colour.
        /// </summary>
        [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        [Parameter] public EventCallback RefreshStudentProfile { get; set; }
        /// <summary>
        /// Read by LoadStudentDetailsAsync, which runs only during initialisation and after a
        /// successful save. Changing this parameter later does not refetch by itself.
        /// </summary>
        [Parameter] public int StudentId { get; set; }
        /// <summary>
        /// Each ShowGrid flag controls both a header cell in GridHeader and the matching cell in
        /// GridRow, so the two blocks must keep the same order and conditions or the columns will
        /// shift.
        /// </summary>
        [Parameter] public bool ShowGridYear { get; set; } = true;
        [Parameter] public bool ShowGridClass { get; set; } = true;
        [Parameter] public bool ShowGridSection { get; set; } = true;
        [Parameter] public bool ShowGridRollNo { get; set; } = true;
        [Parameter] public bool ShowGridSymbolNo { get; set; } = true;
        [Parameter] public bool ShowGridRegNo { get; set; } = true;
        [Parameter] public bool ShowGridBusStop { get; set; } = true;
        [Parameter] public bool ShowGridScholarship { get; set; } = true;
        [Parameter] public bool ShowGridPrimaryContact { get; set; } = true;
        [Parameter] public bool ShowGridAction { get; set; } = true;
        /// <summary>
        /// Fills the header block of both exports. When it is null, every header value is null.
        /// </summary>
        [Parameter] public StudentInfoDto PdfStudentInfo { get; set; }
        /// <summary>
        /// SubMenuId, ApplicationUrl and MenuUrl are passed to MenuService.GetSubMenu, with a
        /// leading slash added to each URL.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// When true, hides the toolbar row and every edit button, leaving only the data view and
        /// the dialog.
        /// </summary>
        [Parameter] public bool ShowStaticActionsOnly { get; set; }
        /// <summary>
        /// Page size for the mobile list view only; the desktop grid is paged by ScomsGrid itself.
        /// </summary>
        [Parameter] public int ListViewPageSize { get; set; } = 3;
        /// <summary>
        /// Null until the first fetch succeeds. It is the data source for the grid, the list view
        /// and the exports, and its Count decides whether Class is read-only.
        /// </summary>
        public List<DtoForStudentDetail> StudentDetailsList { get; set; }
        /// <summary>
        /// Assigned only by the reference capture in the desktop grid branch. The search box, which
        /// exists only in that branch, relies on it.
        /// </summary>
        public ScomsGrid<DtoForStudentDetail> StudentDetailsGrid { get; set; }
        /// <summary>
        /// The record being edited. Every dialog field reads from it and writes back to it.
        /// </summary>
        public DtoForStudentDetail StudentDetails { get; set; }
        public List<DtoForStudentClasses> StudentClasses { get; set; }
        /// <summary>
        /// Starts empty and is replaced by the sections fetched for each chosen class.
        /// </summary>
        public List<DtoForShiftSection> ShiftSections { get; set; } = [];
        /// <summary>
        /// AllGroupTypes holds every group type loaded at startup. GroupTypes is the subset for the
        /// current class and feeds the Group dropdown.
        /// </summary>
        public List<DtoForGroupType> AllGroupTypes { get; set; }
        public List<DtoForGroupType> GroupTypes { get; set; }
        public List<DtoForHouse> Houses { get; set; }
        public List<DtoForBusRouteStop> BusRouteStops { get; set; }
        public bool ShowEditDetailsForm { get; set; }
        /// <summary>
        /// The chosen bus route stop. On save its RouteId and BusStopId replace the record's bus
        /// ids. When it is null, the record's own bus ids are kept.
        /// </summary>
        public DtoForBusRouteStop BusRouteStop { get; set; }
        /// <summary>
        /// The chosen shift/section object. Validation requires it, and on save it is the only
        /// source of SectionId and ShiftId.
        /// </summary>
        public DtoForShiftSection ShiftSection { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        /// <summary>
        /// The dialog's primary button state. It is switched to disabled with the text
        /// "Updating..." during a save and restored in the finally block.
        /// </summary>
        public bool DisableEditDetailsDialogPrimaryBtn { get; set; }
        public string EditDetailsDialogPrimaryBtnText { get; set; }
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// ShowSpinner replaces the whole view. ShowEditSpinner replaces only the dialog body while
        /// a record's sections load.
        /// </summary>
        public bool ShowEditSpinner { get; set; }
        /// <summary>
        /// The record's bus stop id when the dialog was opened. On save it is compared with the new
        /// stop id to work out ChangeStatus.
        /// </summary>
        public short ExistingBusStopId { get; set; }
        /// <summary>
        /// Supplies the toolbar Actions and the OperationPermissions that decide whether edit
        /// buttons appear.
        /// </summary>
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// Checked for "Orgn Admin" when deciding whether the Class dropdown is read-only.
        /// </summary>
        public List<string> UserRoles { get; set; }
        public bool BusStopVisibility { get; set; } = true;
        /// <summary>
        /// Stays false until the first class load after a record is opened. While false,
        /// LoadSectionsAndGroupsByClassAsync keeps the record's saved section, group and shift;
        /// once true, choosing another class clears them.
        /// </summary>
        public bool InitializedClassDropdown { get; set; } = false;
        /// <summary>
        /// Feeds the Scholarship Type dropdown and gives FreeTypeChanged its default type.
        /// </summary>
        public List<DtoForScholarshipType> ScholarshipTypes { get; set; }
        /// <summary>
        /// Error messages for the academic details validation
        /// </summary>
        public List<string> ErrorMessage { get; set; } = new List<string>();

        /// <summary>
        /// Loads the records first so they can render, then loads the master data the edit dialog
        /// needs, then reads office details and the user's roles.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // LoadStudentDetailsAsync clears this flag in its own finally block, so the
                // records appear while the master-data requests below are still running.
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // Awaited before any master-data request starts, so a slow lookup cannot hold back
                // the records.
                await LoadStudentDetailsAsync().ConfigureAwait(false);
                // --- CONCURRENT DATA LOADING START ---
                // 1. Define the tasks (but don't await them yet)
                var studentClassesTask = Task.Run(() => MasterDataService.GetClassesAsync());
                // Each call is started with Task.Run so all five requests are in flight together
                // before Task.WhenAll waits for them.
                var housesTask = Task.Run(() => MasterDataService.GetHousesAsync());
                var shiftsTask = Task.Run(() => MasterDataService.GetShiftsAsync());
                var groupTypesTask = Task.Run(() => MasterDataService.GetGroupTypesAsync());
                var scholarshipTypesTask = Task.Run(async () => await ScholarshipTypeClient.GetScholarshipsAsync().ConfigureAwait(false));
                // 2. WAIT for all of them to complete in parallel
                await Task.WhenAll(studentClassesTask, housesTask, shiftsTask, groupTypesTask, scholarshipTypesTask).ConfigureAwait(false);
                // 3. Assign results to properties
                StudentClasses = studentClassesTask.Result;
                Houses = housesTask.Result;
                AllGroupTypes = groupTypesTask.Result;
                ScholarshipTypes = scholarshipTypesTask.Result;
                // --- CONCURRENT DATA LOADING END ---
                OfficeDetail = await LocalStorage.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                UserRoles = await AuthService.GetRolesFromClaimAsync(AuthStateProvider).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared HandleException helper. Any other exception shows
                // its message as an error toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // No explicit StateHasChanged call is needed here, because Blazor re-renders once
                // OnInitializedAsync completes.
                ShowSpinner = false;
            }
        }
        #region Handle Student Academic Details
        /// <summary>
        /// Called during initialisation and after each successful save. On failure
        /// StudentDetailsList keeps its previous value, which is null on the first load.
        /// </summary>
        private async Task LoadStudentDetailsAsync()
        {
            try
            {
                ShowSpinner = true;
                StudentDetailsList = await StudentInfoesClient.GetAcademicDetailsAsync(StudentId).ConfigureAwait(false);
                // ConfigureAwait(false) may resume off the renderer's context, so the re-render is
                // sent back through InvokeAsync.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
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
                // Runs even when the fetch fails, so the spinner is always removed and the view
                // shows the current list.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        #endregion

        #region Handle Edit Details
        /// <summary>
        /// Called by a row's edit button. It points StudentDetails at the row, opens the dialog,
        /// loads that class's sections and groups, and then matches the saved section and bus stop
        /// to dropdown items.
        /// </summary>
        private async Task OpenEditDetailsFormAsync(DtoForStudentDetail studentDetails)
        {
            try
            {
                // Because this is an async event handler, Blazor renders once the first await
                // yields. The dialog therefore opens showing the spinner until the sections
                // arrive.
                ShowEditSpinner = true;
                // This is reset on every open so that loading the record's sections does not
                // clear its saved section and group.
                InitializedClassDropdown = false;
                StudentDetails = studentDetails;
                EditDetailsDialogPrimaryBtnText = "Update";
                DisableEditDetailsDialogPrimaryBtn = false;
                // Set before the awaited load so that render shows the dialog, with
                // BuildEditDetailsForm showing the spinner.
                ShowEditDetailsForm = true;

                // A class id of 0 means no class, so no sections or groups are fetched and the
                // Shift/Section list keeps whatever it held before.
                if (StudentDetails.ClassId > 0)
                    await LoadSectionsAndGroupsByClassAsync(StudentDetails.ClassId).ConfigureAwait(false);
                // Finds the saved section in the list just loaded. If no item matches,
                // ShiftSection is null and validation will ask the user to choose one.
                ShiftSection = StudentDetails.SectionId > 0
                    ? ShiftSections?.FirstOrDefault(x => x.SectionId == StudentDetails?.SectionId)
                    : null;
                // The saved stop is matched by BusStopId. When BusRouteStops is null or has no
                // match, BusRouteStop is null and the save keeps the record's bus ids.
                BusRouteStop = BusRouteStops?.FirstOrDefault(x => x.BusStopId == StudentDetails?.BusStopId);
                BusStopVisibility = StudentDetails.DsBr == "Boarder" ? false : true;
                // A "Boarder" record gets route id 0 at open time, and other records keep their
                // route id, with null becoming 0.
                StudentDetails.BusRouteId = StudentDetails.DsBr == "Boarder" ? (short)0 : StudentDetails?.BusRouteId ?? (short)0;
                // Taken after the record is loaded so that ChangeStatus compares the stop at open
                // time with the stop at save time.
                ExistingBusStopId = StudentDetails?.BusStopId ?? (short)0;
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
                ShowEditSpinner = false;
            }
        }
        /// <summary>
        /// Receives the dialog's OnClose flag. False closes without saving. True validates and then
        /// sends the update.
        /// </summary>
        private async Task HandleEditDetailsDialogAsync(bool status)
        {
            if (!status)
            {
                ShowEditDetailsForm = false;
                // Nothing is sent to the server on this path.
                return;
            }
            // Validation stops at its first failure, so the toast shows one message and the dialog
            // stays open for correction.
            ErrorMessage = StudentAcademicDetailsValidation();
            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage?.FirstOrDefault());
                return;
            }
            // Disabling the button first stops a second click from starting another update while
            // this one is running.
            DisableEditDetailsDialogPrimaryBtn = true;
            EditDetailsDialogPrimaryBtnText = "Updating...";
            try
            {
                // The ids are copied from the selected dropdown objects. A missing selection
                // keeps the record's bus ids, and a stop id of 0 counts as no stop in the status below.
                StudentDetails.BusRouteId = BusRouteStop?.RouteId ?? StudentDetails.BusRouteId;
                StudentDetails.BusStopId = BusRouteStop?.BusStopId ?? StudentDetails.BusStopId;
                // Validation has already required a non-null ShiftSection, so these take the
                // selected item's ids. The zero fallback does not apply on this path.
                StudentDetails.SectionId = ShiftSection?.SectionId ?? 0;
                StudentDetails.ShiftId = ShiftSection?.ShiftId ?? 0;
                var studentDetail = StudentDetails;
                // Example: a stop of 0 at open and 5 at save gives Added; 5 then 0 gives Removed;
                // 5 then 7 gives Changed; 5 then 5, or 0 then 0, gives NoChange.
                studentDetail.ChangeStatus =
                    (ExistingBusStopId == 0 && StudentDetails.BusStopId > 0)
                        ? TransportationChangeStatus.Added
                    : (ExistingBusStopId > 0 && StudentDetails.BusStopId == 0) ? TransportationChangeStatus.Removed
                    : (ExistingBusStopId > 0 && StudentDetails.BusStopId > 0 && ExistingBusStopId != StudentDetails.BusStopId)
                        ? TransportationChangeStatus.Changed
                    : TransportationChangeStatus.NoChange;
                // A returned failure shows response.Message and leaves the dialog open. Thrown
                // exceptions go to the catch blocks below.
                Response response = await StudentInfoesClient.UpdateStudentDetailAsync(StudentDetails).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Student details updated successfully");
                    // The list is reloaded before the dialog closes, so the grid shows the saved
                    // values. The parent's RefreshStudentProfile is raised last.
                    await LoadStudentDetailsAsync().ConfigureAwait(false);
                    ShowEditDetailsForm = false;
                    // Sent through InvokeAsync because ConfigureAwait(false) may have left the
                    // renderer's context.
                    await InvokeAsync(() => RefreshStudentProfile.InvokeAsync()).ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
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
                // Runs on success and failure alike, so after an error the user can press Update
                // again.
                DisableEditDetailsDialogPrimaryBtn = false;
                EditDetailsDialogPrimaryBtnText = "Update";
            }
        }
        /// <summary>
        /// Clears and reuses the ErrorMessage list and returns that same list. Checks run in a
        /// fixed order and return at the first failure, so the list holds at most one message.
        /// </summary>
        private List<string> StudentAcademicDetailsValidation()
        {
            ErrorMessage.Clear();
            // Written as !(x > 0), so both zero and negative ids count as missing.
            if (!(StudentDetails.ClassId > 0))
            {
                ErrorMessage.Add("Class is required");
                return ErrorMessage;
            }
            // Checks the dropdown selection, not StudentDetails.SectionId, because the section id
            // is copied into the record only after validation passes.
            if (ShiftSection is null)
            {
                ErrorMessage.Add("Shift/Section is required");
                return ErrorMessage;
            }
            if (!(StudentDetails.GroupId > 0))
            {
                ErrorMessage.Add("Group is required");
                return ErrorMessage;
            }
            // The enum is cast to int, so any member with value 0 or below counts as not chosen.
            // The same rule applies to PrimaryContact below.
            if (!((int)StudentDetails.ClassChangeStatus > 0))
            {
                ErrorMessage.Add("Class change status is required");
                return ErrorMessage;
            }
            if (!((int)StudentDetails.PrimaryContact > 0))
            {
                ErrorMessage.Add("Primary contact is required");
                return ErrorMessage;
            }
            if (!(StudentDetails.FreeId > 0))
            {
                ErrorMessage.Add("Scholarship is required");
                return ErrorMessage;
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Stores the new value and hides the bus stop for "Boarder". For a boarder it also clears
        /// both bus ids and the selected stop, which ChangeStatus then reports as Removed if a stop
        /// existed at open time.
        /// </summary>
        private void DsbrChanged(string value)
        {
            StudentDetails.DsBr = value;
            BusStopVisibility = StudentDetails.DsBr == "Boarder" ? false : true;
            if (value == "Boarder")
            {
                StudentDetails.BusStopId = 0;
                StudentDetails.BusRouteId = 0;
                BusRouteStop = null;
            }
        }
        /// <summary>
        /// Runs on dialog open and whenever the Class dropdown changes. It assigns ClassId itself,
        /// filters groups locally and fetches sections from the server.
        /// </summary>
        private async Task LoadSectionsAndGroupsByClassAsync(short classId)
        {
            try
            {
                StudentDetails.ClassId = classId;
                // Example: opening a record with class 3 and section 12 keeps section 12 because
                // the flag is false. If the user then picks class 4, the flag is true, so section,
                // group and shift are cleared.
                if (InitializedClassDropdown)
                {
                    StudentDetails.SectionId = 0;
                    StudentDetails.GroupId = 0;
                    StudentDetails.ShiftId = 0;
                    ShiftSection = null;
                }
                // Filters by ClassID with no server call. GroupTypes is null when AllGroupTypes
                // did not load.
                GroupTypes = AllGroupTypes?.Where(x => x.ClassID == classId).ToList();
                ShiftSections = await StudentSectionClient.ShiftSectionAsync(classId).ConfigureAwait(false);
                // Set only after the fetch succeeds. If it throws, the next class change still
                // keeps the saved section and group.
                InitializedClassDropdown = true;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// Clears the selection and both bus ids. The save then keeps those zeros, because a null
        /// BusRouteStop falls back to the record's own values.
        /// </summary>
        private void RemoveBus()
        {
            BusRouteStop = null;
            StudentDetails.BusRouteId = 0;
            StudentDetails.BusStopId = 0;
        }
        #endregion
        #region Handle export
        /// <summary>
        /// Builds the header, columns and rows shared by both exports. Each row is an anonymous
        /// object whose property order matches the exportColumns names, so the two must be changed
        /// together. It enumerates StudentDetailsList directly.
        /// </summary>
        private (string[][] headerDetails, List<string> columns, List<object> data) PrepareExportData()
        {
            // Prepare header details dynamically
            var headerDetails = new[]
            {
                new[] { "Student ID", PdfStudentInfo?.Id.ToString() },
                new[] { "Section", PdfStudentInfo?.SectionName },
                new[] { "Name", PdfStudentInfo?.StudentName },
                new[] { "Roll No.", PdfStudentInfo?.RollNo.ToString()},
                new[] { "Class", PdfStudentInfo?.ClassName}
            };
            // Prepare data source dynamically
            var exportData = StudentDetailsList
                .Select(x => new { x.Year, x.ClassName, x.SectionName, x.RollNo, x.SymbolNo, x.RegNo, x.BusStopName })
                .ToList<object>();
            // Prepare columns dynamically
            var exportColumns = new List<string>
            {
                "Year",
                "Class",
                "Section",
                "Roll No",
                "Symbol No",
                "Reg No",
                "Bus Stop"
            };
            // Both exports get the same tuple, so a column added here appears in PDF and Excel
            // alike.
            return (headerDetails, exportColumns, exportData);
        }
        /// <summary>
        /// No file name is passed, so the PDF name is chosen by ExportService.
        /// </summary>
        private async Task ExportToPdfAsync()
        {
            // Prepare dynamic export data
            var (headerDetails, columns, data) = PrepareExportData();
            // Export Academic Details List to PDF
            await ExportService.ExportToPdfAsync<object>(columns, data, headerDetails: headerDetails).ConfigureAwait(false);
        }
        private async Task ExportToExcelAsync()
        {
            // Prepare dynamic export data
            var (headerDetails, columns, data) = PrepareExportData();
            // Export Academic Details List to Excel
            var fileName = $"Academic_Details_{DateTime.Now.ToNepaliDate()}";
            await ExportService.ExportToExcelAsync<object>(columns, data, fileName, headerDetails: headerDetails).ConfigureAwait(false);
        }
        /// <summary>
        /// Example: a null list makes !null yield null, so ?? returns true; an empty list gives
        /// !false, which is true; any records give false. The button is enabled only when there is
        /// data.
        /// </summary>
        private bool DisableExportBtn()
        {
            // Set disabled only if the data source is empty or null
            return !StudentDetailsList?.Any() ?? true;
        }
        #endregion

        /// <summary>
        /// Bound to the Scholarship dropdown. A FreeId of 1 clears the type. Any other value picks
        /// the first loaded scholarship type, or 0 when the list is empty. This matches the render
        /// rule that shows Scholarship Type only when FreeId is above 1.
        /// </summary>
        private void FreeTypeChanged(short freeTypeId)
        {
            StudentDetails.FreeId = freeTypeId;
            if (StudentDetails.FreeId == 1)
            {
                StudentDetails.ScholarshipTypeId = 0;
            }
            else
            {
                var firstScholarship = ScholarshipTypes.FirstOrDefault();
                StudentDetails.ScholarshipTypeId = (short)(firstScholarship?.Id ?? 0);
            }
        }

        #region Render
        /// <summary>
        /// Shows either the spinner or the toolbar and the data view, then always adds the edit
        /// dialog. ShowDialog decides whether the dialog is visible. Sequence numbers are fixed
        /// literals so Blazor can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                if (!ShowStaticActionsOnly)
                {
                    builder.OpenElement(1, "div");
                    builder.AddAttribute(2, "class", "card mt-1");
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "card-header py-1 px-2");
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "class", "d-flex gap-1 flex-column flex-md-row align-items-md-center");
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "d-flex gap-1");
                    // One ScomsButton per SubMenu action. Its click is passed to ActionService
                    // with the action's Function, and its disabled state comes from
                    // ActionService.DisableBtn with the action's Method.
                    foreach (var action in SubMenu?.Actions)
                    {
                        builder.OpenComponent<ScomsButton>(9);
                        builder.AddComponentParameter(10, "Title", action?.Title);
                        builder.AddComponentParameter(11, "ButtonClass", action?.ButtonClass);
                        builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                        // A C# foreach gives each pass its own variable, so every button's lambda
                        // keeps its own action.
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
                    // The search box is added only off mobile, because it calls StudentDetailsGrid
                    // and the grid exists only in the desktop branch.
                    if (!ScomsConfig.IsMobileDevice)
                    {
                        builder.AddMarkupContent(18, "<div class=\"mx-auto\"></div>");
                        builder.OpenElement(19, "div");
                        builder.AddAttribute(20, "class", "flex-grow-1 flex-md-grow-0");
                        builder.OpenComponent<ScomsTextBox>(21);
                        builder.AddComponentParameter(22, "Placeholder", "Search");
                        builder.AddComponentParameter(23, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => StudentDetailsGrid.Search(e)));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Mobile devices get a paged card list, and other devices get ScomsGrid. Both bind
                // to StudentDetailsList.
                if (ScomsConfig.IsMobileDevice)
                {
                    builder.OpenComponent<ScomsListViewComponent<DtoForStudentDetail>>(24);
                    builder.AddComponentParameter(25, "Height", "94%");
                    builder.AddComponentParameter(26, "DataSource", StudentDetailsList);
                    builder.AddComponentParameter(27, "EnablePagination", true);
                    builder.AddComponentParameter(28, "PageSize", ListViewPageSize);
                    builder.AddComponentParameter(29, "CssClass", "mt-1");
                    builder.AddComponentParameter(30, "Style", "background-color: whitesmoke");
                    // Renders each record as a card with two columns of labelled values and an
                    // optional edit button.
                    builder.AddComponentParameter(31, "Template", (RenderFragment<DtoForStudentDetail>)(context => itemBuilder =>
                    {
                        itemBuilder.OpenElement(32, "div");
                        itemBuilder.AddAttribute(33, "class", "d-flex gap-2 align-items-center py-2");
                        itemBuilder.OpenElement(34, "div");
                        itemBuilder.AddAttribute(35, "class", "flex-grow-1");
                        itemBuilder.OpenElement(36, "div");
                        itemBuilder.AddAttribute(37, "class", "d-flex gap-1");
                        itemBuilder.OpenElement(38, "div");
                        itemBuilder.AddAttribute(39, "class", "flex-grow-1");
                        itemBuilder.OpenElement(40, "p");
                        itemBuilder.AddMarkupContent(41, "<strong>Year:</strong> ");
                        itemBuilder.AddContent(42, context?.Year);
                        itemBuilder.CloseElement();
                        itemBuilder.OpenElement(44, "p");
                        itemBuilder.AddMarkupContent(45, "<strong>Class:</strong> ");
                        itemBuilder.AddContent(46, context?.ClassName);
                        itemBuilder.CloseElement();
                        itemBuilder.OpenElement(48, "p");
                        itemBuilder.AddMarkupContent(49, "<strong>Section:</strong> ");
                        itemBuilder.AddContent(50, context?.SectionName);
                        itemBuilder.CloseElement();
                        itemBuilder.CloseElement();
                        itemBuilder.OpenElement(52, "div");
                        itemBuilder.AddAttribute(53, "class", "flex-grow-1");
                        itemBuilder.OpenElement(54, "p");
                        itemBuilder.AddMarkupContent(55, "<strong>Roll No.:</strong> ");
                        itemBuilder.AddContent(56, (object)context?.RollNo);
                        itemBuilder.CloseElement();
                        itemBuilder.OpenElement(58, "p");
                        itemBuilder.AddMarkupContent(59, "<strong>Scholarship:</strong> ");
                        // Shows the name of the ScholarShips member equal to FreeId, and nothing
                        // when no member matches.
                        itemBuilder.AddContent(60, Enum.GetName(typeof(ScholarShips), context?.FreeId));
                        itemBuilder.CloseElement();
                        itemBuilder.OpenElement(62, "p");
                        itemBuilder.AddMarkupContent(63, "<strong>Primary Contact:</strong> ");
                        itemBuilder.AddContent(64, (object)context?.PrimaryContact);
                        itemBuilder.CloseElement();
                        itemBuilder.CloseElement();
                        itemBuilder.CloseElement();
                        itemBuilder.CloseElement();
                        // The edit button needs Update permission and must not be in
                        // static-actions mode. It is the same rule the desktop Action column uses.
                        if ((SubMenu.OperationPermissions?.Contains(PermissionType.Update) ?? false) && !ShowStaticActionsOnly)
                        {
                            itemBuilder.OpenElement(65, "div");
                            itemBuilder.OpenElement(66, "button");
                            itemBuilder.AddAttribute(67, "style", "border:none;");
                            // Opens the dialog for this card's record through
                            // OpenEditDetailsFormAsync.
                            itemBuilder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditDetailsFormAsync(context)));
                            itemBuilder.AddAttribute(69, "ButtonClass", "p-0 m-0 brand-color");
                            itemBuilder.AddMarkupContent(70, "<i class=\"fa fa-edit\"></i>");
                            itemBuilder.CloseElement();
                            itemBuilder.CloseElement();
                        }
                        itemBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "maintain_table");
                    builder.OpenComponent<ScomsGrid<DtoForStudentDetail>>(73);
                    builder.AddComponentParameter(74, "ShowPagination", true);
                    builder.AddComponentParameter(75, "DataSource", StudentDetailsList);
                    // Header cells are added only for the enabled ShowGrid flags, in the same
                    // order as the row cells below.
                    builder.AddComponentParameter(76, "GridHeader", (RenderFragment)(headerBuilder =>
                    {
                        if (ShowGridYear)
                            headerBuilder.AddMarkupContent(77, "<th class=\"col\">Year</th>");
                        if (ShowGridClass)
                            headerBuilder.AddMarkupContent(78, "<th class=\"col\">Class</th>");
                        if (ShowGridSection)
                            headerBuilder.AddMarkupContent(79, "<th class=\"col\">Section</th>");
                        if (ShowGridRollNo)
                            headerBuilder.AddMarkupContent(80, "<th class=\"col\">Roll No</th>");
                        if (ShowGridSymbolNo)
                            headerBuilder.AddMarkupContent(81, "<th class=\"col\">Board Symbol No</th>");
                        if (ShowGridRegNo)
                            headerBuilder.AddMarkupContent(82, "<th class=\"col\">Board Reg No</th>");
                        if (ShowGridBusStop)
                            headerBuilder.AddMarkupContent(83, "<th class=\"col\">Bus Stop</th>");
                        if (ShowGridScholarship)
                            headerBuilder.AddMarkupContent(84, "<th class=\"col\">Scholarship</th>");
                        if (ShowGridPrimaryContact)
                            headerBuilder.AddMarkupContent(85, "<th class=\"col\">Primary Contact</th>");
                        if (ShowGridAction)
                            headerBuilder.AddMarkupContent(86, "<th class=\"col\">Action</th>");
                    }));
                    // Renders one row per record. Each cell is guarded by the same flag as its
                    // header.
                    builder.AddComponentParameter(87, "GridRow", (RenderFragment<DtoForStudentDetail>)(context => rowBuilder =>
                    {
                        if (ShowGridYear)
                        {
                            rowBuilder.OpenElement(88, "td");
                            rowBuilder.AddAttribute(89, "class", "col");
                            rowBuilder.AddContent(90, context?.Year);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridClass)
                        {
                            rowBuilder.OpenElement(91, "td");
                            rowBuilder.AddAttribute(92, "class", "col");
                            rowBuilder.AddContent(93, context?.ClassName);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridSection)
                        {
                            rowBuilder.OpenElement(94, "td");
                            rowBuilder.AddAttribute(95, "class", "col");
                            rowBuilder.AddContent(96, context?.SectionName);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridRollNo)
                        {
                            rowBuilder.OpenElement(97, "td");
                            rowBuilder.AddAttribute(98, "class", "col");
                            rowBuilder.AddContent(99, (object)context?.RollNo);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridSymbolNo)
                        {
                            rowBuilder.OpenElement(100, "td");
                            rowBuilder.AddAttribute(101, "class", "col");
                            rowBuilder.AddContent(102, context?.SymbolNo);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridRegNo)
                        {
                            rowBuilder.OpenElement(103, "td");
                            rowBuilder.AddAttribute(104, "class", "col");
                            rowBuilder.AddContent(105, context?.RegNo);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridBusStop)
                        {
                            rowBuilder.OpenElement(106, "td");
                            rowBuilder.AddAttribute(107, "class", "col");
                            rowBuilder.AddContent(108, context?.BusStopName);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridScholarship)
                        {
                            rowBuilder.OpenElement(109, "td");
                            rowBuilder.AddAttribute(110, "class", "col");
                            // Uses the same enum-name lookup as the mobile card.
                            rowBuilder.AddContent(111, Enum.GetName(typeof(ScholarShips), context?.FreeId));
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridPrimaryContact)
                        {
                            rowBuilder.OpenElement(112, "td");
                            rowBuilder.AddAttribute(113, "class", "col");
                            rowBuilder.AddContent(114, (object)context?.PrimaryContact);
                            rowBuilder.CloseElement();
                        }
                        if (ShowGridAction)
                        {
                            // The Action cell is still added when the user lacks permission,
                            // leaving it empty so the row keeps the same number of cells as the
                            // header.
                            rowBuilder.OpenElement(115, "td");
                            rowBuilder.AddAttribute(116, "class", "col");
                            if ((SubMenu.OperationPermissions?.Contains(PermissionType.Update) ?? false) && !ShowStaticActionsOnly)
                            {
                                rowBuilder.OpenElement(117, "button");
                                rowBuilder.AddAttribute(118, "style", "border:none;");
                                rowBuilder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditDetailsFormAsync(context)));
                                rowBuilder.AddAttribute(120, "ButtonClass", "p-0 m-0 brand-color");
                                rowBuilder.AddMarkupContent(121, "<i class=\"fa fa-edit\"></i>");
                                rowBuilder.CloseElement();
                            }
                            rowBuilder.CloseElement();
                        }
                    }));
                    // Stores the grid instance so the search box can call its Search method.
                    builder.AddComponentReferenceCapture(122, grid => StudentDetailsGrid = (ScomsGrid<DtoForStudentDetail>)grid);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }
            // The dialog stays in the render tree in every state, including while the main spinner
            // shows, and ShowDialog controls its visibility.
            builder.OpenComponent<ScomsDialog>(123);
            // The dialog reports true for its primary button and false otherwise, which selects
            // the save or close path in HandleEditDetailsDialogAsync.
            builder.AddComponentParameter(124, "OnClose", EventCallback.Factory.Create<bool>(this, HandleEditDetailsDialogAsync));
            builder.AddComponentParameter(125, "Width", "1200px");
            builder.AddComponentParameter(126, "DisablePrimaryButton", DisableEditDetailsDialogPrimaryBtn);
            builder.AddComponentParameter(127, "PrimaryButtonText", EditDetailsDialogPrimaryBtnText);
            builder.AddComponentParameter(128, "ThemeColor", ThemeColor);
            builder.AddComponentParameter(129, "ShowDialog", ShowEditDetailsForm);
            builder.AddAttribute(130, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(131, "Edit Details");
            }));
            // BuildEditDetailsForm is called again on each render, so the fields always show the
            // current StudentDetails values.
            builder.AddAttribute(132, "ChildContent", (RenderFragment)BuildEditDetailsForm);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the edit form as a grid of fields. Each field reads from StudentDetails or from a
        /// selected object and writes back through its change callback.
        /// </summary>
        private void BuildEditDetailsForm(RenderTreeBuilder builder)
        {
            // Returns early so that no field reads StudentDetails while a record is still being
            // opened.
            if (ShowEditSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(133);
                builder.CloseComponent();
                return;
            }
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "row");

            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(138);
            builder.AddComponentParameter(139, "Label", "Class");
            builder.AddComponentParameter(140, "EnableFilter", true);
            builder.AddComponentParameter(141, "EnableRequiredSymbol", true);
            // Example: with two records and roles lacking "Orgn Admin", Class is read-only. With
            // one record, or when UserRoles is null (null == false is false), Class stays
            // editable.
            builder.AddComponentParameter(142, "ReadOnly", StudentDetailsList?.Count > 1 && UserRoles?.Contains("Orgn Admin") == false);
            builder.AddComponentParameter(143, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(144, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(145, "SelectedValue", StudentDetails.ClassId);
            // A change goes to LoadSectionsAndGroupsByClassAsync, which assigns ClassId and
            // reloads the Shift/Section and Group lists.
            builder.AddComponentParameter(146, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, LoadSectionsAndGroupsByClassAsync));
            builder.AddComponentParameter(147, "Placeholder", "Class");
            builder.AddComponentParameter(148, "DataSource", (IEnumerable<DtoForStudentClasses>)StudentClasses);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(150, "div");
            builder.AddAttribute(151, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>(152);
            builder.AddComponentParameter(153, "Label", "Shift/Section");
            builder.AddComponentParameter(154, "EnableFilter", true);
            builder.AddComponentParameter(155, "EnableRequiredSymbol", true);
            // The item is its own value, so the selection is the DtoForShiftSection object taken
            // from ShiftSections.
            builder.AddComponentParameter(156, "GetItemValue", new Func<DtoForShiftSection, DtoForShiftSection>(item => item));
            builder.AddComponentParameter(157, "GetItemText", new Func<DtoForShiftSection, string>(item => item.ShiftSection));
            builder.AddComponentParameter(158, "Placeholder", "Shift/Section");
            builder.AddComponentParameter(159, "DataSource", (IEnumerable<DtoForShiftSection>)ShiftSections);
            builder.AddComponentParameter(160, "SelectedValue", ShiftSection);
            // Only ShiftSection is updated here. SectionId and ShiftId are copied into the record
            // during the save.
            builder.AddComponentParameter(161, "SelectedValueChanged", EventCallback.Factory.Create<DtoForShiftSection>(this, value => ShiftSection = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(165);
            builder.AddComponentParameter(166, "Label", "Group");
            builder.AddComponentParameter(167, "EnableFilter", true);
            builder.AddComponentParameter(168, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(169, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
            builder.AddComponentParameter(170, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
            builder.AddComponentParameter(171, "Placeholder", "Group");
            // Lists only the groups filtered for the current class.
            builder.AddComponentParameter(172, "DataSource", (IEnumerable<DtoForGroupType>)GroupTypes);
            builder.AddComponentParameter(173, "SelectedValue", StudentDetails.GroupId);
            builder.AddComponentParameter(174, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.GroupId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(176, "div");
            builder.AddAttribute(177, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForHouse>>(178);
            builder.AddComponentParameter(179, "Label", "House");
            builder.AddComponentParameter(180, "EnableFilter", true);
            // The house id is cast to short to match HouseId.
            builder.AddComponentParameter(181, "GetItemValue", new Func<DtoForHouse, short>(item => (short)item.Id));
            builder.AddComponentParameter(182, "GetItemText", new Func<DtoForHouse, string>(item => item.HouseName));
            builder.AddComponentParameter(183, "Placeholder", "House");
            builder.AddComponentParameter(184, "DataSource", (IEnumerable<DtoForHouse>)Houses);
            builder.AddComponentParameter(185, "SelectedValue", StudentDetails.HouseId);
            builder.AddComponentParameter(186, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.HouseId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(188, "div");
            builder.AddAttribute(189, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<short, string>>(190);
            builder.AddComponentParameter(191, "Label", "Scholarship");
            builder.AddComponentParameter(192, "EnableFilter", true);
            builder.AddComponentParameter(193, "EnableRequiredSymbol", true);
            // Items are the ScholarShips member names. Each value is parsed back to the enum and
            // converted to a short, which must equal the FreeId stored on the record.
            builder.AddComponentParameter(194, "GetItemValue", new Func<string, short>(item => Convert.ToInt16(Enum.Parse(typeof(ScholarShips), item))));
            builder.AddComponentParameter(195, "GetItemText", new Func<string, string>(item => item.ToString()));
            builder.AddComponentParameter(196, "SelectedValue", StudentDetails.FreeId);
            // A change goes to FreeTypeChanged, which also resets or defaults the scholarship
            // type.
            builder.AddComponentParameter(197, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, FreeTypeChanged));
            builder.AddComponentParameter(198, "Placeholder", "Scholarship");
            builder.AddComponentParameter(199, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(ScholarShips)));
            builder.CloseComponent();
            builder.CloseElement();

            // The Scholarship Type dropdown appears only when FreeId is above 1, so a FreeId of 0
            // or 1 hides it.
            if (StudentDetails.FreeId > 1)
            {
                builder.OpenElement(200, "div");
                builder.AddAttribute(201, "class", "col-md-3 mb-2");
                builder.OpenComponent<ScomsDropdownList<short, DtoForScholarshipType>>(202);
                builder.AddComponentParameter(203, "Label", "Scholarship Type");
                builder.AddComponentParameter(204, "EnableFilter", true);
                builder.AddComponentParameter(205, "EnableRequiredSymbol", true);
                builder.AddComponentParameter(206, "GetItemValue", new Func<DtoForScholarshipType, short>(item => (short)item.Id));
                builder.AddComponentParameter(207, "GetItemText", new Func<DtoForScholarshipType, string>(item => item.Type));
                builder.AddComponentParameter(208, "Placeholder", "Scholarship Type");
                builder.AddComponentParameter(209, "DataSource", (IEnumerable<DtoForScholarshipType>)ScholarshipTypes);
                builder.AddComponentParameter(210, "SelectedValue", StudentDetails.ScholarshipTypeId);
                builder.AddComponentParameter(211, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.ScholarshipTypeId = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(212, "div");
            builder.AddAttribute(213, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<PrimaryContact, string>>(214);
            builder.AddComponentParameter(215, "EnableFilter", true);
            builder.AddComponentParameter(216, "Label", "Primary Contact");
            builder.AddComponentParameter(217, "EnableRequiredSymbol", true);
            // Items are the PrimaryContact member names. Each is parsed to the enum for its value,
            // and EnumHelper.GetDescription supplies its label.
            builder.AddComponentParameter(218, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(PrimaryContact)));
            builder.AddComponentParameter(219, "GetItemValue", new Func<string, PrimaryContact>(item => (PrimaryContact)Enum.Parse(typeof(PrimaryContact), item)));
            builder.AddComponentParameter(220, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((PrimaryContact)Enum.Parse(typeof(PrimaryContact), item))));
            builder.AddComponentParameter(221, "Placeholder", "Primary Contact");
            builder.AddComponentParameter(222, "SelectedValue", StudentDetails.PrimaryContact);
            builder.AddComponentParameter(223, "SelectedValueChanged", EventCallback.Factory.Create<PrimaryContact>(this, value => StudentDetails.PrimaryContact = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(225, "div");
            builder.AddAttribute(226, "class", "col-md-3 mb-2");
            // A short-typed numeric box, so the roll number keeps the record's short type.
            builder.OpenComponent<ScomsNumericTextBox<short>>(227);
            builder.AddComponentParameter(228, "Placeholder", "Roll No.");
            builder.AddComponentParameter(229, "Label", "Roll No.");
            builder.AddComponentParameter(230, "Value", StudentDetails.RollNo);
            builder.AddComponentParameter(231, "ValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.RollNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(233, "div");
            builder.AddAttribute(234, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsTextBox>(235);
            builder.AddComponentParameter(236, "Placeholder", "Board Registration No.");
            builder.AddComponentParameter(237, "Label", "Board Registration No.");
            builder.AddComponentParameter(238, "Value", StudentDetails.RegNo);
            builder.AddComponentParameter(239, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentDetails.RegNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(241, "div");
            builder.AddAttribute(242, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsTextBox>(243);
            builder.AddComponentParameter(244, "Placeholder", "Board Symbol No.");
            builder.AddComponentParameter(245, "Label", "Board Symbol No.");
            builder.AddComponentParameter(246, "Value", StudentDetails.SymbolNo);
            builder.AddComponentParameter(247, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentDetails.SymbolNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(249, "div");
            builder.AddAttribute(250, "class", "col-md-3 mb-2");
            // Uses the same enum pattern as Primary Contact. A value of 0 or below fails
            // validation.
            builder.OpenComponent<ScomsDropdownList<StudentClassChangeStatus, string>>(251);
            builder.AddComponentParameter(252, "EnableFilter", true);
            builder.AddComponentParameter(253, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(254, "SelectedValue", StudentDetails.ClassChangeStatus);
            builder.AddComponentParameter(255, "Label", "Class Status");
            builder.AddComponentParameter(256, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(StudentClassChangeStatus)));
            builder.AddComponentParameter(257, "GetItemValue", new Func<string, StudentClassChangeStatus>(item => (StudentClassChangeStatus)Enum.Parse(typeof(StudentClassChangeStatus), item)));
            builder.AddComponentParameter(258, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((StudentClassChangeStatus)Enum.Parse(typeof(StudentClassChangeStatus), item))));
            builder.AddComponentParameter(259, "Placeholder", "Class Status");
            builder.AddComponentParameter(260, "SelectedValueChanged", EventCallback.Factory.Create<StudentClassChangeStatus>(this, value => StudentDetails.ClassChangeStatus = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(261, "div");
            builder.AddAttribute(262, "class", "col-md-3 mb-2");
            builder.OpenElement(263, "div");
            builder.AddAttribute(264, "class", "h-100 d-flex align-items-end");
            // Writes IsCurrent straight into the record. This field has no validation.
            builder.OpenComponent<ScomsCheckbox>(265);
            builder.AddComponentParameter(266, "Label", "Current");
            builder.AddComponentParameter(267, "Checked", StudentDetails.IsCurrent);
            builder.AddComponentParameter(268, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => StudentDetails.IsCurrent = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion
    }
}
