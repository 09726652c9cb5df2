/*
 * Shows a student's past academic records in a grid and lets the user add or edit one in a side
 * panel, then export the list to PDF or Excel. On first render the component loads the records for
 * StudentId and reads office details from local storage. Opening the panel copies the chosen row
 * into StudentPastAcademicHistory and keeps the original row in
 * ExistingStudentPastAcademicHistory, so edits only touch the copy until it is submitted.
 * Submitting validates the copy, sends it to the students client and reloads the whole list on
 * success. The input handlers reset a field to empty or zero when a typed value is out of range.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class PreviousAcademicDetailsComponent : ComponentBase
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; }
        [Inject]
        public IStudentOnBoardingClient StudentOnBoardingClient { get; set; }
        [Inject]
        public IExportService ExportService { get; set; }
        [Inject]
        public IStudentInfoesClient StudentInfoesClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        /// <summary>
        /// Rows shown in the grid and used for export; it stays null until the first load succeeds.
        /// </summary>
        public List<DtoForStudentPastAcademicHistory> StudentPastAcademicInfo { get; set; }
        public ScomsGrid<DtoForStudentPastAcademicHistory> StudentPastAcademicInfoGrid { get; set; }
        [Parameter]
        public int StudentId { get; set; }
        [Parameter]
        public StudentInfoDto PdfStudentInfo { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        [Parameter]
        public bool ShowStaticActionsOnly { get; set; } = false;
        [Parameter]
        public Func<string, Task> OnPdfExport { get; set; }
        [Parameter]
        public bool ShowGridRegNo { get; set; } = true;
        [Parameter]
        public bool ShowGridYear { get; set; } = true;
        [Parameter]
        public bool ShowGridSymbolNo { get; set; } = true;
        [Parameter]
        public bool ShowGridALevel { get; set; } = true;
        [Parameter]
        public bool ShowGridInstitution { get; set; } = true;
        [Parameter]
        public bool ShowGridBoard { get; set; } = true;
        [Parameter]
        public bool ShowGridTotalMarks { get; set; } = true;
        [Parameter]
        public bool ShowGridPercentage { get; set; } = true;
        [Parameter]
        public bool ShowGridDivision { get; set; } = true;
        [Parameter]
        public bool ShowGridAction { get; set; } = true;
        [Parameter]
        public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        /// <summary>
        /// Defaults to three rows per page in the list view.
        /// </summary>
        [Parameter]
        public int ListViewPageSize { get; set; } = 3;
        public bool ShowSpinner { get; set; }
        public bool ShowPanel { get; set; }
        public string PrimaryButtonText { get; set; }
        public DtoForStudentPastAcademicHistory StudentPastAcademicHistory { get; set; }
        /// <summary>
        /// The row as it was when the panel opened, compared field by field in DisableSubmitBtn to
        /// detect unsaved edits.
        /// </summary>
        public DtoForStudentPastAcademicHistory ExistingStudentPastAcademicHistory { get; set; }
        public string PanelTitle { get; set; }
        public bool DisablePrimaryButton { get; set; } = false;
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public List<DtoForInstitution> Institutions { get; set; }
        public bool ShowPanelSpinner { get; set; }
        public bool ShowInstitutionForm { get; set; }
        /// <summary>
        /// The same list instance is cleared and refilled by each validation run and then returned
        /// from it.
        /// </summary>
        public List<string> ErrorMessage { get; set; } = [];

        /// <summary>
        /// The submenu is looked up before loading, and office details are read from local storage
        /// under "officeDetails" only after the records are loaded. GetPreviousAcademicDetailsAsync
        /// clears ShowSpinner in its own finally before that storage read, and this method clears
        /// it again.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                await GetPreviousAcademicDetailsAsync().ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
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
        /// Replaces the whole list with a fresh fetch for StudentId. Since ConfigureAwait(false)
        /// may resume off the renderer's context, the re-render is dispatched through InvokeAsync.
        /// A failed fetch shows a toast and leaves the previous list in place.
        /// </summary>
        private async Task GetPreviousAcademicDetailsAsync()
        {
            try
            {
                ShowSpinner = true;
                StudentPastAcademicInfo = await StudentInfoesClient.GetPastAcademicInfoAsync(StudentId).ConfigureAwait(false);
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
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Chooses edit or add mode from RecNo: a value above zero means an existing row, and
        /// anything else, including a null argument or the empty object passed by the add button,
        /// means a new one. For example, a row with RecNo 5 gets "Update" and "Edit Past Academic
        /// History", while new() gets "Add". Institutions are fetched each time the panel opens.
        /// </summary>
        private async Task ShowStudentPastAcademicHistoryPanelAsync(DtoForStudentPastAcademicHistory studentPastAcademicHistory)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                PrimaryButtonText = studentPastAcademicHistory?.RecNo > 0 ? "Update" : "Add";
                PanelTitle = studentPastAcademicHistory?.RecNo > 0 ? "Edit Past Academic History" : "Add Past Academic History";
                Institutions = await StudentOnBoardingClient.GetInstitutionsAsync().ConfigureAwait(false);
                // Edit mode builds a separate copy so that typing in the form does not change the
                // grid row or ExistingStudentPastAcademicHistory. The casts only run after the
                // RecNo check has shown the argument is not null.
                StudentPastAcademicHistory = studentPastAcademicHistory?.RecNo > 0 ? new DtoForStudentPastAcademicHistory()
                {
                    RecNo = (int)studentPastAcademicHistory?.RecNo,
                    RegNo = studentPastAcademicHistory?.RegNo,
                    Year = studentPastAcademicHistory?.Year,
                    SymbolNo = studentPastAcademicHistory?.SymbolNo,
                    ALevel = studentPastAcademicHistory?.ALevel,
                    Board = studentPastAcademicHistory?.Board,
                    Division = studentPastAcademicHistory?.Division,
                    TotalMarks = (float)studentPastAcademicHistory?.TotalMarks,
                    Percentage = (float)studentPastAcademicHistory?.Percentage,
                    IsGpa = (bool)studentPastAcademicHistory?.IsGpa,
                    Iid = (short)studentPastAcademicHistory?.Iid,
                } : new DtoForStudentPastAcademicHistory();
                ExistingStudentPastAcademicHistory = studentPastAcademicHistory;
                DisablePrimaryButton = false;
                ShowInstitutionForm = false;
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
                ShowPanelSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// The submit button is disabled only in edit mode, and only when every field matches the
        /// original. String fields are trimmed before comparing, so adding trailing spaces alone
        /// still counts as unchanged. In add mode this always returns false.
        /// </summary>
        private bool DisableSubmitBtn()
        {
            if (StudentPastAcademicHistory?.RecNo > 0)
            {
                return StudentPastAcademicHistory?.RegNo?.Trim() == ExistingStudentPastAcademicHistory.RegNo?.Trim() &&
                    StudentPastAcademicHistory?.Year?.Trim() == ExistingStudentPastAcademicHistory.Year?.Trim() &&
                    StudentPastAcademicHistory?.SymbolNo?.Trim() == ExistingStudentPastAcademicHistory.SymbolNo?.Trim() &&
                    StudentPastAcademicHistory?.ALevel?.Trim() == ExistingStudentPastAcademicHistory.ALevel?.Trim() &&
                    StudentPastAcademicHistory?.Board?.Trim() == ExistingStudentPastAcademicHistory.Board?.Trim() &&
                    StudentPastAcademicHistory?.Division?.Trim() == ExistingStudentPastAcademicHistory.Division?.Trim() &&
                    StudentPastAcademicHistory?.TotalMarks == ExistingStudentPastAcademicHistory?.TotalMarks &&
                    StudentPastAcademicHistory?.Percentage == ExistingStudentPastAcademicHistory?.Percentage &&
                    StudentPastAcademicHistory?.IsGpa == ExistingStudentPastAcademicHistory?.IsGpa &&
                    StudentPastAcademicHistory?.Iid == ExistingStudentPastAcademicHistory?.Iid;
            }
            return false;
        }
        /// <summary>
        /// A false status means the panel was cancelled: it closes without validating or saving.
        /// Validation runs before the try block, so a failed check shows only the first message and
        /// leaves the panel open with the button state unchanged.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPanel = false;
                return;
            }
            ErrorMessage = HandleStudentPastAcademicHistoryValidation();
            if (ErrorMessage?.Any() ?? false)
            {
                ToastService.ShowError(ErrorMessage?.FirstOrDefault());
                return;
            }
            try
            {
                // The button is disabled and relabelled while the request runs; the finally block
                // restores the label from RecNo and re-enables it on every path.
                DisablePrimaryButton = true;
                PrimaryButtonText = StudentPastAcademicHistory.RecNo > 0 ? "Updating..." : "Adding...";
                // StudentId is copied from the parameter onto the record just before sending,
                // because the edit copy is built without it.
                StudentPastAcademicHistory.StudentId = StudentId;
                Response response = await StudentInfoesClient.SubmitPastAcademicInfoAsync(StudentPastAcademicHistory).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                // On success the panel closes and the grid is reloaded from the server instead of
                // being patched locally.
                ToastService.ShowSuccess(StudentPastAcademicHistory.RecNo > 0 ? "Student Past Academic History updated successfully" : "Academic History added successfully");
                ShowPanel = false;
                await GetPreviousAcademicDetailsAsync().ConfigureAwait(false);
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
                PrimaryButtonText = StudentPastAcademicHistory.RecNo > 0 ? "Update" : "Add";
                DisablePrimaryButton = false;
            }
        }
        /// <summary>
        /// Collects every failed rule rather than stopping at the first one, in the order ALevel,
        /// Board, Year, Institution.
        /// </summary>
        private List<string> HandleStudentPastAcademicHistoryValidation()
        {
            ErrorMessage.Clear();
            if (string.IsNullOrWhiteSpace(StudentPastAcademicHistory?.ALevel))
            {
                ErrorMessage.Add("Alevel is required");
            }
            if (string.IsNullOrWhiteSpace(StudentPastAcademicHistory?.Board))
            {
                ErrorMessage.Add("Board is required");
            }
            if (string.IsNullOrWhiteSpace(StudentPastAcademicHistory?.Year))
            {
                ErrorMessage.Add("Year is required");
            }
            // The institution passes if either an existing institution is picked (Iid above zero)
            // or a new institution name was typed through the inline form. If the record itself is
            // null, the comparison with zero is false, so this rule adds no message.
            if (StudentPastAcademicHistory?.Iid <= 0 && string.IsNullOrWhiteSpace(StudentPastAcademicHistory?.AcademicInstitution?.Name))
            {
                ErrorMessage.Add("Institution is required");
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Header rows are label and value pairs built from PdfStudentInfo. Each data object lists
        /// the same eight fields in the same order as the columns list, so the two must be changed
        /// together.
        /// </summary>
        private (string[][] headerDetails, List<string> columns, List<object> data) PrepareExportData()
        {
            string[][] headerDetails =
            [
                ["Student ID", PdfStudentInfo?.Id.ToString()],
                ["Section", PdfStudentInfo?.SectionName],
                ["Name", PdfStudentInfo?.StudentName],
                ["Roll No.", PdfStudentInfo?.RollNo.ToString()],
                ["Class", PdfStudentInfo?.ClassName]
            ];

            // This enumerates StudentPastAcademicInfo directly; the export buttons are disabled by
            // DisableExportBtn while that list is null or empty.
            var data = StudentPastAcademicInfo.Select(x => new
            {
                x.RegNo,
                x.Year,
                x.SymbolNo,
                x.ALevel,
                x.Board,
                x.Division,
                x.TotalMarks,
                x.Percentage
            }).ToList<object>();

            var columns = new List<string>
            {
                "Reg No",
                "Year",
                "Symbol No",
                "A Level",
                "Board",
                "Division",
                "Total Marks",
                "Percentage"
            };

            return (headerDetails, columns, data);
        }
        private async Task ExportToPdfAsync()
        {
            var (headerDetails, columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync(columns, data, headerDetails: headerDetails).ConfigureAwait(false);
        }
        private async Task ExportToExcelAsync()
        {
            var (headerDetails, columns, data) = PrepareExportData();
            // The Excel file name ends with the current date converted to the Nepali calendar.
            await ExportService.ExportToExcelAsync(columns, data, $"Academic_History_{DateTime.Now.ToNepaliDate()}", headerDetails: headerDetails).ConfigureAwait(false);
        }
        private async Task OnAddBtnClickedAsync() => await ShowStudentPastAcademicHistoryPanelAsync(new()).ConfigureAwait(false);
        /// <summary>
        /// With a null list the lifted negation gives null, which the ?? turns into true. An empty
        /// list gives true and a non-empty list gives false.
        /// </summary>
        private bool DisableExportBtn()
        {
            return !StudentPastAcademicInfo?.Any() ?? true;
        }
        /// <summary>
        /// A GPA above 4 shows an error and, after a 30 ms delay, sets Percentage to zero. For
        /// example, 4.2 is rejected and 4.0 is kept.
        /// </summary>
        private async Task OnGpaInputAsync(float value)
        {
            if (value > 4)
            {
                ToastService.ShowError("GPA should be less than or equal to 4");
                await Task.Delay(30).ConfigureAwait(false);
                StudentPastAcademicHistory.Percentage = 0;
            }
        }
        /// <summary>
        /// A value above 100 is rejected and Percentage is set to zero after the delay; exactly 100
        /// is allowed.
        /// </summary>
        private async Task OnPercentageInputAsync(float value)
        {
            if (value > 100)
            {
                ToastService.ShowError("Percentage should be less than or equal to 100");
                await Task.Delay(30).ConfigureAwait(false);
                StudentPastAcademicHistory.Percentage = 0;
            }
        }
        /// <summary>
        /// The limit here is exclusive: 999 passes and 1000 is reset to zero.
        /// </summary>
        private async Task OnTotalMarksInputAsync(float value)
        {
            if (value >= 1000)
            {
                ToastService.ShowError("Total Marks should be less than 1000");
                await Task.Delay(30).ConfigureAwait(false);
                StudentPastAcademicHistory.TotalMarks = 0;
            }
        }
        /// <summary>
        /// The TryParse result is ignored, so text that does not parse becomes 0 and is never
        /// rejected here; it is left for the required-Year check at submit. Only a parsed year
        /// above the current Nepali-calendar year clears the field.
        /// </summary>
        private async Task OnYearInputAsync(string value)
        {
            try
            {
                int.TryParse(value, out int year);
                if (year > DateTime.Now.ToNepaliDate().Year)
                {
                    ToastService.ShowError("Year should be less than or equal to academic year");
                    await Task.Delay(30).ConfigureAwait(false);
                    StudentPastAcademicHistory.Year = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
                await Task.Delay(30).ConfigureAwait(false);
                StudentPastAcademicHistory.Year = string.Empty;
            }
        }
        /// <summary>
        /// Switching between GPA and percentage mode clears Percentage and Division, so a value
        /// entered under the other mode does not carry over.
        /// </summary>
        private void OnIsGpaChanged(bool isChecked)
        {
            StudentPastAcademicHistory.IsGpa = isChecked;
            StudentPastAcademicHistory.Percentage = 0;
            StudentPastAcademicHistory.Division = string.Empty;
        }
        /// <summary>
        /// Setting Iid to zero and starting a fresh AcademicInstitution moves the institution check
        /// in validation onto the typed institution name instead of a selected one.
        /// </summary>
        private void OpenInstitutionForm()
        {
            ShowInstitutionForm = true;
            StudentPastAcademicHistory.Iid = 0;
            StudentPastAcademicHistory.AcademicInstitution = new();
        }
    }
}
