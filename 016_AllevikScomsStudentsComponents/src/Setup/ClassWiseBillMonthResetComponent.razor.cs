/*
 * Runs a Blazor screen that lists each class's billed month for a chosen level and lets the user
 * reset the billed month of a class, group and shift. On init it reads the page size, organisation
 * and office details, loads master levels, classes and group types, picks a level and fetches the
 * grid rows. Opening the entry form builds a fresh BilledMonth, then cascades class to groups and
 * shifts to upcoming months, each step overwriting fields of that shared model. Submitting sends
 * the model, closes the form on success and reloads the grid.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Setup
{
    public partial class ClassWiseBillMonthResetComponent: ComponentBase
    {
        #region INJECTIONS

        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public IShiftClient ShiftClient { get; set; }
        [Inject] public Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IBillingClient BillingClient { get; set; }

        #endregion

        #region PROPERTIES

        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public string TenantId { get; set; }
        [Parameter] public bool ShowStaticActions { get; set; }
        [Parameter] public int? PageSize { get; set; }

        public DtoForSubMenus SubMenu { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public List<DtoForLevels> Levels { get; set; }
        public List<DtoForStudentClasses> Classes { get; set; }
        /// <summary>
        /// Subset of Classes whose LevelId matches LevelId; it is rebuilt only when the entry form
        /// opens, so a later level change does not alter it until the next open.
        /// </summary>
        public List<DtoForStudentClasses> FilteredClasses { get; set; }
        public List<DtoForGroupType> GroupTypes { get; set; }
        /// <summary>
        /// Group types belonging to the class selected in the form, rebuilt on every class change.
        /// </summary>
        public List<DtoForGroupType> FilteredGroupTypes { get; set; }
        public List<DtoForShift> Shifts { get; set; }

        public bool ShowMonthUpdateForm { get; set; }
        public bool DisableMonthUpdateFormPrimaryBtn { get; set; }
        public string MonthUpdateFormPrimaryBtnText { get; set; }
        /// <summary>
        /// Form model edited in the dialog; it is null until OpenEntryDialogAsync creates it, so
        /// the class, group and shift handlers depend on the form having been opened first.
        /// </summary>
        public DtoForBilledMonth BilledMonth { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public List<DtoForUpCommingBilledMonth> UpCommingBilledMonths { get; set; }
        /// <summary>
        /// Level used for the grid and for month lookups; 0 when the office type has no matching
        /// level.
        /// </summary>
        public short LevelId { get; set; }
        public ScomsGridView<DtoForClassBilledMonth> BilledMonthsGridView { get; set; }
        public bool ShowSpinner { get; set; }
        public List<DtoForClassBilledMonth> BilledMonths { get; set; }
        public bool ShowEntrySpinner { get; set; }

        #endregion

        #region OVERRIDED METHODS

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both URL segments get a leading slash before the sub menu lookup.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // A page size passed in by the parent wins; the dynamic size is only fetched when
                // none was given.
                PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                var levelsIn = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);

                // Only levels of the office's own type are offered; a missing officeDetails entry
                // makes this line throw, which the general catch shows as a toast.
                Levels = levelsIn.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                // The first matching level becomes the default, so the grid shows data without a
                // user choice.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;

                var classesIn = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                Classes = classesIn;

                var groupTypesIn = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
                GroupTypes = groupTypesIn;

                // Runs last because it queries by LevelId, which must already be set above.
                await RefreshBilledMonthsAsync().ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // RefreshBilledMonthsAsync also clears the spinner, so this finally matters mainly
                // when an earlier step fails.
                ShowSpinner = false;
            }
        }

        #endregion

        #region METHODS

        private async Task RefreshBilledMonthsAsync()
        {
            try
            {
                ShowSpinner = true;
                BilledMonths = await BillingClient.GetClassesBilledMonthAsync(LevelId).ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // Re-render is queued through the component's dispatcher because the awaits above
                // use ConfigureAwait(false); it is not awaited, so the method returns without
                // waiting for the render.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Level dropdown handler: the grid is reloaded for the new level.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            await RefreshBilledMonthsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Cascade for the form's class: group types are filtered, shifts fetched, then the first
        /// group and first shift are chosen. When the class has no shifts the month list is not
        /// reloaded and ShiftId keeps its earlier value.
        /// </summary>
        private async Task OnClassChangedOfUpdateFormAsync(short classId)
        {
            try
            {
                BilledMonth.ClassId = classId;
                FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == BilledMonth.ClassId).ToList();
                Shifts = await ShiftClient.GetShiftsByClassAsync(classId).ConfigureAwait(false);

                // This overrides the GroupId copied from the grid row; a row with GroupId 3 whose
                // class lists group 1 first ends with GroupId 1. It falls to 0 when the class has
                // no group types.
                BilledMonth.GroupId = FilteredGroupTypes?.FirstOrDefault()?.GroupID ?? 0;
                if (Shifts?.Any() ?? false)
                {
                    // Picking the first shift also sets ShiftId and loads upcoming months through
                    // the shift handler.
                    await OnShiftChangedAsync(Shifts?.FirstOrDefault()?.ShiftId ?? 0).ConfigureAwait(false);
                }

            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// Dialog callback: false means cancel and closes the form without any request.
        /// </summary>
        private async Task OnSubmitUpdateMonthAsync(bool status)
        {
            if (status == false)
            {
                ShowMonthUpdateForm = false;
                return;
            }

            try
            {
                // The button stays disabled while the request runs; the finally below restores it
                // for every outcome, including the early return on a failed response.
                DisableMonthUpdateFormPrimaryBtn = true;
                MonthUpdateFormPrimaryBtnText = "Processing...";
                Response response = await BillingClient.UpdateBilledMonthAsync(BilledMonth).ConfigureAwait(false);
                if (response.IsSuccess == false)
                {
                    // On a failed response the form stays open so the user can adjust and
                    // resubmit.
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Billed month updated successfully");
                ShowMonthUpdateForm = false;
                // The grid is reloaded after closing so the updated month appears.
                await RefreshBilledMonthsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                DisableMonthUpdateFormPrimaryBtn = false;
                MonthUpdateFormPrimaryBtnText = "Update";
            }
        }

        /// <summary>
        /// Fills the month dropdown with every month of the current level, then asks the server
        /// which months are upcoming for the form's class, shift, office, group and level to choose
        /// the default.
        /// </summary>
        private async Task LoadUpcomingBilledMonths()
        {
            try
            {
                var months = await MasterDataService.GetMonthsAsync().ConfigureAwait(false);
                UpCommingBilledMonths = months.Where(x => x.LevelID == LevelId).Select(x => new DtoForUpCommingBilledMonth
                {
                    MonthId = x.MonthID,
                    MonthName = x.MonthName
                }).ToList();

                var upcomingMonths = await BillingClient.GetUpCommingBilledMonthsAsync(BilledMonth.ClassId, BilledMonth.ShiftId, ScomsConfig.OfficeId, BilledMonth.GroupId, LevelId).ConfigureAwait(false);
                if (upcomingMonths?.Any() ?? false)
                {
                    // The first upcoming month becomes the selection; if the server returns months
                    // 5 and 6, MonthId becomes 5.
                    BilledMonth.MonthId = (short)(upcomingMonths?.FirstOrDefault()?.MonthId ?? 0);
                }
                else
                {
                    // With no upcoming months the selection is cleared to 0.
                    BilledMonth.MonthId = 0;
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// Group dropdown handler: month choices depend on the group, so they are reloaded.
        /// </summary>
        private async Task OnGroupChangedAsync(short groupId)
        {
            BilledMonth.GroupId = groupId;
            await LoadUpcomingBilledMonths().ConfigureAwait(false);
        }

        /// <summary>
        /// Shift dropdown handler, also reached from the class cascade; it reloads the month
        /// choices.
        /// </summary>
        private async Task OnShiftChangedAsync(short shiftId)
        {
            BilledMonth.ShiftId = shiftId;
            await LoadUpcomingBilledMonths().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the form for a grid row, or for an empty row when adding. Class, group and shift
        /// default to 0 when the row lacks them; office comes from ScomsConfig and tenant from the
        /// stored organisation id.
        /// </summary>
        private async Task OpenEntryDialogAsync(DtoForClassBilledMonth profile)
        {
            try
            {
                ShowEntrySpinner = true;
                ShowMonthUpdateForm = true;
                DisableMonthUpdateFormPrimaryBtn = false;
                MonthUpdateFormPrimaryBtnText = "Update";
                FilteredClasses = Classes.Where(x => x.LevelId == LevelId).ToList();
                BilledMonth = new DtoForBilledMonth()
                {
                    Id = (short)profile?.Id,
                    OfficeId = ScomsConfig.OfficeId,
                    TenantId = (AuthResponse?.OrgnId).ToString(),
                    ClassId = (short)(profile?.ClassId ?? 0),
                    GroupId = (short)(profile?.GroupId ?? 0),
                    ShiftId = (short)(profile?.ShiftId ?? 0),
                };
                // The class cascade then replaces group, shift and month with the defaults for
                // that class.
                await OnClassChangedOfUpdateFormAsync(BilledMonth.ClassId).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // The entry spinner stays on until the whole cascade has finished or failed.
                ShowEntrySpinner = false;
            }
        }

        /// <summary>
        /// Adding reuses the edit path with a blank row, so the form starts from default ids.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await OpenEntryDialogAsync(new DtoForClassBilledMonth()).ConfigureAwait(false);
        }


        #endregion

    }
}
