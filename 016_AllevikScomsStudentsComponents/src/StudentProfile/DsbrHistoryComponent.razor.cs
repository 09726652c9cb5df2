/*
 * Shows a student's DsBr change history and lets the user export it or record a new DsBr value. On
 * initialization it resolves the sub-menu, reads the organisation auth info from local storage,
 * then loads the history through RefreshDsbrHistoriesAsync. Both exports build their rows with
 * PrepareExportData from the loaded DsBrHistories list. The reset dialog copies the first history
 * entry into the Dsbr dto and saves it through the students client. A successful save reloads the
 * history so the grid and exports show the new entry.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class DsbrHistoryComponent : ComponentBase
   {
       #region Inject

        [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
        [Inject] public IExportService ExportService { get; set; } = default!;
        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;
        [Inject] public IToastService ToastService { get; set; } = default!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;

        #endregion

        #region Parameters

        [Parameter] public Func<string, Task>? OnPdfExport { get; set; }
        [Parameter] public int StudentId { get; set; }
        [Parameter] public Shared.Dtos.StudentInfoDto? PdfStudentInfo { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }
        [Parameter] public bool ShowStaticActionsOnly { get; set; } = false;

        [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        [Parameter] public bool ShowGridSerialNo { get; set; } = true;
        [Parameter] public bool ShowGridFromDate { get; set; } = true;
        [Parameter] public bool ShowGridToDate { get; set; } = true;
        [Parameter] public bool ShowGridTotalDays { get; set; } = true;
        [Parameter] public bool ShowGridDsBr { get; set; } = true;
        [Parameter] public bool ShowGridUpdatedBy { get; set; } = true;
        [Parameter] public bool ShowGridUpdatedDateTime { get; set; } = true;
        [Parameter] public string GridDsbrDisplayName { get; set; } = "DsBr";
        [Parameter] public int ListViewPageSize { get; set; } = 3;

        #endregion

        #region Public Declarations

        public DtoForUpdateDsBr Dsbr { get; set; } = default!;
        /// <summary>
        /// Filled from local storage in OnInitializedAsync; its StaffId is stamped as
        /// LastUpdatedBy, with 0 used when it or its EmployeeInfo is null.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; } = null!;

        public List<DtoForDsBrHistory>? DsBrHistories { get; set; }
        public Shared.Components.Grid.ScomsGrid<DtoForDsBrHistory> DsBrHistoriesGrid { get; set; } = default!;

        public bool ShowSpinner { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }
        public bool ShowDsbrResetDialog { get; set; } = false;
        public bool DisableDsbrResetDialogPrimaryBtn { get; set; } = false;
        public string DsbrResetDialogPrimaryBtnText { get; set; } = "Save";

        /// <summary>
        /// Snapshot of the DsBr value taken when the dialog opens, so DisableDsbrPrimaryBtn can
        /// tell whether the user changed it.
        /// </summary>
        public string? existingDsbr { get; set; }

        #endregion

        #region Initialized

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both URL parts get a leading slash before the lookup; a null ApplicationUrl
                // becomes just "/".
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                // RefreshDsbrHistoriesAsync catches its own errors, so these handlers only see
                // failures from the menu lookup or the local storage read.
                await RefreshDsbrHistoriesAsync();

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

        #endregion

        #region Refresh Dsbr History

        private async Task RefreshDsbrHistoriesAsync()
        {
            try
            {
                ShowSpinner = true;
                // Replaces the whole list on every call, so the grid and later exports always use
                // the latest server result.
                DsBrHistories = await StudentInfoesClient.GetDsBrHistoryAsync(StudentId);
                // InvokeAsync runs StateHasChanged on the renderer's context, so the grid redraws
                // even when this is reached after an awaited call.
                await InvokeAsync(() => StateHasChanged());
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
                // Re-renders again so the spinner is hidden whether the load succeeded or failed.
                await InvokeAsync(() => StateHasChanged());
            }
        }

        #endregion

        #region Prepate export pdf excel

        private (String[][] headerDetails, List<string> columns, List<object?> data) PrepareExportData()
        {
            // Label and value pairs printed above the table; when PdfStudentInfo is null each
            // interpolation yields an empty value rather than failing.
            var headerDetails = new string[][]
            {
                new[] { "Student ID", $"{PdfStudentInfo?.Id}" },
                new[] { "Section", $"{PdfStudentInfo?.SectionName}" },
                new[] { "Name", $"{PdfStudentInfo?.StudentName}" },
                new[] { "Roll No.", $"{PdfStudentInfo?.RollNo}" },
                new[] { "Class", $"{PdfStudentInfo?.ClassName}" }
            };

            // Projects each entry into an anonymous object whose property order matches the column
            // titles below, so the values line up with their headers.
            var data = DsBrHistories.Select(x => new
            {
                x.FromDate,
                x.ToDate,
                x.NoOfDays,
                x.DsBr,
                x.UpdatedBy,
                x.LastUpdatedDateTime,
            }).ToList<object?>();

            var columns = new List<string>() { "From Date", "To Date", "Total No Of Days", "DsBr", "Updated By", "Last Updated Date Time" };

            return (headerDetails, columns, data);
        }

        #endregion

        #region Export to Pdf & Excel

        private async Task ExportToPdfAsync()
        {
            (var headerDetails, var columns, var data) = PrepareExportData();

            await ExportService.ExportToPdfAsync(columns, data, null, "DsBr Histories", headerDetails);
        }

        private async Task ExportToExcelAsync()
        {
            (var headerDetails, var columns, var data) = PrepareExportData();

            // The file name carries today's local date converted to the Nepali calendar, so
            // exports from different days get different names.
            await ExportService.ExportToExcelAsync(columns, data,
                    $"DsBrHistory_{DateTime.Now.ToNepaliDate()}", null, null, headerDetails);
        }

        #endregion

        /// <summary>
        /// True when nothing has been loaded or the list is empty, which leaves nothing to export.
        /// </summary>
        private bool DisableExportBtn() => DsBrHistories is null || !DsBrHistories.Any();

        #region Dsbr Reset

        private void OpenDsbrResetDialog()
        {
            ShowDsbrResetDialog = true;
            DsbrResetDialogPrimaryBtnText = "Save";
            DisableDsbrResetDialogPrimaryBtn = false;

            // Starts from the first entry of the list as returned by the service; with no history
            // DsBr stays null and the user must type a value.
            Dsbr = new()
            {
                StudentId = StudentId,
                DsBr = DsBrHistories?.FirstOrDefault()?.DsBr,
                OfficeId = ScomsConfig.OfficeId,
                YearId = ScomsConfig.UserYear,
                LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                LastUpdatedDateTime = DateTime.UtcNow
            };

            existingDsbr = Dsbr?.DsBr;
            ShowDsbrResetDialog = true;
        }

        private bool DisableDsbrPrimaryBtn()
        {
            // The save button stays disabled for a blank value or an unchanged one; for example,
            // if existingDsbr is "A", then "A" and "  " both disable it and "B" enables it.
            return string.IsNullOrWhiteSpace(Dsbr?.DsBr) || Dsbr?.DsBr == existingDsbr;
        }

        private async Task SubmitDsbrResetDialogAsync(bool status)
        {
            try
            {
                // A false status means the dialog was cancelled, so it closes without a server
                // call; the finally block still resets the button.
                if (!status)
                {
                    ShowDsbrResetDialog = false;
                    return;
                }

                // Disabling the button while the request runs prevents a second submit of the same
                // dto.
                DsbrResetDialogPrimaryBtnText = "Saving...";
                DisableDsbrResetDialogPrimaryBtn = true;

                //Assign to the dto
                Dsbr.LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
                // Stamped again at submit because the value set when the dialog opened may be
                // stale by now.
                Dsbr.LastUpdatedDateTime = DateTime.UtcNow;

                var response = await StudentInfoesClient.UpdateScholarTypeAsyc(Dsbr);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Dsbr updated successfully");
                    ShowDsbrResetDialog = false;
                    // Reloads the list only after a successful save so the new entry appears at
                    // once.
                    await RefreshDsbrHistoriesAsync();
                }
                else
                {
                    // On failure the dialog stays open with the user's value, so they can retry.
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
                // Runs on success, failure and cancel, so the dialog always reopens with an
                // enabled "Save" button.
                DsbrResetDialogPrimaryBtnText = "Save";
                DisableDsbrResetDialogPrimaryBtn = false;
            }
        }

        #endregion
   }

}
