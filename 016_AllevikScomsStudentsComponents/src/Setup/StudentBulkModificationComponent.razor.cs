/*
 * Drives a Blazor screen for editing many students at once in a grid, filtered by year, office,
 * class, group and section. RefreshStudentInfoesAsync loads the rows, converts each Nepali birth
 * date to an English one and empties the pending-update list. Each cell edit passes through
 * OnGridRowChanged, which keeps one DtoForStudentDetail copy per edited student in
 * StudentInfoesForUpdate. After the user confirms the update dialog, that list is sent to the
 * server in one call and the grid reloads. Picking a class resets the section and group lists from
 * cached local storage before reloading. Export takes the visible grid columns and rows and names
 * the Excel file from the mode flags and the chosen filters.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Scoms;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Utils;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Interface;
using CYRODEX.Client.Interface.Students;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Setup
{
    public partial class StudentBulkModificationComponent : ComponentBase
    {
        [Inject] public JsInteropService JsInteropService { get; set; } = default!;
        [Inject] public BarCodeService BarCodeService { get; set; } = default!;
        [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
        [Inject] public IStorageClient StorageClient { get; set; } = default!;
        [Inject] public IExamRoutineService ExamRoutineService { get; set; } = default!;
        [Inject] public IStudentClassClient StudentClassClient { get; set; } = default!;
        [Inject] public ILevelsClient LevelsClient { get; set; } = default!;
        [Inject] public IStudentSectionClient StudentSectionClient { get; set; } = default!;
        [Inject] public IGroupTypeClient GroupTypeClient { get; set; } = default!;
        [Inject] public IExamTypeService ExamTypeService { get; set; } = default!;
        [Inject] public IExportService ExportService { get; set; } = default!;
        [Inject] public IPreviewer Previewer { get; set; } = default!;
        [Inject] public IJSRuntime JSRuntime { get; set; } = default!;

        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;
        [Inject] public IToastService ToastService { get; set; } = default!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject] public ITemplateDesignClient TemplateClient { get; set; } = default!;
        [Parameter] public bool IsRegistrationAndSymbolUpdate { get; set; } = false;
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public bool DisableEdit { get; set; }
        [Parameter] public RenderFragment? ActionsTemplate { get; set; }
        [Parameter] public bool ShowActionColumn { get; set; }
        [Parameter] public bool ShowIdCardGenerationInActionColumn { get; set; }
        [Parameter] public bool ShowAdmitCardGenerationInActionColumn { get; set; }
        [Parameter] public bool ShowBusCardGenerationInActionColumn { get; set; }
        [Parameter] public bool IsStudentDetailsComponent { get; set; }
        public bool NoTransportation { get; set; } = false;
        public DtoForSubMenus SubMenu { get; set; }
        public bool ShowSpinner { get; set; }
        public int PageSize { get; set; } = 10;
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public short OfficeId { get; set; } = 0;
        public short YearId { get; set; } = 0;
        public short ClassId { get; set; } = 0;
        public DtoForOfficeDetail OfficeDetail { get; set; } = new();
        public List<DtoForStudentClasses> Classes { get; set; } = new();
        public List<DtoForLevels> Levels { get; set; } = new();
        public short LevelId { get; set; } = 0;
        public List<DtoForGroupType> GroupTypes { get; set; } = new();
        public List<DtoForHouse> Houses { get; set; } = new();
        /// <summary>
        /// Sections has no initializer, so it stays null until OnClassChangedAsync fills it from
        /// local storage.
        /// </summary>
        public List<DtoForStudentSection> Sections { get; set; }
        public List<DtoForStudentSection> UpdateSections { get; set; }
        public short SectionId { get; set; } = 0;
        public short GroupId { get; set; } = 0;
        public bool ShowPdfSpinner { get; set; } = false;
        public ScomsGridView<DtoForStudentInfoDisplayInDashboard> StudentsGrid { get; set; } = default!;
        public bool ShowSubmitConfirmationDialog { get; set; } = false;
        public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; } = false;
        public string SubmitConfirmationDialogPrimaryBtnText { get; set; } = "Update";
        public short ExamTypeId { get; set; } = 0;
        public List<DtoForExamType> ExamTypes { get; set; } = new();
        public string SymbolNoPrefix { get; set; } = default!;
        public long SymbolNoStartingFrom { get; set; }
        public string SymbolNoSuffix { get; set; } = default!;
        public bool ShowGenerateSymbolNoDialog { get; set; } = false;
        public bool ShowProfilePictureSpinner { get; set; } = false;
        public bool EnablePhotoUpload { get; set; } = false;
        public bool ShowParentEntryForm { get; set; } = false;
        public int ParentId { get; set; } = 0;
        public bool ShowDownloadSpinner { get; set; } = false;
        public bool ShowStudentEditFormDialog { get; set; } = false;
        public int StudentId { get; set; } = 0;
        /// <summary>
        /// Returns the visible column headings and rows in display order. Both are null when the
        /// grid reference has not been set yet.
        /// </summary>
        private (List<string>, List<object>) PrepareExportData()
        {
            var columns = StudentsGrid?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
            var data = StudentsGrid?.GetVisibleData();
            return (columns, data);
        }
        public async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
        }

        public async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToExcelAsync(columns, data, GetFileName()).ConfigureAwait(false);
        }
        /// <summary>
        /// The first matching mode flag sets the prefix, checked in the order ID card, admit card,
        /// bus card. Each filter that is set then adds "_" and its name. For example, ID-card mode
        /// with a class named "Nine" and section "A" gives "IDCard_Nine_A". An id missing from its
        /// list adds only "_", because concatenating a null name adds nothing.
        /// </summary>
        private string GetFileName()
        {
            string fileName = string.Empty;
            if (ShowIdCardGenerationInActionColumn)
                fileName += "IDCard";
            else if (ShowAdmitCardGenerationInActionColumn)
                fileName += "AdmitCard";
            else if (ShowBusCardGenerationInActionColumn)
                fileName += "BusCard";
            else
                fileName += "Student_Details";

            if (ClassId > 0)
                fileName = fileName + "_" + Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName;
            if (SectionId > 0)
                fileName = fileName + "_" + Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName;
            if (GroupId > 0)
                fileName = fileName + "_" + GroupTypes.FirstOrDefault(x => x.GroupID == GroupId)?.GroupType;
            return fileName;
        }

        /// <summary>
        /// Reloads the grid for the current YearId, OfficeId, ClassId, GroupId and SectionId. Any
        /// failure is shown as a toast instead of being thrown, so callers such as the class-change
        /// handler never see these errors.
        /// </summary>
        public async Task RefreshStudentInfoesAsync()
        {
            try
            {
                ShowSpinner = true;

                StudentInfoes = await StudentInfoesClient.GetStudentInfoAsync(YearId, OfficeId, ClassId, GroupId, SectionId).ConfigureAwait(false);
                // DobAd is rewritten only when Dob has text. A Dob that cannot be parsed as a
                // Nepali date yields an empty string, and a valid one becomes the English date as
                // yyyy/MM/dd.
                StudentInfoes.ForEach(x =>
                {
                    if (!string.IsNullOrWhiteSpace(x.Dob))
                    {
                        x.DobAd = NepDate.NepaliDate.TryParse(x.Dob, out var dob) ? dob.EnglishDate.ToString("yyyy/MM/dd") : string.Empty;
                    }
                });

                // The details view shows full parent names in the first-name fields. The rows come
                // fresh from the server on every refresh, so the last name is never appended
                // twice.
                if (IsStudentDetailsComponent)
                {
                    foreach (var student in StudentInfoes)
                    {
                        student.FatherFirstName = student.FatherFirstName + " " + student.FatherLastName;
                        student.MotherFirstName = student.MotherFirstName + " " + student.MotherLastName;
                    }
                }

                // Bus-card mode lists only students with a bus stop assigned (BusStopId above
                // zero). Every other mode shows the full list.
                if (ShowBusCardGenerationInActionColumn)
                {
                    FilteredStudentInfoes = StudentInfoes.Where(x => x.BusStopId > 0).ToList();
                }
                else
                {
                    FilteredStudentInfoes = StudentInfoes;
                }

                // Pending edits refer to the rows that were just replaced, so they are dropped.
                // Otherwise a later submit would send values the grid no longer shows.
                StudentInfoesForUpdate?.Clear();
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // The awaits above use ConfigureAwait(false), so the re-render is sent through
                // InvokeAsync to reach the renderer's dispatcher. The call is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Section and group lists depend on the class, so both are rebuilt from the cached local
        /// storage lists keyed by the enum member names. The first entry of each becomes the
        /// default, or 0 when the class has none, and only then is the grid reloaded with those
        /// values.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                ShowSpinner = true;
                ClassId = classId;
                var sections = await LocalStorageService.GetItemAsync<List<DtoForStudentSection>>(nameof(ApplicationLocalStorageKeys.studentSections)).ConfigureAwait(false);
                Sections = sections?.Where(x => x.ClassID == ClassId).ToList();
                SectionId = Sections?.FirstOrDefault()?.SectionID ?? 0;
                var groupTypes = await LocalStorageService.GetItemAsync<List<DtoForGroupType>>(nameof(ApplicationLocalStorageKeys.groupTypes)).ConfigureAwait(false);
                GroupTypes = groupTypes?.Where(x => x.ClassID == ClassId).ToList();
                GroupId = GroupTypes?.FirstOrDefault()?.GroupID ?? 0;
                await RefreshStudentInfoesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message, true);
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
        /// <summary>
        /// Changing the section or group alone keeps the other filters and reloads straight away.
        /// </summary>
        private async Task OnSectionChangedAsync(short sectionId)
        {
            SectionId = sectionId;
            await RefreshStudentInfoesAsync().ConfigureAwait(false);
        }
        private async Task OnGroupChangedAsync(short groupId)
        {
            GroupId = groupId;
            await RefreshStudentInfoesAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// The number-field handlers take the row as it stands and only record it for update.
        /// </summary>
        private void RollNoChanged(DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            OnGridRowChanged(studentInfo);
        }
        private void RegNoChanged(DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            OnGridRowChanged(studentInfo);
        }
        private void SymbolNoChanged(DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            OnGridRowChanged(studentInfo);
        }
        private void EmisNoChanged(DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            OnGridRowChanged(studentInfo);
        }
        /// <summary>
        /// The new section or house id is written onto the row before it is recorded, because the
        /// snapshot copies its values from the row.
        /// </summary>
        private void SectionChanged(short sectionId, DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            studentInfo.SectionId = sectionId;
            OnGridRowChanged(studentInfo);
        }
        private void HouseChanged(short houseId, DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            studentInfo.HouseId = houseId;
            OnGridRowChanged(studentInfo);
        }
        /// <summary>
        /// StudentInfoesForUpdate holds at most one entry per StudentId. A repeated edit removes
        /// the earlier snapshot and adds a new one built from the row's current values, so only the
        /// latest state is sent.
        /// </summary>
        private void OnGridRowChanged(DtoForStudentInfoDisplayInDashboard studentInfo)
        {
            var existingStudentInfo = StudentInfoesForUpdate.FirstOrDefault(x => x.StudentId == studentInfo?.StudentId);
            if (existingStudentInfo != null) StudentInfoesForUpdate.Remove(existingStudentInfo);

            StudentInfoesForUpdate.Add(new DtoForStudentDetail
            {
                StudentId = (int)studentInfo?.StudentId!,
                RollNo = (short)studentInfo?.RollNo!,
                ClassId = (short)studentInfo?.ClassId!,
                SectionId = (short)studentInfo?.SectionId!,
                GroupId = (short)studentInfo?.GroupId!,
                DetailId = (int)studentInfo?.DetailId!,
                HouseId = (short)studentInfo?.HouseId!,
                LevelId = (short)studentInfo?.LevelId!,
                OfficeId = (short)studentInfo?.OfficeId!,
                AYearId = (short)studentInfo?.AYearId!,
                BusStopId = (short)studentInfo?.BusStopId!,
                BusRouteId = (short)studentInfo?.BusRouteId!,
                CountryId = (int)studentInfo?.CountryId!,
                HostelId = (short)studentInfo?.HostelId!,
                ShiftId = (short)studentInfo?.ShiftId!,
                YearId = (short)studentInfo?.YearId!,
                DsBr = (string?)studentInfo?.DsBr,
                EmisNo = (string?)studentInfo?.EmisNo,
                DropDate = (string?)studentInfo?.DropDate,
                BoardersType = (string?)studentInfo?.BoardersType,
                ToRouteId = (int)studentInfo?.ToRouteId!,
                TenantId = studentInfo?.TenantId,
                FreeId = (short)studentInfo?.FreeId!,
                IsActive = studentInfo?.IsActive,
                RegNo = (string)studentInfo?.RegNo!,
                SymbolNo = (string)studentInfo?.SymbolNo!,
                ToBusTopId = (int)studentInfo?.ToBusTopId!,
                UsesType = (TransportationUsesType)studentInfo?.UsesType!,
                LastUpdatedBy = (int)studentInfo?.LastUpdatedBy!,
                ClassChangeStatus = (StudentClassChangeStatus)studentInfo?.ClassChangeStatus!,
                PrimaryContact = (PrimaryContact)studentInfo?.PrimaryContact!,
                IsCurrent = (bool)studentInfo?.IsCurrent!,
            });

            // The re-render lets the update button's enabled state follow the pending list.
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Only opens the confirmation dialog and resets its button. Nothing is sent until
        /// OnStudentsUpdateConfirmationSubmit receives true.
        /// </summary>
        public void OnStudentsUpdate()
        {
            ShowSubmitConfirmationDialog = true;
            DisableSubmitConfirmationDialogPrimaryBtn = false;
            SubmitConfirmationDialogPrimaryBtnText = "Update";
        }
        /// <summary>
        /// False means the user cancelled, so the dialog closes and the pending edits are kept.
        /// True sends every pending snapshot in one request.
        /// </summary>
        private async Task OnStudentsUpdateConfirmationSubmit(bool status)
        {
            if (!status)
            {
                ShowSubmitConfirmationDialog = false;
                return;
            }
            try
            {
                // The primary button is locked while the request runs to block a second submit,
                // and the finally block unlocks it on every path.
                DisableSubmitConfirmationDialogPrimaryBtn = true;
                SubmitConfirmationDialogPrimaryBtnText = "Updating...";
                Response response = await StudentInfoesClient.UpdateStudentsDetailAsync(StudentInfoesForUpdate).ConfigureAwait(false);
                // When the server reports failure, the dialog stays open and the pending list
                // stays intact, so the user can retry.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }
                ToastService.ShowSuccess("Students Updated Successfully!!");
                ShowSubmitConfirmationDialog = false;
                // The list is cleared before the reload. The reload clears it too, but only after
                // its own fetch succeeds.
                StudentInfoesForUpdate?.Clear();
                await RefreshStudentInfoesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {

                DisableSubmitConfirmationDialogPrimaryBtn = false;
                SubmitConfirmationDialogPrimaryBtnText = "Update";
            }
        }
        /// <summary>
        /// The null-conditional makes Any() yield a nullable bool, and the negation keeps it
        /// nullable. An empty list gives true (disabled), a non-empty list gives false, and a null
        /// list falls to "?? false" (enabled).
        /// </summary>
        public bool DisableUpdateButton()
        {
            return !StudentInfoesForUpdate?.Any() ?? false;
        }

        /// <summary>
        /// Returns true only when the grid's sorted data exists and is empty. A missing grid or
        /// data source gives null, which is not equal to false, so export stays enabled.
        /// </summary>
        public bool DisableExportButton()
        {
            return StudentsGrid?.SortedDataSource?.Any() == false;
        }

    }
}
