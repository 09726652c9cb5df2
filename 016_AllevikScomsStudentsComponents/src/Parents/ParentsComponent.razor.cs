/*
 * Shows a parents dashboard as a Blazor component whose markup is built in code: menu actions, a
 * status filter, search and a column chooser above a sorted, paged grid. Three dialogs sit
 * alongside it: delete, a mobile-number check and an add form. OnInitializedAsync reads the
 * sub-menu, organisation info, year, office and page size, then calls LoadParentsAsync. Every
 * successful add, edit or delete calls LoadParentsAsync again. Adding a parent takes two steps:
 * ParentProfileAsync first checks the mobile number, and the add form opens only when no parent
 * has it. Each dialog's flags are set by an Open method and restored in its Submit method's
 * finally block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.AutoComplete;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.ParentProfile;
using System.Linq.Expressions;
using System.Net;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Parents
{
    /// <summary>
    /// Derives from ComponentBase and overrides BuildRenderTree, so every visible element, binding
    /// and event handler below comes from the builder calls in that method. The injected properties
    /// are filled by the DI container before OnInitializedAsync runs.
    /// </summary>
    public class ParentsComponent : ComponentBase
    {
        /// <summary>
        /// Supplies address suggestions. Both autocomplete input handlers query it with the raw
        /// text the user typed.
        /// </summary>
        [Inject]
        public IAddressClient AddressClient { get; set; } = default!;

        /// <summary>
        /// Read once at start-up for the occupation list. Both occupation dropdowns in the add form
        /// bind to that one list.
        /// </summary>
        [Inject]
        public IMasterDataService MasterDataService { get; set; } = default!;

        /// <summary>
        /// Receives the column headings and row objects built by PrepareExportData, for both PDF
        /// and Excel output.
        /// </summary>
        [Inject]
        public IExportService ExportService { get; set; } = default!;

        /// <summary>
        /// Backend for the dashboard rows, the lookup of an existing parent by mobile number,
        /// adding a parent and deleting a parent.
        /// </summary>
        [Inject]
        public IParentClient ParentClient { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        /// <summary>
        /// Read at start-up under the keys orgnInfo, userYear and officeId. Nothing in this
        /// component writes to it.
        /// </summary>
        [Inject]
        public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;

        /// <summary>
        /// Used only to call the page's JavaScript function calculatePageSize. Its integer result
        /// becomes the grid's rows per page.
        /// </summary>
        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        [Inject]
        public NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Hands the selected parent id, as a string under the key parentId, to the parent profile
        /// page before navigation.
        /// </summary>
        [Inject]
        public StateContainerService StateContainerService { get; set; } = default!;

        /// <summary>
        /// Passed with ApplicationUrl and MenuUrl to MenuService.GetSubMenu at start-up to pick
        /// this screen's sub-menu entry.
        /// </summary>
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }

        [Parameter]
        public string? MenuUrl { get; set; }

        /// <summary>
        /// Rows for the current StudentStatus, replaced on each successful LoadParentsAsync. A
        /// failed load leaves the previous rows in place. The delete dialog also searches this list
        /// to show the father's name.
        /// </summary>
        public List<DtoForParentDashboard> Parents { get; set; } = default!;
        /// <summary>
        /// Assigned by the reference capture when the grid renders, so it stays null until the
        /// first render without the spinner. The search box, the column chooser and both exports
        /// act through it.
        /// </summary>
        public ScomsGridView<DtoForParentDashboard> ParentsGrid { get; set; } = default!;
        /// <summary>
        /// Organisation info from local storage. Its EmployeeInfo.StaffId becomes both CreatedBy
        /// and LastUpdatedBy of a new parent.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;

        /// <summary>
        /// While true, BuildRenderTree draws the spinner instead of the toolbar and grid; the
        /// dialogs are still rendered after it.
        /// </summary>
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// Read from local storage at start-up and sent, with StudentStatus and OfficeId, on every
        /// dashboard request.
        /// </summary>
        public short YearId { get; set; }
        public short OfficeId { get; set; }
        /// <summary>
        /// Result of calculatePageSize, passed to the grid as its PageSize parameter.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Key of the selected entry in ScomsConfig.StudentStatusList. It starts at the first entry
        /// and is the filter sent to ParentDashboardAsync.
        /// </summary>
        public string StudentStatus { get; set; } = default!;
        /// <summary>
        /// Provides the toolbar actions and the Edit and Delete permissions that decide which row
        /// buttons appear. When null, there are no actions and no row buttons.
        /// </summary>
        public DtoForSubMenus? SubMenu { get; set; }

        #region Dialog Control Properties

        /// <summary>
        /// While true, ParentFormComponent is rendered for ParentId. Closing removes it from the
        /// tree, so each opening creates a fresh instance of the form.
        /// </summary>
        public bool ShowParentEntryForm { get; set; }
        public int ParentId { get; set; }

        /// <summary>
        /// State of the mobile search dialog. The text switches between "Search" and "Searching..."
        /// and the flag blocks a second click while a lookup runs.
        /// </summary>
        public bool ShowMobileConfirmationForm { get; set; }
        public string MobileConfirmationFormPrimaryBtnText { get; set; } = default!;
        public bool DisableMobileConfirmationFormPrimaryBtn { get; set; }

        /// <summary>
        /// State of the add dialog's primary button: "Adding..." and disabled while AddParentAsync
        /// runs, restored in the finally block.
        /// </summary>
        public bool ShowAddParentForm { get; set; }
        public bool DisableAddParentFormPrimaryBtn { get; set; }
        public string AddParentFormPrimaryBtnText { get; set; } = default!;

        /// <summary>
        /// Bound to the search dialog's mask box. When the add form opens, it also seeds the new
        /// Parent's MobileNo.
        /// </summary>
        public string MobileNo { get; set; } = default!;
        /// <summary>
        /// The parent being built in the add form. OpenAddParentForm replaces it, and the ward,
        /// tole and address handlers write straight into it.
        /// </summary>
        public DtoForParent Parent { get; set; } = default!;

        /// <summary>
        /// Id shown and deleted by the confirmation dialog, set when a row's delete button is
        /// clicked.
        /// </summary>
        public int ParentIdToDelete { get; set; }
        public bool ShowDeleteConfirmation { get; set; }
        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
        public string DeleteConfirmationPrimaryBtnText { get; set; } = default!;

        /// <summary>
        /// Occupation master list loaded at start-up; its OccupationID is the value each dropdown
        /// binds.
        /// </summary>
        public List<DtoForOccupation> Occupations { get; set; } = default!;

        /// <summary>
        /// Autocomplete suggestion lists, each replaced by its own input search. A permanent choice
        /// copied to the temporary side makes TemporaryAddresses the same list instance as
        /// PermanentAddresses.
        /// </summary>
        public List<DtoFoGetAddress> TemporaryAddresses { get; set; } = default!;
        public List<DtoFoGetAddress> PermanentAddresses { get; set; } = default!;
        /// <summary>
        /// Selected autocomplete items. They are kept apart from the text values below, so typed
        /// text can differ from the last selection.
        /// </summary>
        public DtoFoGetAddress SelectedTemporaryAddress { get; set; } = default!;
        public DtoFoGetAddress SelectedPermanentAddress { get; set; } = default!;
        /// <summary>
        /// Text shown in each autocomplete box. OpenAddParentForm clears it with the selections.
        /// </summary>
        public string PermanentAddressValue { get; set; } = default!;
        public string TemporaryAddressValue { get; set; } = default!;
        #endregion

        /// <summary>
        /// The loop runs at most twice. The first HttpRequestException sets retry and
        /// hasUnauthorizedRetry and repeats the whole sequence. A second one goes to
        /// HandleException and ends the loop. Any other exception shows its message without a
        /// retry. LoadParentsAsync catches its own errors, so only the calls before it can cause
        /// the retry.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var hasUnauthorizedRetry = false;
            var retry = false;

            do
            {
                // Cleared at the top of each pass, so only the first-HttpRequestException branch
                // can make the loop run again.
                retry = false;

                try
                {
                    ShowSpinner = true;

                    // Each parameter gets a leading slash, so ApplicationUrl "students" becomes
                    // "/students". A null parameter interpolates as empty, giving just "/".
                    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                    // If the status list is empty, FirstOrDefault yields a default pair, and
                    // StudentStatus becomes null.
                    StudentStatus = ScomsConfig.StudentStatusList.FirstOrDefault().Key;

                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    Occupations = await MasterDataService.GetOccupationsAsync().ConfigureAwait(false);

                    YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                    OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                    // Runs after the storage reads. The resulting PageSize is only used when the
                    // grid renders after the spinner is cleared.
                    PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                    // Leaves the loop after a full success. The finally block still runs and
                    // clears ShowSpinner.
                    await LoadParentsAsync().ConfigureAwait(false);
                    break;
                }
                catch (HttpRequestException hre)
                {
                    // A second HttpRequestException in the same initialisation is reported once
                    // and stops further tries.
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(hre, ToastService);
                        break;
                    }

                    // Marks that the single retry is used, so the next HttpRequestException takes
                    // the branch above.
                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    // Non-HTTP failures, such as a JavaScript interop error, end initialisation
                    // with a toast and the grid left unloaded.
                    ToastService.ShowError(ex.Message);
                    break;
                }
                finally
                {
                    // Runs on every pass, including the one before a retry. LoadParentsAsync also
                    // clears the flag on its own path.
                    ShowSpinner = false;
                }
            } while (retry);
        }

        /// <summary>
        /// Fetches rows for the current StudentStatus, YearId and OfficeId. Errors become toasts
        /// and are never rethrown, so callers such as the dialog submit handlers carry on after it.
        /// On failure, Parents keeps its earlier rows.
        /// </summary>
        private async Task LoadParentsAsync()
        {
            try
            {
                ShowSpinner = true;

                Parents = await ParentClient.ParentDashboardAsync(StudentStatus, YearId, OfficeId).ConfigureAwait(false);
            }
            catch (HttpRequestException hre)
            {
                HandleException.HttpRequestException(hre, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // StateHasChanged is queued through InvokeAsync so the render runs on the
                // component's dispatcher, even when earlier awaits used ConfigureAwait(false) and
                // resumed elsewhere.
                InvokeAsync(StateHasChanged);
            }
        }

        #region Event Callbacks

        /// <summary>
        /// Stores the new key before reloading, because LoadParentsAsync reads StudentStatus rather
        /// than taking it as an argument.
        /// </summary>
        private async Task OnStudentStatusChangedAsync(string studentStatus)
        {
            StudentStatus = studentStatus;

            await LoadParentsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// A row click opens the parent profile only when the user can reach that menu. Otherwise
        /// the click does nothing, with no message. The id is stored before NavigateTo so the
        /// profile page finds it after navigation.
        /// </summary>
        private async Task HandleRowSelectAsync(DtoForParentDashboard parent)
        {
            var isMainMenuAccessible = MenuService.IsMainMenuAccessible(
                    MenuService.GetApplicationUrl("students"),
                    MenuService.GetMainMenuUrl("students", "parentProfile"));

            if (!isMainMenuAccessible)
                return;

            await StateContainerService.SetValueAsync("parentId", parent.ParentId.ToString()).ConfigureAwait(false);
            NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "parentProfile"));
        }
        #endregion

        #region Export

        /// <summary>
        /// Reads the grid's SortedDataSource rather than Parents, so the file follows the grid's
        /// current order and rows. The six headings are matched by position to the six
        /// anonymous-type fields, so both must change together. When the grid or its source is
        /// null, data is null.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            var columns = new List<string> { "Parent Id", "Father Name", "Mother Name", "Mobile No", "Mother Mobile No", "Address" };
            var data = ParentsGrid?.SortedDataSource?.Select(x => new
            {
                x.ParentId,
                x.FatherName,
                x.MotherName,
                x.MobileNo,
                x.MotherMobileNo,
                x.Address
            }).ToList<object>();

            return (columns, data);
        }

        /// <summary>
        /// Exports the same rows and headings as the Excel path, with no file name passed.
        /// </summary>
        private async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();

            await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
        }

        /// <summary>
        /// The file name is "Parents_" followed by the local clock's current time converted with
        /// NepDate's ToNepaliDate.
        /// </summary>
        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();

            await ExportService.ExportToExcelAsync(columns, data, $"Parents_{DateTime.Now.ToNepaliDate()}").ConfigureAwait(false);
        }

        /// <summary>
        /// Compared with != true, so a null grid or a null source disables the buttons just as an
        /// empty source does.
        /// </summary>
        private bool DisableExportBtn() => ParentsGrid?.SortedDataSource?.Any() != true;

        #endregion

        #region Dialog Events

        /// <summary>
        /// Receives ParentFormComponent's DialogClose result. The form is removed in every case,
        /// and the rows reload only when it reports true.
        /// </summary>
        private async Task SubmitParentFormAsync(bool status)
        {
            ShowParentEntryForm = false;
            if (!status)
                return;

            await LoadParentsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Only the id is passed; ParentFormComponent takes ParentId as a parameter when it is
        /// rendered on the next render.
        /// </summary>
        private void OpenParentEntryForm(DtoForParentDashboard parent)
        {
            ShowParentEntryForm = true;
            ParentId = parent.ParentId;
        }

        /// <summary>
        /// Resets the search dialog on each opening. The empty MobileNo keeps the primary button
        /// disabled until at least ten characters are entered.
        /// </summary>
        private void OpenMobileConfirmationForm()
        {
            ShowMobileConfirmationForm = true;
            MobileConfirmationFormPrimaryBtnText = "Search";
            DisableMobileConfirmationFormPrimaryBtn = false;
            MobileNo = string.Empty;
        }

        /// <summary>
        /// A false status means cancel and closes the dialog. Otherwise a returned profile means
        /// the number is taken: an error shows and the dialog stays open. A null result, or an
        /// HttpRequestException with status NoContent, means no parent has the number, so the add
        /// form opens. The finally block restores the button even after the early returns.
        /// </summary>
        private async Task SubmitMobileConfirmationFormAsync(bool status)
        {
            if (!status)
            {
                ShowMobileConfirmationForm = false;
                return;
            }

            try
            {
                MobileConfirmationFormPrimaryBtnText = "Searching...";
                DisableMobileConfirmationFormPrimaryBtn = true;

                var parent = await ParentClient.ParentProfileAsync(MobileNo).ConfigureAwait(false);

                if (parent is not null)
                {
                    ToastService.ShowError("A parent with this mobile number already exists.");
                    return;
                }

                ShowMobileConfirmationForm = false;
                OpenAddParentForm();
            }
            catch (HttpRequestException ex)
            {
                // A NoContent response is handled as "no parent found", not as an error, and leads
                // to the add form just like a null result.
                if (ex.StatusCode == HttpStatusCode.NoContent)
                {
                    ShowMobileConfirmationForm = false;
                    OpenAddParentForm();
                    return;
                }

                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                MobileConfirmationFormPrimaryBtnText = "Search";
                DisableMobileConfirmationFormPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Starts a new DtoForParent with the mobile number that was searched, so the add form
        /// begins with the checked number. The address selections are cleared with it, as the new
        /// parent holds no address ids; the address lists are not reset here.
        /// </summary>
        private void OpenAddParentForm()
        {
            ShowAddParentForm = true;
            DisableAddParentFormPrimaryBtn = false;
            AddParentFormPrimaryBtnText = "Add Parent";

            Parent = new DtoForParent { MobileNo = MobileNo };
            SelectedPermanentAddress = null;
            SelectedTemporaryAddress = null;
            PermanentAddressValue = null;
            TemporaryAddressValue = null;
        }

        /// <summary>
        /// Cancel closes the dialog and keeps Parent until the next OpenAddParentForm. On submit,
        /// the office and year ids come from ScomsConfig rather than from the YearId and OfficeId
        /// fields. A failed response keeps the dialog open with the entered values; success closes
        /// it and reloads the grid.
        /// </summary>
        private async Task SubmitAddParentFormAsync(bool status)
        {
            if (!status)
            {
                ShowAddParentForm = false;
                return;
            }

            try
            {
                AddParentFormPrimaryBtnText = "Adding...";
                DisableAddParentFormPrimaryBtn = true;

                Parent.OfficeId = ScomsConfig.OfficeId;
                Parent.YearId = ScomsConfig.UserYear;
                // If AuthResponse, EmployeeInfo or StaffId is null, .Value throws
                // InvalidOperationException. The catch below then shows it as a toast, and nothing
                // is sent.
                Parent.CreatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
                Parent.LastUpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;

                var response = await ParentClient.AddParentAsync(Parent).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess("Parent added successfully.");
                ShowAddParentForm = false;
                await LoadParentsAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Restores the button after success, a failed response or an exception, so a later
                // submit can run.
                DisableAddParentFormPrimaryBtn = false;
                AddParentFormPrimaryBtnText = "Add Parent";
            }
        }

        /// <summary>
        /// Captures only the id. The dialog looks the father's name up in Parents at render time.
        /// </summary>
        private void OpenDeleteConfirmation(DtoForParentDashboard parent)
        {
            ShowDeleteConfirmation = true;
            ParentIdToDelete = parent.ParentId;
            DeleteConfirmationPrimaryBtnText = "Delete";
            DisableDeleteConfirmationPrimaryBtn = false;
        }

        /// <summary>
        /// Works like the add handler: cancel closes at once, and a failed response keeps the
        /// dialog open for another try. Success closes the dialog and reloads rows, so the deleted
        /// parent leaves the grid.
        /// </summary>
        private async Task SubmitDeleteConfirmationAsync(bool status)
        {
            if (!status)
            {
                ShowDeleteConfirmation = false;
                return;
            }

            try
            {
                DeleteConfirmationPrimaryBtnText = "Deleting...";
                DisableDeleteConfirmationPrimaryBtn = true;

                Response response = await ParentClient.DeleteParentAsync(ParentIdToDelete).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess("Parent deleted successfully.");
                ShowDeleteConfirmation = false;
                await LoadParentsAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                DisableDeleteConfirmationPrimaryBtn = false;
                DeleteConfirmationPrimaryBtnText = "Delete";
            }
        }

        #endregion

        /// <summary>
        /// Always returns false, so the add dialog's primary button is disabled only while
        /// DisableAddParentFormPrimaryBtn is set during a submit.
        /// </summary>
        private bool DisableAddParentBtn()
        {
            return false;
        }

        /// <summary>
        /// Copies the permanent ward to the temporary ward only while TWardNo is still zero or
        /// less. Example: with TWardNo 0, entering 4 sets both to 4. With TWardNo 2, only WardNo
        /// becomes 4.
        /// </summary>
        private void WardNoChanged(short wardNo)
        {
            Parent.WardNo = wardNo;

            if (Parent.TWardNo <= 0)
                Parent.TWardNo = wardNo;
        }
        /// <summary>
        /// Fills the temporary tole from the permanent one only while TVillage is null, empty or
        /// whitespace, so a typed temporary tole is never overwritten.
        /// </summary>
        private void ToleChanged(string tole)
        {
            Parent.Tole = tole;

            if (string.IsNullOrWhiteSpace(Parent.TVillage))
                Parent.TVillage = tole;
        }

        /// <summary>
        /// Stores the permanent zone, district and VDC ids. If no temporary id is set yet, it
        /// mirrors them to the temporary side. Example: choosing an address with ZoneId 3,
        /// DistrictId 27 and VdcId 500 while all temporary ids are 0 sets both sides to 3/27/500. A
        /// temporary address already chosen is left untouched.
        /// </summary>
        private void OnPermanentAddressChanged(DtoFoGetAddress address)
        {
            PermanentAddressValue = address?.Address;
            SelectedPermanentAddress = address;

            // A cleared autocomplete passes null, which sets all three permanent ids to 0.
            Parent.ZoneID = (short)(address?.ZoneId ?? 0);
            Parent.DistrictID = (short)(address?.DistrictId ?? 0);
            Parent.VdcID = (short)(address?.VdcId ?? 0);

            // Any positive temporary id means a temporary address was chosen or already copied, so
            // the copy below is skipped.
            if (Parent.TZoneID > 0 || Parent.TDistrictID > 0 || Parent.TVdcID > 0)
                return;

            // Shares the permanent suggestion list, so the copied item is present in the temporary
            // autocomplete's data source.
            TemporaryAddresses = PermanentAddresses;
            SelectedTemporaryAddress = address;
            TemporaryAddressValue = address?.Address;

            Parent.TZoneID = Parent.ZoneID;
            Parent.TDistrictID = Parent.DistrictID;
            Parent.TVdcID = Parent.VdcID;
        }

        /// <summary>
        /// Resets the permanent ids before searching, so text typed without a new selection never
        /// keeps the ids of an earlier choice. If the search fails, the previous suggestion list
        /// stays in place.
        /// </summary>
        private async Task OnPermanentAddressInputAsync(string searchValue)
        {
            PermanentAddressValue = searchValue;

            Parent.ZoneID = 0;
            Parent.DistrictID = 0;
            Parent.VdcID = 0;

            try
            {
                PermanentAddresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false);
            }
            catch (HttpRequestException hre)
            {
                HandleException.HttpRequestException(hre, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Sets only the selection and the three temporary ids; it does not set
        /// TemporaryAddressValue itself. Null, from clearing the box, sets the ids to 0.
        /// </summary>
        private void OnTemporaryAddressChanged(DtoFoGetAddress address)
        {
            SelectedTemporaryAddress = address;

            Parent.TZoneID = (short)(address?.ZoneId ?? 0);
            Parent.TDistrictID = (short)(address?.DistrictId ?? 0);
            Parent.TVdcID = (short)(address?.VdcId ?? 0);
        }

        /// <summary>
        /// Resets the temporary ids before searching. That also lets a later permanent choice copy
        /// over again, since the guard in OnPermanentAddressChanged sees all zeros.
        /// </summary>
        private async Task OnTemporaryAddressInputAsync(string searchValue)
        {
            TemporaryAddressValue = searchValue;

            Parent.TZoneID = 0;
            Parent.TDistrictID = 0;
            Parent.TVdcID = 0;

            try
            {
                TemporaryAddresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false);
            }
            catch (HttpRequestException hre)
            {
                HandleException.HttpRequestException(hre, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match elements between
        /// renders. Gaps are harmless, but each call keeps its own number, and new calls need
        /// numbers not used elsewhere in this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // During a load, only the spinner is drawn in place of the card. The grid leaves the
            // tree until loading ends.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Label", "Loading Parents");
                builder.AddComponentParameter(2, "Centered", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "card");
                builder.AddAttribute(5, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card-header py-1 px-2");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1 align-items-center");

                // A null SubMenu or a null Actions list gives an empty list, so no toolbar buttons
                // are drawn.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(10);
                    builder.AddComponentParameter(11, "Title", action?.Title);
                    builder.AddComponentParameter(12, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
                    // The component itself and each action's Function and Method values are passed
                    // to ActionService. It decides both what a click does and whether the button
                    // is disabled.
                    builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(15, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(16, "ChildContent", (RenderFragment)(builder2 =>
                    {
                        builder2.OpenElement(17, "i");
                        builder2.AddAttribute(18, "class", action?.Icon);
                        builder2.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                // In the d-flex row, this auto-margin div pushes the status dropdown and the
                // search tools to the right of the action buttons.
                builder.AddMarkupContent(19, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(20, "div");
                // Shows each pair's Value and binds its Key. A new selection calls
                // OnStudentStatusChangedAsync, which reloads the rows from the server.
                builder.OpenComponent<ScomsDropdownList<string, KeyValuePair<string, string>>>(21);
                builder.AddComponentParameter(22, "DataSource", ScomsConfig.StudentStatusList);
                builder.AddComponentParameter(23, "SelectedValue", StudentStatus);
                builder.AddComponentParameter(24, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, OnStudentStatusChangedAsync));
                builder.AddComponentParameter(25, "GetItemText", new Func<KeyValuePair<string, string>, string>(item => item.Value));
                builder.AddComponentParameter(26, "GetItemValue", new Func<KeyValuePair<string, string>, string>(item => item.Key));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "d-flex gap-1");
                builder.OpenElement(30, "div");
                builder.OpenComponent<ScomsTextBox>(31);
                builder.AddComponentParameter(32, "Placeholder", "Search");
                // Search filters inside the grid component and makes no server call. It relies on
                // ParentsGrid having been captured by an earlier render.
                builder.AddComponentParameter(33, "OnInput", EventCallback.Factory.Create<string>(this, searchText => ParentsGrid.Search(searchText)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenComponent<ScomsButton>(35);
                builder.AddComponentParameter(36, "Title", "Choose Columns");
                builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ParentsGrid.ShowColumnSelector()));
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(builder2 =>
                {
                    builder2.AddMarkupContent(39, "<i class=\"fa fa-filter\"></i>");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForParentDashboard>>(40);
                builder.AddComponentParameter(41, "DataSource", Parents);
                // Clicks on a row body go to HandleRowSelectAsync. The Edit and Delete buttons in
                // the Action column have their own handlers.
                builder.AddComponentParameter(42, "OnRowClicked", EventCallback.Factory.Create<DtoForParentDashboard>(this, HandleRowSelectAsync));
                builder.AddComponentParameter(43, "EnableSorting", true);
                // PageSize comes from calculatePageSize at start-up and does not change
                // afterwards.
                builder.AddComponentParameter(44, "PageSize", PageSize);
                builder.AddComponentParameter(45, "EnablePagination", true);
                builder.AddComponentParameter(46, "AllowColumnsSelection", true);
                builder.AddComponentParameter(47, "EnableHover", true);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)(builder2 =>
                {
                    builder2.OpenComponent<GridColumns>(49);
                    builder2.AddAttribute(50, "ChildContent", (RenderFragment)(builder3 =>
                    {
                        builder3.OpenComponent<GridColumn>(51);
                        builder3.AddComponentParameter(52, "Heading", "Parent ID");
                        builder3.AddComponentParameter(53, "Field", "ParentId");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(55);
                        builder3.AddComponentParameter(56, "Heading", "Father's Name");
                        builder3.AddComponentParameter(57, "Field", "FatherName");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(59);
                        builder3.AddComponentParameter(60, "Heading", "Mother's Name");
                        builder3.AddComponentParameter(61, "Field", "MotherName");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(63);
                        builder3.AddComponentParameter(64, "Heading", "Father's Mobile No");
                        builder3.AddComponentParameter(65, "Field", "MobileNo");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(67);
                        builder3.AddComponentParameter(68, "Heading", "Mother's Mobile No");
                        builder3.AddComponentParameter(69, "Field", "MotherMobileNo");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(71);
                        builder3.AddComponentParameter(72, "Heading", "Address");
                        builder3.AddComponentParameter(73, "Field", "Address");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(75);
                        builder3.AddComponentParameter(76, "Heading", "Action");
                        // Marked not exportable for the grid's own features. PrepareExportData
                        // builds its own fixed column list either way.
                        builder3.AddComponentParameter(77, "Exportable", false);
                        builder3.AddAttribute(78, "Template", (RenderFragment<object>)(context => builder4 =>
                        {
                            // The template receives rows as object. A failed cast gives null,
                            // which the button handlers would then pass on.
                            var parent = context as DtoForParentDashboard;

                            // Each button appears only when the sub-menu grants that permission,
                            // so a row can show neither, either or both.
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true)
                            {
                                builder4.OpenComponent<ScomsButton>(79);
                                // This button opens ParentFormComponent for the row's ParentId
                                // through OpenParentEntryForm.
                                builder4.AddComponentParameter(80, "Title", "Edit Student");
                                builder4.AddComponentParameter(81, "ButtonClass", "border-0 p-0 m-0 brand-color");
                                builder4.AddComponentParameter(82, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenParentEntryForm(parent)));
                                builder4.AddAttribute(83, "ChildContent", (RenderFragment)(builder5 =>
                                {
                                    builder5.AddMarkupContent(84, "<i class=\"fa fa-edit\"></i>");
                                }));
                                builder4.CloseComponent();
                            }

                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Delete) == true)
                            {
                                builder4.OpenComponent<ScomsButton>(85);
                                builder4.AddComponentParameter(86, "Title", "Delete Parent");
                                builder4.AddComponentParameter(87, "ButtonClass", "border-0 p-0 m-0 text-danger");
                                builder4.AddComponentParameter(88, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmation(parent)));
                                builder4.AddAttribute(89, "ChildContent", (RenderFragment)(builder5 =>
                                {
                                    builder5.AddMarkupContent(90, "<i class=\"fa fa-trash\"></i>");
                                }));
                                builder4.CloseComponent();
                            }
                        }));
                        builder3.CloseComponent();
                    }));
                    builder2.CloseComponent();
                }));
                // Stores the grid instance on render. It is used by search, the column chooser,
                // the exports and DisableExportBtn.
                builder.AddComponentReferenceCapture(91, value => ParentsGrid = (ScomsGridView<DtoForParentDashboard>)value);
                builder.CloseComponent();
            }

            // Rendered only while the flag is true, unlike the three dialogs below, which stay in
            // the tree and are shown or hidden through ShowDialog.
            if (ShowParentEntryForm)
            {
                builder.OpenComponent<ParentFormComponent>(92);
                builder.AddComponentParameter(93, "ParentId", ParentId);
                builder.AddComponentParameter(94, "DialogClose", EventCallback.Factory.Create<bool>(this, SubmitParentFormAsync));
                builder.CloseComponent();
            }

            // Delete confirmation; its OnClose result is true for the primary button and false for
            // cancel, handled by SubmitDeleteConfirmationAsync.
            builder.OpenComponent<ScomsDialog>(95);
            builder.AddComponentParameter(96, "ShowDialog", ShowDeleteConfirmation);
            builder.AddComponentParameter(97, "PrimaryButtonText", DeleteConfirmationPrimaryBtnText);
            builder.AddComponentParameter(98, "DisablePrimaryButton", DisableDeleteConfirmationPrimaryBtn);
            builder.AddComponentParameter(99, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitDeleteConfirmationAsync));
            builder.AddAttribute(100, "Title", (RenderFragment)(builder2 =>
            {
                builder2.AddContent(101, "Confirmation");
            }));
            builder.AddAttribute(102, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(103, "div");
                builder2.AddAttribute(104, "class", "text-center");
                builder2.OpenElement(105, "p");
                builder2.AddMarkupContent(106, "Are you sure you want to delete parent ");
                builder2.OpenElement(107, "strong");
                // Looks the name up by id in the current rows. If the row is gone, for example
                // after a reload, the strong element is left empty.
                builder2.AddContent(108, Parents?.FirstOrDefault(x => x.ParentId == ParentIdToDelete)?.FatherName);
                builder2.CloseElement();
                builder2.AddContent(109, "?");
                builder2.CloseElement();
                builder2.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ScomsDialog>(111);
            builder.AddComponentParameter(112, "ShowDialog", ShowMobileConfirmationForm);
            builder.AddComponentParameter(113, "Width", "300px");
            builder.AddComponentParameter(114, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitMobileConfirmationFormAsync));
            builder.AddComponentParameter(115, "PrimaryButtonText", MobileConfirmationFormPrimaryBtnText);
            // Disabled while a search runs, or while MobileNo is blank or shorter than ten
            // characters. For example, six typed digits keep it disabled.
            builder.AddComponentParameter(116, "DisablePrimaryButton", DisableMobileConfirmationFormPrimaryBtn || string.IsNullOrWhiteSpace(MobileNo) || MobileNo.Length < 10);
            builder.AddComponentParameter(117, "ShowAsPanel", true);
            builder.AddAttribute(118, "Title", (RenderFragment)(builder2 =>
            {
                builder2.AddContent(119, "Search Parent");
            }));
            builder.AddAttribute(120, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(121, "div");
                builder2.OpenComponent<ScomsMaskTextBox>(122);
                builder2.AddComponentParameter(124, "Mask", "0000000000");
                builder2.AddComponentParameter(125, "Placeholder", "Mobile Number");
                builder2.AddComponentParameter(126, "Label", "Enter Mobile Number");
                builder2.AddComponentParameter(127, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(128, "Value", MobileNo);
                // Each change writes back to MobileNo and re-renders, so the disable rule above is
                // evaluated again.
                builder2.AddComponentParameter(129, "ValueChanged", EventCallback.Factory.Create<string>(this, value => MobileNo = value));
                builder2.AddComponentParameter(130, "ValueExpression", (Expression<Func<string>>)(() => MobileNo));
                builder2.CloseComponent();
                builder2.CloseElement();
            }));
            builder.CloseComponent();

            // The add dialog reads and writes the current Parent object, which OpenAddParentForm
            // replaces each time the dialog is opened.
            builder.OpenComponent<ScomsDialog>(132);
            builder.AddComponentParameter(133, "ShowDialog", ShowAddParentForm);
            builder.AddComponentParameter(134, "Width", "1000px");
            builder.AddComponentParameter(135, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitAddParentFormAsync));
            builder.AddComponentParameter(136, "PrimaryButtonText", AddParentFormPrimaryBtnText);
            builder.AddComponentParameter(137, "DisablePrimaryButton", DisableAddParentFormPrimaryBtn || DisableAddParentBtn());
            builder.AddAttribute(138, "Title", (RenderFragment)(builder2 =>
            {
                builder2.AddContent(139, "Add Parent");
            }));
            builder.AddAttribute(140, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(141, "div");
                builder2.OpenElement(142, "div");
                builder2.OpenElement(143, "div");
                builder2.AddAttribute(144, "class", "row");

                builder2.OpenElement(145, "div");
                builder2.AddAttribute(146, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(147);
                builder2.AddComponentParameter(148, "AlphabetWithDot", true);
                builder2.AddComponentParameter(149, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(150, "Label", "Father's First Name");
                builder2.AddComponentParameter(151, "Placeholder", "Father's First Name");
                // Each field binds straight to a property of Parent, so values are written on
                // change and there is no separate form model to copy back.
                builder2.AddComponentParameter(152, "Value", Parent.PFirstName);
                builder2.AddComponentParameter(153, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.PFirstName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(155, "div");
                builder2.AddAttribute(156, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(157);
                builder2.AddComponentParameter(158, "AlphabetWithDot", true);
                builder2.AddComponentParameter(159, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(160, "Label", "Father's Last Name");
                builder2.AddComponentParameter(161, "Placeholder", "Father's Last Name");
                builder2.AddComponentParameter(162, "Value", Parent.PLastName);
                builder2.AddComponentParameter(163, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.PLastName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(165, "div");
                builder2.AddAttribute(166, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsMaskTextBox>(167);
                builder2.AddComponentParameter(168, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(169, "Mask", "0000000000");
                builder2.AddComponentParameter(170, "Placeholder", "Mobile No.");
                builder2.AddComponentParameter(171, "Label", "Mobile No.");
                // This box starts with the number checked in the search dialog. It can still be
                // edited here, and the edited value is what AddParentAsync receives.
                builder2.AddComponentParameter(172, "Value", Parent.MobileNo);
                builder2.AddComponentParameter(173, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MobileNo = value));
                builder2.AddComponentParameter(174, "ValueExpression", (Expression<Func<string>>)(() => Parent.MobileNo));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(176, "div");
                builder2.AddAttribute(177, "class", "form-group col-md-3 mb-1");
                // The father's and mother's occupation dropdowns share the Occupations list but
                // bind OccupationID and MOccupationID respectively.
                builder2.OpenComponent<ScomsDropdownList<short, DtoForOccupation>>(178);
                builder2.AddComponentParameter(179, "Label", "Occupation");
                builder2.AddComponentParameter(180, "EnableFilter", true);
                builder2.AddComponentParameter(181, "GetItemValue", new Func<DtoForOccupation, short>(item => item.OccupationID));
                builder2.AddComponentParameter(182, "GetItemText", new Func<DtoForOccupation, string>(item => item.Occupation));
                builder2.AddComponentParameter(183, "Placeholder", "Occupation");
                builder2.AddComponentParameter(184, "DataSource", Occupations);
                builder2.AddComponentParameter(185, "SelectedValue", Parent.OccupationID);
                builder2.AddComponentParameter(186, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Parent.OccupationID = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(188, "div");
                builder2.AddAttribute(189, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(190);
                builder2.AddComponentParameter(191, "AlphabetWithDot", true);
                builder2.AddComponentParameter(192, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(193, "Label", "Mother's First Name");
                builder2.AddComponentParameter(194, "Placeholder", "Mother's First Name");
                builder2.AddComponentParameter(195, "Value", Parent.MFirstName);
                builder2.AddComponentParameter(196, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MFirstName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(198, "div");
                builder2.AddAttribute(199, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(200);
                builder2.AddComponentParameter(201, "AlphabetWithDot", true);
                builder2.AddComponentParameter(202, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(203, "Label", "Mother's Last Name");
                builder2.AddComponentParameter(204, "Placeholder", "Mother's Last Name");
                builder2.AddComponentParameter(205, "Value", Parent.MLastName);
                builder2.AddComponentParameter(206, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MLastName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(208, "div");
                builder2.AddAttribute(209, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsMaskTextBox>(210);
                builder2.AddComponentParameter(211, "Mask", "0000000000");
                builder2.AddComponentParameter(212, "Placeholder", "Mobile No.");
                builder2.AddComponentParameter(213, "Label", "Mobile No.");
                builder2.AddComponentParameter(214, "Value", Parent.MMobileNo);
                builder2.AddComponentParameter(215, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MMobileNo = value));
                builder2.AddComponentParameter(216, "ValueExpression", (Expression<Func<string>>)(() => Parent.MMobileNo));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(218, "div");
                builder2.AddAttribute(219, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsDropdownList<short, DtoForOccupation>>(220);
                builder2.AddComponentParameter(221, "Label", "Occupation");
                builder2.AddComponentParameter(222, "EnableFilter", true);
                builder2.AddComponentParameter(223, "GetItemValue", new Func<DtoForOccupation, short>(item => item.OccupationID));
                builder2.AddComponentParameter(224, "GetItemText", new Func<DtoForOccupation, string>(item => item.Occupation));
                builder2.AddComponentParameter(225, "Placeholder", "Occupation");
                builder2.AddComponentParameter(226, "DataSource", Occupations);
                builder2.AddComponentParameter(227, "SelectedValue", Parent.MOccupationID);
                builder2.AddComponentParameter(228, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Parent.MOccupationID = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(230, "div");
                builder2.AddAttribute(231, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsMaskTextBox>(232);
                builder2.AddComponentParameter(233, "Mask", "0000000000");
                builder2.AddComponentParameter(234, "Placeholder", "Telephone No.(Res)");
                builder2.AddComponentParameter(235, "Label", "Telephone No.(Res)");
                builder2.AddComponentParameter(236, "Value", Parent.PhoneR);
                builder2.AddComponentParameter(237, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.PhoneR = value));
                builder2.AddComponentParameter(238, "ValueExpression", (Expression<Func<string>>)(() => Parent.PhoneR));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(240, "div");
                builder2.AddAttribute(241, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsMaskTextBox>(242);
                builder2.AddComponentParameter(243, "Mask", "0000000000");
                builder2.AddComponentParameter(244, "Placeholder", "Telephone No.(Off)");
                builder2.AddComponentParameter(245, "Label", "Telephone No.(Off)");
                builder2.AddComponentParameter(246, "Value", Parent.PhoneO);
                builder2.AddComponentParameter(247, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.PhoneO = value));
                builder2.AddComponentParameter(248, "ValueExpression", (Expression<Func<string>>)(() => Parent.PhoneO));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(250, "div");
                builder2.AddAttribute(251, "class", "form-group col-md-6 mb-1");
                builder2.OpenComponent<ScomsTextBox>(252);
                builder2.AddComponentParameter(253, "Label", "Email");
                builder2.AddComponentParameter(254, "Placeholder", "Email");
                builder2.AddComponentParameter(255, "Value", Parent.Email);
                builder2.AddComponentParameter(256, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.Email = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(258, "div");
                builder2.AddAttribute(259, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(260);
                builder2.AddComponentParameter(261, "Label", "Grand Father's First Name");
                builder2.AddComponentParameter(262, "AlphabetWithDot", true);
                builder2.AddComponentParameter(263, "Placeholder", "Grand Father's First Name");
                builder2.AddComponentParameter(264, "Value", Parent.GFFirstName);
                builder2.AddComponentParameter(265, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.GFFirstName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(267, "div");
                builder2.AddAttribute(268, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(269);
                builder2.AddComponentParameter(270, "Label", "Grand Father's Last Name");
                builder2.AddComponentParameter(271, "AlphabetWithDot", true);
                builder2.AddComponentParameter(272, "Placeholder", "Grand Father's Last Name");
                builder2.AddComponentParameter(273, "Value", Parent.GFLastName);
                builder2.AddComponentParameter(274, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.GFLastName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(276, "div");
                builder2.AddAttribute(277, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(278);
                builder2.AddComponentParameter(279, "Label", "Grand Mother's First Name");
                builder2.AddComponentParameter(280, "AlphabetWithDot", true);
                builder2.AddComponentParameter(281, "Placeholder", "Grand Mother's First Name");
                builder2.AddComponentParameter(282, "Value", Parent.GMFirstName);
                builder2.AddComponentParameter(283, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.GMFirstName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(285, "div");
                builder2.AddAttribute(286, "class", "form-group col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(287);
                builder2.AddComponentParameter(288, "MoveNextOnEnter", false);
                builder2.AddComponentParameter(289, "Label", "Grand Mother's Last Name");
                builder2.AddComponentParameter(290, "AlphabetWithDot", true);
                builder2.AddComponentParameter(291, "Placeholder", "Grand Mother's Last Name");
                builder2.AddComponentParameter(292, "Value", Parent.GMLastName);
                builder2.AddComponentParameter(293, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.GMLastName = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                // The permanent inputs come first because their handlers pre-fill the temporary
                // address, ward and tole below.
                builder2.OpenElement(295, "div");
                builder2.AddAttribute(296, "class", "row");
                builder2.AddMarkupContent(297, "<h6>Permanent Address</h6>");

                builder2.OpenElement(298, "div");
                builder2.AddAttribute(299, "class", "col-md-6 mb-1");
                builder2.OpenComponent<CYRODEXAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(300);
                builder2.AddComponentParameter(301, "Label", "Address");
                builder2.AddComponentParameter(302, "Clearable", true);
                builder2.AddComponentParameter(303, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(304, "GetItemValue", new Func<DtoFoGetAddress, DtoFoGetAddress>(item => item));
                builder2.AddComponentParameter(305, "GetItemText", new Func<DtoFoGetAddress, string>(item => item.Address));
                builder2.AddComponentParameter(306, "SelectedValue", SelectedPermanentAddress);
                builder2.AddComponentParameter(307, "SelectedValueChanged", EventCallback.Factory.Create<DtoFoGetAddress>(this, OnPermanentAddressChanged));
                builder2.AddComponentParameter(308, "OnInput", EventCallback.Factory.Create<string>(this, OnPermanentAddressInputAsync));
                // The autocomplete is given MinCharacter 3 and routes typed text through
                // OnPermanentAddressInputAsync.
                builder2.AddComponentParameter(309, "MinCharacter", 3);
                builder2.AddComponentParameter(310, "Placeholder", "Enter Permanent Address");
                builder2.AddComponentParameter(311, "DataSource", PermanentAddresses);
                builder2.AddComponentParameter(312, "Value", PermanentAddressValue);
                builder2.AddComponentParameter(313, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PermanentAddressValue = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(315, "div");
                builder2.AddAttribute(316, "class", "col-md-3 mb-1");
                builder2.OpenComponent<ScomsNumericTextBox<short>>(317);
                // Two callbacks reach WardNo: OnInput goes through WardNoChanged, which may also
                // fill TWardNo, while ValueChanged only sets WardNo.
                builder2.AddComponentParameter(318, "OnInput", EventCallback.Factory.Create<short>(this, WardNoChanged));
                builder2.AddComponentParameter(319, "Placeholder", "Ward No.");
                builder2.AddComponentParameter(320, "Label", "Ward No.");
                builder2.AddComponentParameter(321, "Value", Parent.WardNo);
                builder2.AddComponentParameter(322, "ValueChanged", EventCallback.Factory.Create<short>(this, value => Parent.WardNo = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(324, "div");
                builder2.AddAttribute(325, "class", "col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(326);
                // OnChanged runs ToleChanged, which can seed the temporary tole. ValueChanged
                // keeps Parent.Tole in step with the box.
                builder2.AddComponentParameter(327, "OnChanged", EventCallback.Factory.Create<string>(this, ToleChanged));
                builder2.AddComponentParameter(328, "Label", "Tole");
                builder2.AddComponentParameter(329, "Placeholder", "Tole");
                builder2.AddComponentParameter(330, "Value", Parent.Tole);
                builder2.AddComponentParameter(331, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.Tole = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.AddMarkupContent(333, "<h6 class=\"mt-2\">Temporary Address</h6>");

                builder2.OpenElement(334, "div");
                builder2.AddAttribute(335, "class", "col-md-6 mb-1");
                // The temporary autocomplete has no required symbol. Its data source may be the
                // permanent list after OnPermanentAddressChanged copies it over.
                builder2.OpenComponent<CYRODEXAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(336);
                builder2.AddComponentParameter(337, "Label", "Address");
                builder2.AddComponentParameter(338, "Clearable", true);
                builder2.AddComponentParameter(339, "GetItemValue", new Func<DtoFoGetAddress, DtoFoGetAddress>(item => item));
                builder2.AddComponentParameter(340, "GetItemText", new Func<DtoFoGetAddress, string>(item => item.Address));
                builder2.AddComponentParameter(341, "SelectedValue", SelectedTemporaryAddress);
                builder2.AddComponentParameter(342, "SelectedValueChanged", EventCallback.Factory.Create<DtoFoGetAddress>(this, OnTemporaryAddressChanged));
                builder2.AddComponentParameter(343, "OnInput", EventCallback.Factory.Create<string>(this, OnTemporaryAddressInputAsync));
                builder2.AddComponentParameter(344, "MinCharacter", 3);
                builder2.AddComponentParameter(345, "Placeholder", "Enter Temporary Address");
                builder2.AddComponentParameter(346, "DataSource", TemporaryAddresses);
                builder2.AddComponentParameter(347, "Value", TemporaryAddressValue);
                builder2.AddComponentParameter(348, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TemporaryAddressValue = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(350, "div");
                builder2.AddAttribute(351, "class", "col-md-3 mb-1");
                builder2.OpenComponent<ScomsNumericTextBox<short>>(352);
                builder2.AddComponentParameter(353, "Placeholder", "Ward No.");
                builder2.AddComponentParameter(354, "Label", "Ward No.");
                builder2.AddComponentParameter(355, "Value", Parent.TWardNo);
                builder2.AddComponentParameter(356, "ValueChanged", EventCallback.Factory.Create<short>(this, value => Parent.TWardNo = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                builder2.OpenElement(358, "div");
                builder2.AddAttribute(359, "class", "col-md-3 mb-1");
                builder2.OpenComponent<ScomsTextBox>(360);
                builder2.AddComponentParameter(361, "MoveNextOnEnter", false);
                builder2.AddComponentParameter(362, "Label", "Tole");
                builder2.AddComponentParameter(363, "Placeholder", "Tole");
                // The temporary tole is stored in TVillage, the same field ToleChanged fills from
                // the permanent tole.
                builder2.AddComponentParameter(364, "Value", Parent.TVillage);
                builder2.AddComponentParameter(365, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.TVillage = value));
                builder2.CloseComponent();
                builder2.CloseElement();

                // These four CloseElement calls end the inner address row and the three wrapper
                // divs opened at the top of the add dialog's content.
                builder2.CloseElement();
                builder2.CloseElement();
                builder2.CloseElement();
                builder2.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
