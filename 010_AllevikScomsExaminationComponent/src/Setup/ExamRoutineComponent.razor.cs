/*
 * Blazor component code for viewing and editing the exam routine of the current office and
 * academic year. Loading runs as a chain. Initialisation reads the stored organisation and office
 * details and the master lists. Picking a level then selects its first class, and the class
 * selects its first group and first active exam type, which fixes the filter for fetching routine
 * rows. The user edits the rows in memory through the date, applicable and shared-time handlers.
 * The confirmation dialog stamps ids and audit fields on every row, converts times to UTC, submits
 * the whole list and reloads it. ShowSpinner and the dialog flags are shared state read by the
 * markup.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup
{
    public partial class ExamRoutineComponent {

        [Inject]
        public IMasterDataService MasterDataService { get; set; } = null!;

        [Inject]
        public IExamTypeService ExamTypeService { get; set; } = null!;

        [Inject]
        public IExamRoutineService ExamRoutineService { get; set; } = null!;

        [Inject]
        public IToastService ToastService { get; set; } = null!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = null!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; } = null!;

        [Parameter]
        public string MenuUrl { get; set; } = null!;



        /// <summary>
        /// Rows shown in the grid. The submit handler and the timer dialog both change these same
        /// objects in place.
        /// </summary>
        public List<ExamRoutineDto>? ExamRoutines { get; set; }
        public ScomsGridView<ExamRoutineDto> ExamRoutineGrid { get; set; } = null!;
        public bool ShowSpinner { get; set; }
        public bool ShowUpdateConfirmationDialog { get; set; }
        public bool DisableUpdateConfirmationDialogPrimaryBtn { get; set; }
        public string UpdateConfirmationDialogPrimaryBtnText { get; set; } = null!;
        public List<DtoForExamType>? ExamTypes { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;
        public DtoForOfficeDetail OfficeDetail { get; set; } = null!;

        public List<DtoForLevels>? Levels { get; set; }
        public List<DtoForStudentClasses>? Classes { get; set; }
        public List<DtoForGroupType>? Groups { get; set; }
        /// <summary>
        /// Groups that belong to the current class, rebuilt on each class change.
        /// </summary>
        public List<DtoForGroupType>? FilteredGroups { get; set; }


        /// <summary>
        /// Classes matching the office type and the current level, rebuilt on each level change.
        /// </summary>
        public List<DtoForStudentClasses>? FilteredClasses { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// The four current filter ids. A value of 0 means nothing is selected, and the change
        /// handlers test for it with &lt;= 0.
        /// </summary>
        public short ClassId { get; set; } = 0;
        public short ExamTypeId { get; set; } = 0;
        public short LevelId { get; set; } = 0;
        public short GroupId { get; set; } = 0;

        public bool ShowTimerDialog { get; set; }
        /// <summary>
        /// Shared start and end times that SubmitTimerDialog copies onto every row.
        /// </summary>
        public DateTime GlobalStartTime { get; set; }

        public DateTime GlobalEndTime { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The body runs at most twice. The first HttpRequestException sets retry and reruns it
            // from the start, and the second is reported and ends the loop. Any other exception is
            // reported at once with no retry.
            bool hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;
                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                    // Both values come from browser local storage under fixed keys.
                    // OfficeDetail.TypeId then filters levels and classes, and the staff id in
                    // AuthResponse stamps rows on submit.
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                    List<DtoForLevels> levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
                    Groups = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);

                    // Only levels of the office's type are offered, and the first one becomes the
                    // starting level.
                    Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                    LevelId = (short)Levels.FirstOrDefault()?.LevelId!;
                    Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);

                    // Classes must be loaded before this call because it filters them. It runs the
                    // rest of the chain down to the routine fetch.
                    await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
                    ShowSpinner = false;
                    // continue jumps to the loop test, and retry is still false here, so the loop
                    // ends after the finally block.
                    continue;
                }
                catch (HttpRequestException ex)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(ex, ToastService);
                        break;
                    }
                    retry = true;
                    hasUnauthorizedRetry = true;
                    continue;
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                    break;
                }
                finally
                {
                    ShowSpinner = false;
                }
            } while (retry);
        }

        private async Task RefreshExamRoutinesAsync()
        {
            try
            {
                ShowSpinner = true;
                // The query uses the office and year from ScomsConfig with the current exam type,
                // class and group, and it replaces the whole list.
                ExamRoutines = await ExamRoutineService.ExamRoutineListAsync(ScomsConfig.OfficeId, ScomsConfig.UserYear, ExamTypeId, ClassId, GroupId).ConfigureAwait(false);
                //show time in local timezone
                ExamRoutines.ForEach(x => {
                    // Times arrive from the service and are shown in local time. They are turned
                    // back to UTC when they are saved.
                    x.eTime = x.eTime.ToLocalTime();
                    x.StartTime = x.StartTime.ToLocalTime();
                }
                    );
                ShowSpinner = false;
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
                // The awaits use ConfigureAwait(false), so the re-render is queued through
                // InvokeAsync rather than called directly.
                InvokeAsync(StateHasChanged);
            }
        }
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            // Example: with office type 2 and level 5, only classes with TypeId 2 and LevelId 5
            // remain, and the first one's id becomes ClassId.
            FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == levelId).ToList();
            ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
            if (ClassId <= 0)
            {
                // Stopping here leaves groups, exam types and routine rows as they were for the
                // previous level.
                ToastService.ShowError("No class found for the selected level");
                return;
            }
            await OnClassChangedAsync(ClassId).ConfigureAwait(false);

        }

        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                ShowSpinner = true;
                ClassId = classId;
                // The early return still runs the finally block, so the spinner is cleared.
                if (ClassId <= 0)
                    return;
                // Groups depend on the class, so changing class resets the group to its first
                // entry, or 0 when the class has none.
                FilteredGroups = Groups.Where(x => x.ClassID == ClassId).ToList();
                GroupId = FilteredGroups.FirstOrDefault()?.GroupID ?? 0;

                // Exam types are fetched per level, not per class, and only active ones are kept.
                // The first one becomes the current exam type.
                ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
                ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                ExamTypeId = (short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? 0);



                if (ExamTypeId <= 0)
                {
                    ToastService.ShowError("No exam type found for the selected class");
                    return;
                }

                await RefreshExamRoutinesAsync().ConfigureAwait(false);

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

        /// <summary>
        /// Changing the exam type or the group keeps the other filters and only reloads the rows.
        /// </summary>
        private async Task OnExamTypeChangedAsync(short examTypeId)
        {
            ExamTypeId = examTypeId;
            await RefreshExamRoutinesAsync().ConfigureAwait(false);
        }



        /// <summary>
        /// Opens the confirm dialog with its button enabled and labelled Yes.
        /// SubmitUpdateConfirmationDialogAsync receives the user's answer.
        /// </summary>
        private void OpenUpdateConfirmationDialog()
        {
            ShowUpdateConfirmationDialog = true;
            DisableUpdateConfirmationDialogPrimaryBtn = false;
            UpdateConfirmationDialogPrimaryBtnText = "Yes";

        }

        private async Task SubmitUpdateConfirmationDialogAsync(bool status)
        {
            // A false answer only closes the dialog and leaves the rows unchanged.
            if (!status)
            {
                ShowUpdateConfirmationDialog = false;
                return;
            }
            try
            {
                // The button is disabled and relabelled while the save runs, and the finally block
                // restores both whatever the outcome.
                DisableUpdateConfirmationDialogPrimaryBtn = true;
                UpdateConfirmationDialogPrimaryBtnText = "Processing...";
                ExamRoutines!.ForEach(x =>
                {
                    // Every row is stamped with the current filter ids, office, year, modifying
                    // staff id and UTC time, so the service receives complete rows.
                    x.ExamTypeId = (int)ExamTypeId;
                    x.ClassId = (int)ClassId;
                    x.GroupId = GroupId;
                    x.OfficeId = (int)ScomsConfig.OfficeId;
                    x.AyearId = (int)ScomsConfig.UserYear;
                    x.mUserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                    x.mDate = DateTime.UtcNow;
                    // A row marked not applicable is sent with an empty date.
                    if(x.IsApplicable == false)
                        x.BsDate = string.Empty;


                    if (x.eTime == DateTime.MinValue)
                        x.eTime = default;

                    // Every row was turned to local time when it was loaded, so every row is sent
                    // back in UTC.
                    x.StartTime = x.StartTime.ToUniversalTime();
                    x.eTime = x.eTime.ToUniversalTime();

                    // Rows that already have a creator keep their creation fields. Only rows being
                    // created for the first time get cUserId and cDate.
                    if (x.cUserId > 0)
                        return;

                    x.cUserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                    x.cDate = DateTime.UtcNow;
                });

                // before submitting, check all exam routine have date selected
                if(ExamRoutines!.Any(x => string.IsNullOrWhiteSpace(x.BsDate) && x.IsApplicable == true))
                {
                    ToastService.ShowError("Please select date for all exam routine");
                    return;
                }

                // The full list is sent in one call. A response with IsSuccess false shows its
                // Message and leaves the dialog open.
                var response = await ExamRoutineService.SubmitRuotineAsync(ExamRoutines).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ShowUpdateConfirmationDialog = false;
                ToastService.ShowSuccess("Exam routine updated successfully");

                // Reloading fetches the saved rows and turns their times back to local time.
                await RefreshExamRoutinesAsync().ConfigureAwait(false);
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
                DisableUpdateConfirmationDialogPrimaryBtn = false;
                UpdateConfirmationDialogPrimaryBtnText = "Yes";
            }
        }

        /// <summary>
        /// Picking a date for a row also marks that row applicable, so the submit check requires it
        /// to have a date.
        /// </summary>
        private static void OnDateSelected(ExamRoutineDto examRoutine, string date)
        {
            examRoutine.BsDate = date;
            examRoutine.IsApplicable = true;
        }


        private async Task OnGroupChangedAsync(short gropuId)
        {
            GroupId = gropuId;
            await RefreshExamRoutinesAsync().ConfigureAwait(false);
        }

         private void OpenTimerDialog()
            {
        ShowTimerDialog = true;
    }

    /// <summary>
    /// Either answer closes the dialog, and only true overwrites the start and end times of every
    /// row with the global ones. The rows are not saved until the update dialog is confirmed.
    /// </summary>
    private void SubmitTimerDialog(bool status)
        {
        if (!status)
        {
            ShowTimerDialog = false;
        }
        else
        {
            ExamRoutines!.ForEach(x =>
            {
                x.StartTime = GlobalStartTime;
                x.eTime = GlobalEndTime;
            });

            ShowTimerDialog = false;
        }
    }

    /// <summary>
    /// Sets every row at once. On submit, unchecked rows are sent with their date cleared, and each
    /// checked row must have a date.
    /// </summary>
    private void OnGlobalApplicableChanged(bool isChecked)
    {
        ExamRoutines!.ForEach(x =>
        {
            x.IsApplicable = isChecked;
        });
    }
    }
}
