/*
 * Backs a Blazor page that lists class periods for a chosen level and class, and adds or edits
 * them through a dialog. Start-up picks a page size, reads office details from browser local
 * storage, loads the levels for the office type, and then cascades from the first level to its
 * first class to that class's period list. The dialog shares ClassPeriod, ClassIds, StartDateTime
 * and EndDateTime. OpenPeriodEntryDialog must run before SubmitPeriodEntryDialogAsync, because the
 * submit step reads ClassPeriod. A new period is saved as one record per selected class, while an
 * edited period is saved on its own. A successful save closes the dialog and reloads the list.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;
using Action = CYRODEX.Shared.Dtos.Auth.DtoForActions;

namespace Allevik.Scoms.Examination.Components.Setup
{
    public partial class ClassPeriodComponent : ComponentBase
    {
        #region Services

        [Inject]
        public ILevelsClient LevelsClient { get; set; }

        [Inject]
        public IStudentClassClient ClassClient { get; set; }

        [Inject]
        public JsInteropService JsInteropService { get; set; }

        [Inject]
        public IClassSubjectService ClassSubjectService { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public IExamTypeService ExamTypeService { get; set; }

        #endregion Services

        #region Properties

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }

        [Parameter]
        public string? MenuUrl { get; set; }

        [Parameter]
        public string? TenantId { get; set; }

        [Parameter]
        public bool ShowStaticActions { get; set; }

        [Parameter]
        public int? PageSize { get; set; }

        public List<StudentClassPeriodDto>? ClassPeriodList { get; set; }

        public List<DtoForStudentClasses>? Classes { get; set; }

        public List<int> ClassIds { get; set; } = new();

        public StudentClassPeriodDto? ClassPeriod { get; set; }

        public ScomsGridView<StudentClassPeriodDto> ClassPeriodGrid { get; set; }

        public DtoForOfficeDetail? OfficeDetail { get; set; }

        public List<DtoForLevels>? Levels { get; set; }

        public short ClassId { get; set; }

        public short LevelId { get; set; }

        public bool ShowSpinner { get; set; }

        public DtoForSubMenus? SubMenu { get; set; }

        #region Period Entry Dialog

        public bool ShowPeriodEntryDialog { get; set; }

        public bool DisablePeriodEntryDialogPrimaryBtn { get; set; }

        public string? PeriodEntryDialogPrimaryBtnText { get; set; }

        public string? PeriodEntryDialogTitle { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        #endregion Period Entry Dialog

        #endregion Properties

        #region Methods

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // MenuService is called statically, with a leading slash added to both URL
                // parameters, and the result is kept in SubMenu.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // A PageSize passed in by the parent component takes precedence; only when it is
                // missing is the size asked of the browser through JS interop.
                if (!PageSize.HasValue)
                    PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

                // Load office details
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // Load Levels
                Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                // Defaults to the first level, or to 0 when no levels come back; the cascade below
                // still runs with 0.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;

                // This call is not wrapped in its own try, so any failure while loading classes or
                // periods lands in the catch below.
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception during start-up, from local storage, levels or the cascade, is
                // shown as an error toast, and the finally block still hides the spinner.
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        #region Grid Events

        /// <summary>
        /// Stores the level, reloads its classes and selects the first one. Exceptions are not
        /// caught here; they go to the caller.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
            ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;

            // A ClassId of 0 means no class came back, so the previous ClassPeriodList is left in
            // place and only a warning is shown.
            if (ClassId > 0)
                await OnClassChangedAsync(ClassId).ConfigureAwait(false);

            else
                ToastService.ShowWarning("No class found for the selected level.", true);
        }

        /// <summary>
        /// Loads the periods of the current ClassId. Callers must set ClassId before calling this.
        /// </summary>
        private async Task RefreshClassPeriodsAsync()
        {
            try
            {
                ShowSpinner = true;
                ClassPeriodList = await ClassSubjectService.GetClassPeriodListAsync(ClassId).ConfigureAwait(false);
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
                // Rendering is requested through InvokeAsync because the awaits above use
                // ConfigureAwait(false) and may resume off the renderer's context. The returned
                // task is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Sets the selected class and reloads its periods. A non-positive id only updates ClassId
        /// and leaves the list untouched.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                ShowSpinner = true;

                ClassId = classId;

                if (classId > 0)
                    await RefreshClassPeriodsAsync().ConfigureAwait(false);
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
            }
        }

        #endregion Grid Events

        #region Dialog Event Methods

        /// <summary>
        /// A DTO with no fields set opens the dialog in add mode, provided its default PeriodId is
        /// zero or below.
        /// </summary>
        private void OnAddBtnClicked() => OpenPeriodEntryDialog(new StudentClassPeriodDto { });

        private void OpenPeriodEntryDialog(StudentClassPeriodDto classPeriod)
        {
            ClassPeriod = classPeriod;
            // A PeriodId of zero or below marks a new record, and the title, button text and
            // branch below all follow this rule.
            PeriodEntryDialogTitle = ClassPeriod.PeriodId <= 0 ? "Add Class Period" : "Edit Class Period";
            PeriodEntryDialogPrimaryBtnText = ClassPeriod.PeriodId <= 0 ? "Add" : "Update";
            DisablePeriodEntryDialogPrimaryBtn = false;
            ShowPeriodEntryDialog = true;

            // Add mode preselects only the current class, and StartDateTime and EndDateTime keep
            // their previous values. Edit mode leaves ClassIds untouched.
            if (classPeriod.PeriodId <= 0)
            {
                ClassIds.Clear();
                ClassIds.Add(ClassId);
            }

            else
            {
                // The stored times become today's date plus the time so the pickers can bind them;
                // for example, a StartTime of 08:30 becomes today at 08:30.
                StartDateTime = DateTime.Today.Add(classPeriod.StartTime);
                EndDateTime = DateTime.Today.Add(classPeriod.EndTime);
            }
        }

        /// <summary>
        /// A status of false means the dialog was dismissed, so it is just hidden and nothing is
        /// saved.
        /// </summary>
        private async Task SubmitPeriodEntryDialogAsync(bool status)
        {
            if (!status)
            {
                ShowPeriodEntryDialog = false;
                return;
            }

            try
            {
                DisablePeriodEntryDialogPrimaryBtn = true;
                PeriodEntryDialogPrimaryBtnText = "Processing...";

                // The record is always tied to the class currently selected on the page, and only
                // the time-of-day part of each picker value is kept.
                ClassPeriod.ClassId = ClassId;
                ClassPeriod.StartTime = StartDateTime.TimeOfDay;
                ClassPeriod.EndTime = EndDateTime.TimeOfDay;

                Response response;

                // An existing period is saved on its own, and the class checkboxes are ignored.
                if (ClassPeriod.PeriodId > 0)
                {
                    response = await ClassSubjectService.SaveClassPeriodAsync(ClassPeriod).ConfigureAwait(false);
                }

                else
                {
                    // Each selected class id gets its own copy; for example, ClassIds {3, 5}
                    // yields two records with the same name and times, one for class 3 and one for
                    // class 5.
                    List<StudentClassPeriodDto>? classPeriods = ClassIds.Select(classId => new StudentClassPeriodDto
                    {
                        PeriodName = ClassPeriod.PeriodName,
                        ClassId = (short)classId,
                        StartTime = ClassPeriod.StartTime,
                        EndTime = ClassPeriod.EndTime
                    }).ToList();

                    // Select never yields null, so in practice this only fires when no class is
                    // ticked. The early return still passes through the finally block.
                    if (classPeriods == null || !classPeriods.Any())
                    {
                        ToastService.ShowWarning("Please select at least one class.", true);
                        return;
                    }

                    response = await ClassSubjectService.SaveClassPeriodAsync(classPeriods).ConfigureAwait(false);
                }

                // Only on success does the dialog close and the list reload. A failed response
                // keeps the dialog open with its entries.
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Class period saved successfully.");
                    ShowPeriodEntryDialog = false;
                    await RefreshClassPeriodsAsync().ConfigureAwait(false);
                }

                else
                {
                    ToastService.ShowError(response.Message, true);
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
            finally
            {
                // Runs on every path, including the no-class early return, so the primary button
                // is always re-enabled with its mode label.
                DisablePeriodEntryDialogPrimaryBtn = false;
                PeriodEntryDialogPrimaryBtnText = ClassPeriod.PeriodId <= 0 ? "Add" : "Update";
            }
        }
        /// <summary>
        /// Ticking "all" copies every loaded class id into the selection, and unticking replaces it
        /// with an empty list.
        /// </summary>
        private void AllClassesCheckedChanged(bool isChecked) => ClassIds = isChecked ? Classes.Select(c => (int)c.ClassId).ToList() : new List<int>();
        /// <summary>
        /// Copies the incoming ids into a new list rather than holding on to the caller's sequence.
        /// </summary>
        private void OnClassSelectionChanged(IEnumerable<int> classIds) => ClassIds = [.. classIds];

        #endregion Dialog Event Methods

        #endregion Methods
    }
}
