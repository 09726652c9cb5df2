/*
 * Drives a Blazor screen that lists an office's salary runs and lets the user generate a new run,
 * reprocess or post an unposted one, and open one run as a per-staff payroll report that can be
 * exported to Excel. Initialization reads menu data, page size and three local-storage entries,
 * then loads the run list through the compensations client. Grid buttons store the chosen run in
 * SalaryMain and raise a Show flag for a dialog. Each dialog reports back through OnClose(bool),
 * and its handler calls the client, shows a toast and reloads the list on success. BuildRenderTree
 * renders either the run list or the report, based on ShowSalaryWrapper, and always renders the
 * four dialogs.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using NepDate;
using NepDate.Extensions;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.ComponentModel.DataAnnotations;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using System.Net.Http.Json;
using System.Text.Json;

namespace Allevik.Scoms.HRM.Components.Setup;

/// <summary>
/// All screen state is held in public properties. Handlers change them, and BuildRenderTree reads
/// them on the next render, so a new dialog or view must keep to this flag-and-render pattern
/// rather than render anything directly.
/// </summary>
public class SalaryConfigurationComponent : ComponentBase
{
    #region Inject
    /// <summary>
    /// Used only by ExportToExcelAsync, which passes it the column list and row data that
    /// PrepareExportData builds.
    /// </summary>
    [Inject] public IExportService ExportService { get; set; }
    /// <summary>
    /// Read during initialization for the keys "years", "orgnInfo" and "officeDetails". A missing
    /// key leaves the matching property at whatever the storage library returns for it.
    /// </summary>
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    /// <summary>
    /// Used only to call the browser function "calculatePageSize", whose result sizes both grids.
    /// </summary>
    [Inject] public IJSRuntime JsRuntime { get; set; }
    /// <summary>
    /// Every server call on this screen goes through this client. Generation and reprocessing share
    /// GenerateSalaryAsync; listing, the report, posting and locking each have their own method.
    /// </summary>
    [Inject] public ICompensationsClient CompensationsClient { get; set; }
    /// <summary>
    /// Shows every success and error message; the extra true argument is passed on every error
    /// call.
    /// </summary>
    [Inject] public IToastService ToastService { get; set; }
    #endregion

    #region Parameters
    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl are used together for a single menu lookup in
    /// OnInitializedAsync. The two URLs get a leading slash added there, so they are expected
    /// without one.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    #endregion

    #region Properties
    /// <summary>
    /// Report for the run being viewed. Its SalaryHeads decide how many dynamic columns the report
    /// grid and the Excel export get, and its SalariesDetails supplies one row per staff member.
    /// </summary>
    public DtoForSalaryWrapper SalaryWrapper { get; set; }
    /// <summary>
    /// Null until the first load succeeds. Every read uses null-conditional access, so a null list
    /// acts like an empty one in the generation checks and in OpenSalaryGenerationDialog.
    /// </summary>
    public List<DtoForSalaryMain> SalaryMainList { get; set; }
    /// <summary>
    /// Set by the component reference capture in BuildRenderTree. The list view's search box calls
    /// Search on it, so it only exists once the grid has rendered.
    /// </summary>
    public ScomsGridView<DtoForSalaryMain> SalaryMainGridView { get; set; }
    /// <summary>
    /// Captured the same way from the report grid and used by the report view's search box.
    /// </summary>
    public ScomsGrid<DtoForStaffDetails> StaffDetailsGrid { get; set; }
    /// <summary>
    /// Controls the list view only; while it is true, a spinner replaces the toolbar and grid.
    /// </summary>
    public bool ShowSpinner { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    /// <summary>
    /// Row count per page for both grids. It comes from JavaScript once, at initialization.
    /// </summary>
    public int PageSize { get; set; }
    /// <summary>
    /// Switches between the two views. ViewSalaryReportAsync sets it to true, and the report's Go
    /// Back button sets it to false.
    /// </summary>
    public bool ShowSalaryWrapper { get; set; }
    public string ShowSalaryWrapperDialogTitle { get; set; }
    /// <summary>
    /// Report-view spinner, shown while GetStaffPayrollAsync is running.
    /// </summary>
    public bool ShowSalaryWrapperSpinner { get; set; }
    /// <summary>
    /// Supplies EmployeeInfo.StaffId, which is sent as UserId in generation, reprocessing and
    /// posting.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Each dialog uses three members: a Show flag, a Disable flag for the primary button, and a
    /// button caption. The submit handler switches the caption to an "-ing" form while its call
    /// runs, and puts both back in finally.
    /// </summary>
    public bool ShowSalaryGenerationDialog { get; set; }
    public bool DisableSalaryGenerationDialogPrimaryBtn { get; set; }
    public string SalaryGenerationDialogPrimaryBtnText { get; set; }
    /// <summary>
    /// Request body for a new run. OpenSalaryGenerationDialog replaces it each time the dialog
    /// opens, and SubmitSalaryGenerationAsync fills it in just before sending.
    /// </summary>
    public GenerateSalaryDto GenerateSalary { get; set; }
    public List<DtoForYear> Years { get; set; }
    /// <summary>
    /// Year and Month hold the dialog's selected period. They are combined into a "yyyy/MM" string
    /// to match DtoForSalaryMain.YearMonth.
    /// </summary>
    public string Year { get; set; }
    public NepaliMonths Month { get; set; }
    
    /// <summary>
    /// The run the user last acted on. The view, post, lock and reprocess handlers and their
    /// dialogs all read this one shared field, so opening a second action replaces the target of
    /// the first.
    /// </summary>
    public DtoForSalaryMain SalaryMain { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }
    /// <summary>
    /// Same three-member dialog pattern as the generation dialog, here for posting, locking and
    /// reprocessing.
    /// </summary>
    public bool ShowPostSalaryConfirmation { get; set; }
    public bool DisablePostSalaryConfirmationPrimaryBtn { get; set; }
    public string PostSalaryConfirmationPrimaryBtnText { get; set; }
    public bool ShowLockSalaryConfirmation { get; set; }
    public bool DisableLockSalaryConfirmationPrimaryBtn { get; set; }
    public string LockSalaryConfirmationPrimaryBtnText { get; set; }
    public bool ShowReprocessSalaryConfirmation { get; set; }
    public bool DisableReprocessSalaryConfirmationPrimaryBtn { get; set; }
    public string ReprocessSalaryConfirmationPrimaryBtnText { get; set; }
    /// <summary>
    /// Report layout toggle. True gives two cells per salary head (amount and deduction) plus a
    /// sub-header row. False gives one net cell per head.
    /// </summary>
    public bool ShowDetailsOnGrid { get; set; }
    /// <summary>
    /// Payable choice in the generation dialog; reset to false each time that dialog opens.
    /// </summary>
    public bool IsPayable { get; set; }
    /// <summary>
    /// Posting request. PostSalary builds it, PostDateSelect may change its SaveDate, and
    /// OnPostSalarySubmitAsync sends it.
    /// </summary>
    public DtoForSalaryPost SalaryPost { get; set; }
    #endregion

    #region Lifecycle Methods
    /// <summary>
    /// Runs the whole load sequence up to two times. The first HttpRequestException starts one more
    /// full pass. A second one is reported and ends the loop. Any other exception is shown as a
    /// toast and not retried.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Remembers across passes that the single retry has already been used, so the loop cannot
        // run more than twice.
        bool hasUnauthorizedRetry = false;
        var retry = false;

        do
        {
            // Cleared at the start of each pass, so only a new HttpRequestException can start
            // another pass.
            retry = false;
            try
            {
                ShowSpinner = true;

                // SubMenu supplies both the toolbar Actions and the OperationPermissions that
                // decide which grid buttons appear.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Fetched before the grid renders because PageSize is passed straight into both
                // grids.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");

                // Source list for the Year dropdown in the generation dialog.
                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years");

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");

                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails");

                // Has its own try/catch, so errors from loading the list are reported inside it
                // rather than reaching the catches below.
                await LoadSalaryMainAsync();
            }
            catch (HttpRequestException ex)
            {
                // On the second pass the error is reported and break leaves the loop; finally
                // still clears the spinner.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }

                // Sets both flags, so the do/while condition starts exactly one more pass.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Non-HTTP failures are shown as a toast; retry stays false, so the loop ends.
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Runs on every pass, including the one that is about to retry; the next pass
                // turns the spinner back on at its first step.
                ShowSpinner = false;
            }
        } while (retry);
    }

    #endregion

    /// <summary>
    /// Replaces SalaryMainList with the server's list for the configured office. It is called at
    /// initialization and after each successful generate, post, lock or reprocess. On failure the
    /// old list stays in place and a toast is shown.
    /// </summary>
    private async Task LoadSalaryMainAsync()
    {
        try
        {
            ShowSpinner = true;

            // ScomsConfig.VOfficeId is cast to int for this call; generation sends it to the
            // server uncast.
            SalaryMainList = await CompensationsClient.GetSalaryListAsync((int)ScomsConfig.VOfficeId);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // Requests a render in every case. The handlers that call this method then see the new
            // list and the cleared spinner without needing their own render call.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Switches to the report view before the fetch starts, so the user sees the report spinner at
    /// once. The report's Refresh button also calls this method with the stored SalaryMain.
    /// </summary>
    private async Task ViewSalaryReportAsync(DtoForSalaryMain salary)
    {
        try
        {
            // SalaryWrapper is not cleared here. If the fetch fails, the view shows whatever
            // report was loaded before, or an empty grid if there was none.
            ShowSalaryWrapper = true;
            ShowSalaryWrapperSpinner = true;
            SalaryMain = salary;
            ShowSalaryWrapperDialogTitle = $"Year Month: {salary.YearMonth}";
            // SmId identifies the run whose per-staff rows and salary heads are fetched.
            SalaryWrapper = await CompensationsClient.GetStaffPayrollAsync(salary.SmId);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message, true);
        }
        finally
        {
            // Cleared on success and on failure, so the report view never stays stuck on its
            // spinner.
            ShowSalaryWrapperSpinner = false;
        }
    }

    /// <summary>
    /// Opens the generation dialog with the month after the latest run already selected, or the
    /// current Nepali month when there is no run.
    /// </summary>
    private void OpenSalaryGenerationDialog()
    {
        ShowSalaryGenerationDialog = true;
        DisableSalaryGenerationDialogPrimaryBtn = false;
        SalaryGenerationDialogPrimaryBtnText = "Generate";
        GenerateSalary = new GenerateSalaryDto();

        // "Latest" means the highest SmId, not the highest YearMonth. The default period follows
        // the run created last.
        var salaryMain = SalaryMainList?.OrderByDescending(x => x.SmId).FirstOrDefault();

        if (salaryMain == null)
        {
            // Both parts come from today's date converted to the Nepali calendar. The month number
            // is cast directly to NepaliMonths.
            Year = DateTime.Now.ToNepaliDate().Year.ToString();
            Month = (NepaliMonths)DateTime.Now.ToNepaliDate().Month;
        }
        else
        {
            // YearMonth is "yyyy/MM". Adding "/01" turns it into a parseable date, and
            // AddMonths(1) moves to the following month. Example: "2080/05" becomes 2080/05/01 and
            // then 2080/06/01, giving Year "2080" and Month 6.
            var nepaliDate = NepaliDate.Parse($"{salaryMain.YearMonth}/01").AddMonths(1);
            Year = nepaliDate.Year.ToString();
            Month = (NepaliMonths)nepaliDate.Month;
        }

        // The Payable checkbox always starts unchecked, whatever was chosen last time.
        IsPayable = false;
    }

    /// <summary>
    /// Receives the generation dialog's close result: false means cancel, true means the primary
    /// button was pressed. Checks run before the request, and an early return keeps the dialog open
    /// so the user can change the period.
    /// </summary>
    private async Task SubmitSalaryGenerationAsync(bool status)
    {
        // Cancel only hides the dialog; nothing is sent.
        if (!status)
        {
            ShowSalaryGenerationDialog = false;
            return;
        }

        try
        {
            // Blocks generation while any listed run is still unposted. A null list gives null,
            // which the == true test treats as "no unposted run".
            var isAnyUnpostedSalary = SalaryMainList?
                .Any(x => !x .IsPosted);

            if (isAnyUnpostedSalary == true)
            {
                ToastService.ShowError("Please post all the salary before generating new salary", true);
                return;
            }

            // Builds the period key in the same "yyyy/MM" form as YearMonth. Example: Year "2081"
            // with Month 3 gives "2081/03".
            var formattedYearMonth = $"{Year}/{(int)Month:00}";

            // Refuses a second run for a period that already exists in the loaded list, using
            // exact string equality on YearMonth.
            var isAnySalaryGenerated = SalaryMainList?
                .Any(x => x.YearMonth == formattedYearMonth);

            if (isAnySalaryGenerated == true)
            {
                ToastService.ShowError("Salary already generated for this year month", true);
                return;
            }

            // The button is disabled only after the checks pass, so a rejected period leaves it
            // usable at once.
            DisableSalaryGenerationDialogPrimaryBtn = true;
            SalaryGenerationDialogPrimaryBtnText = "Generating...";

            GenerateSalary.YearMonth = formattedYearMonth;
            // WorkingDays is the number of the last day of the chosen month. Example: a month
            // whose MonthEndDay is 31 sends 31 working days.
            GenerateSalary.WorkingDays = NepaliDate.Parse($"{GenerateSalary.YearMonth}/01").MonthEndDay;
            GenerateSalary.UserId = (int)AuthResponse?.EmployeeInfo?.StaffId;
            // YearId and OfficeId come from the shared ScomsConfig; UserId comes from the cached
            // login info.
            GenerateSalary.YearId = ScomsConfig.UserYear;
            GenerateSalary.OfficeId = ScomsConfig.VOfficeId;
            // Sends the checkbox value chosen in this dialog.
            GenerateSalary.IsPayable = IsPayable;

            var response =await CompensationsClient.GenerateSalaryAsync(GenerateSalary);

            // A failed response keeps the dialog open and shows the server's message.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message,true);
                return;
            }

            ToastService.ShowSuccess("Salary generated successfully");
            ShowSalaryGenerationDialog = false;
            // The dialog is closed before reloading, so the refreshed list shows without the panel
            // over it.
            await LoadSalaryMainAsync();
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
            // Runs on every path, including the validation returns, so the dialog is never left
            // with a disabled "Generating..." button.
            DisableSalaryGenerationDialogPrimaryBtn = false;
            SalaryGenerationDialogPrimaryBtnText = "Generate";
        }
    }

    /// <summary>
    /// Disables the export button only when the details list exists and is empty. If the report or
    /// its details are null, null == false gives false and the button stays enabled.
    /// </summary>
    public bool DisableExportBtn()
    {
        return SalaryWrapper?.SalariesDetails?.Any() == false;
    }

    /// <summary>
    /// Builds the Excel header row and one value list per staff member. Both follow the same order:
    /// five fixed fields, one column per salary head, then four totals. Example: with 3 salary
    /// heads there are 5 + 3 + 4 = 12 columns and 12 values per row.
    /// </summary>
    private (List<string> Columns, List<object> Data) PrepareExportData()
    {
        var columns = new List<string>
        {
            "Staff Name",
            "Designation",

            "Bank Name",
            "Bank Ac",
            "Pan No."
        };

        // Copied to a List once, so the same order is used for the header names and for every
        // row's values.
        var salaryHeads = SalaryWrapper?.SalaryHeads?.ToList();

        if (salaryHeads != null)
        {
            // Each head adds one column named by its AccountName. In the export this column holds
            // the net value, never the separate amount and deduction.
            columns.AddRange(salaryHeads.Select(x => x.AccountName).ToList());
        }

        // "Total Fund" is filled from TotalDeduction at the matching position in each row.
        columns.Add("Total Salary");
        columns.Add("Total Fund");
        columns.Add("Advance Deduct");
        columns.Add("Net Amount");

        // Returns null when the report or its details are null, and that null is passed through to
        // the export call.
        var data = SalaryWrapper?.SalariesDetails?.Select<DtoForStaffDetails, object>(x =>
        {
            var rowData = new List<object>
            {
                x.Name,
                x.Designation,

                x.BankName,
                x.BankAc,
                x.PanNo
            };

            salaryHeads?.ForEach(y =>
            {
                // Finds this staff member's entry for the head by AccountId. The first match wins
                // if there are duplicates.
                var salaryHead = x.Salaries
                    .FirstOrDefault(z => z.AccountId == y.AccountId);

                // Writes amount minus deduction, or an empty string when the staff member has no
                // entry for the head. A missing entry makes the null-conditional subtraction null,
                // and ?? turns that into "". Example: Amount 5000 and DeductAmount 500 give 4500.
                rowData.Add(
                    (object)(salaryHead?.Amount - salaryHead?.DeductAmount) ?? string.Empty
                );
            });

            rowData.Add(x.TotalSalary);
            rowData.Add(x.TotalDeduction);
            rowData.Add(x.AdvanceAmount);
            rowData.Add(x.NetAmount);

            // Each row's values must stay in the same order as the columns list above, or values
            // end up under the wrong header.
            return rowData;
        }).ToList();

        return (Columns: columns, Data: data);
    }

    /// <summary>
    /// Exports the current report. The file name is "Payroll_" plus the stored run's YearMonth, for
    /// example "Payroll_2081/03", and "Payroll Report" is passed as the final argument.
    /// </summary>
    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();

        await ExportService.ExportToExcelAsync(columns,
            data,
            $"Payroll_{SalaryMain?.YearMonth}",
            null,
            "Payroll Report"
        );
    }

    /// <summary>
    /// Prepares the post dialog for one run: it stores the run and builds SalaryPost with the last
    /// day of that month as the default post date.
    /// </summary>
    private void PostSalary(DtoForSalaryMain salaryMain)
    {
        SalaryMain = salaryMain;
        ShowPostSalaryConfirmation = true;
        DisablePostSalaryConfirmationPrimaryBtn = false;
        PostSalaryConfirmationPrimaryBtnText = "Post";

        // This is the first day of the run's month. Here only its MonthEndDay is used;
        // PostDateSelect uses the same date as the lower limit.
        var maxDate = NepaliDate.Parse(SalaryMain.YearMonth + "/01");

        // SaveDate defaults to the month's last day. Example: YearMonth "2081/03" with MonthEndDay
        // 31 gives "2081/03/31".
        SalaryPost = new DtoForSalaryPost
        {
            SmId = SalaryMain.SmId,
            SaveDate = $"{SalaryMain.YearMonth}/{maxDate.MonthEndDay}",
            UserId = (int)AuthResponse?.EmployeeInfo?.StaffId,
            Msg = string.Empty,
        };
    }

    /// <summary>
    /// Handles the post dialog's close result. On confirmation it sends SalaryPost as last edited
    /// by PostDateSelect, shows the server's message and reloads the list.
    /// </summary>
    private async Task OnPostSalarySubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPostSalaryConfirmation = false;
            return;
        }

        try
        {
            DisablePostSalaryConfirmationPrimaryBtn = true;
            PostSalaryConfirmationPrimaryBtnText = "Posting...";

            // Sends the whole SalaryPost, including any date the user picked that passed
            // PostDateSelect.
            var response = await CompensationsClient.PostSalaryDetailsAsync(SalaryPost);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }

            ToastService.ShowSuccess(response.Message);
            ShowPostSalaryConfirmation = false;
            // After reloading, the posted run no longer shows Reprocess or Post buttons, because
            // the grid shows them only for unposted runs.
            await LoadSalaryMainAsync();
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
            DisablePostSalaryConfirmationPrimaryBtn = false;
            PostSalaryConfirmationPrimaryBtnText = "Post";
        }
    }

    /// <summary>
    /// Prepares the lock dialog for a run. Like the other actions, it works through the shared
    /// SalaryMain.
    /// </summary>
    private void LockSalary(DtoForSalaryMain salaryMain)
    {
        SalaryMain = salaryMain;
        ShowLockSalaryConfirmation = true;
        DisableLockSalaryConfirmationPrimaryBtn = false;
        LockSalaryConfirmationPrimaryBtnText = "Lock";
    }

    /// <summary>
    /// Handles the lock dialog's close result. On confirmation it sends a lock request for
    /// SalaryMain and reloads the list on success.
    /// </summary>
    private async Task OnLockSalarySubmitAsync(bool status)
    {
        if (!status)
        {
            ShowLockSalaryConfirmation = false;
            return;
        }

        try
        {
            DisableLockSalaryConfirmationPrimaryBtn = true;
            LockSalaryConfirmationPrimaryBtnText = "Locking...";

            // Always sends IsLock = true; this handler never unlocks.
            var lockSalary = new DtoForLockSalary
            {
                SmId = SalaryMain.SmId,
                IsLock = true
            };

            var response = await CompensationsClient.LockSalaryAsync(lockSalary);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }

            ToastService.ShowSuccess("Salary Locked successfully");
            ShowLockSalaryConfirmation = false;
            await LoadSalaryMainAsync();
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
            DisableLockSalaryConfirmationPrimaryBtn = false;
            LockSalaryConfirmationPrimaryBtnText = "Lock";
        }
    }

    /// <summary>
    /// Prepares the reprocess dialog. The dialog's checkbox edits SalaryMain.IsPayable directly on
    /// this object.
    /// </summary>
    private void ReprocessSalary(DtoForSalaryMain salaryMain)
    {
        SalaryMain = salaryMain;
        ShowReprocessSalaryConfirmation = true;
        DisableReprocessSalaryConfirmationPrimaryBtn = false;
        ReprocessSalaryConfirmationPrimaryBtnText = "Reprocess";
    }

    /// <summary>
    /// Reprocessing sends the same GenerateSalaryAsync request as new generation, but for the
    /// existing run's period. It skips the unposted-run and duplicate-period checks that
    /// SubmitSalaryGenerationAsync makes. IsPayable comes from SalaryMain, possibly changed by the
    /// dialog's checkbox.
    /// </summary>
    private async Task OnReprocessSalarySubmitAsync(bool status)
    {
        if (!status)
        {
            ShowReprocessSalaryConfirmation = false;
            return;
        }

        try
        {
            DisableReprocessSalaryConfirmationPrimaryBtn = true;
            ReprocessSalaryConfirmationPrimaryBtnText = "Reprocessing...";

            // WorkingDays is worked out as in generation, from the last day of the run's own
            // month.
            var generateSalary = new GenerateSalaryDto
            {
                YearMonth = SalaryMain.YearMonth,
                WorkingDays = NepaliDate.Parse($"{SalaryMain.YearMonth}/01").MonthEndDay,
                UserId = (int)AuthResponse?.EmployeeInfo?.StaffId,
                YearId = ScomsConfig.UserYear,
                OfficeId = ScomsConfig.VOfficeId,
                IsPayable = SalaryMain.IsPayable,
            };

            // The server alone decides whether regenerating an existing period is allowed; a
            // failure keeps the dialog open with its message.
            var response = await CompensationsClient.GenerateSalaryAsync(generateSalary);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }

            ToastService.ShowSuccess("Salary Reprocessed successfully");
            ShowReprocessSalaryConfirmation = false;
            await LoadSalaryMainAsync();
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
            DisableReprocessSalaryConfirmationPrimaryBtn = false;
            ReprocessSalaryConfirmationPrimaryBtnText = "Reprocess";
        }
    }

    /// <summary>
    /// Checks a date picked in the post dialog. Dates before the first day of the run's month are
    /// refused with a toast and SaveDate keeps its previous value. Any date on or after that day,
    /// including one in a later month, is accepted.
    /// </summary>
    private void PostDateSelect(string date)
    {
        var maxDate = NepaliDate.Parse(SalaryMain.YearMonth + "/01");
        var selectedDate = NepaliDate.Parse(date);

        // Compares Nepali dates. Example: for run "2081/03", "2081/02/30" is refused and
        // "2081/03/01" is accepted.
        if (selectedDate < maxDate)
        {
            ToastService.ShowError("Date should be greater than or equal to current date", true);
            return;
        }

        // The picker's SelectedDate is bound to SaveDate, so the accepted value is what the dialog
        // shows on the next render.
        SalaryPost.SaveDate = date;
    }

    #region Render
    /// <summary>
    /// Renders in three parts: the list view or the report view, chosen by ShowSalaryWrapper, and
    /// then all four dialogs every time. Sequence numbers are fixed constants per code position so
    /// Blazor can diff between renders. A position inside a loop reuses its number on each pass.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The list view and its spinner render only while no report is open.
        if (!ShowSalaryWrapper)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c;");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header p-1");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 flex-column flex-md-row");
                builder.OpenElement(8, "div");
                // This loop runs once per submenu action. A null SubMenu or null Actions renders
                // no buttons.
                if (SubMenu?.Actions != null)
                foreach (var action in SubMenu.Actions)
                {
                    builder.OpenComponent<ScomsButton>(9);
                    builder.AddComponentParameter(10, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(11, "Title", action?.Title);
                    builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                    // Each action button calls ActionService with this component and the action's
                    // Function. The action's Method decides whether the button is disabled.
                    builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(icon =>
                    {
                        icon.OpenElement(16, "i");
                        icon.AddAttribute(17, "class", action?.Icon);
                        icon.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.AddMarkupContent(18, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(19, "div");
                builder.OpenComponent<ScomsTextBox>(20);
                builder.AddComponentParameter(21, "Placeholder", "Search");
                // Uses the captured grid reference to filter the list as the user types.
                builder.AddComponentParameter(22, "OnInput", EventCallback.Factory.Create<string>(this, e => SalaryMainGridView.Search(e)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Pagination uses the page size from JavaScript. DataSource is the list last
                // loaded by LoadSalaryMainAsync.
                builder.OpenComponent<ScomsGridView<DtoForSalaryMain>>(24);
                builder.AddComponentParameter(25, "EnablePagination", true);
                builder.AddComponentParameter(26, "PageSize", PageSize);
                builder.AddComponentParameter(27, "DataSource", SalaryMainList);
                builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(29);
                    grid.AddComponentParameter(30, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(31);
                        columns.AddComponentParameter(32, "Heading", "Year Month");
                        columns.AddComponentParameter(33, "Field", "YearMonth");
                        // Shows YearMonth converted to a month-name form by StringHelper; a row
                        // that is not a DtoForSalaryMain shows nothing.
                        columns.AddComponentParameter(34, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var salaryMain = context as DtoForSalaryMain;
                            cell.OpenElement(35, "span");
                            cell.AddContent(36, salaryMain != null ? StringHelper.YearMonthNumberToYearMonthName(salaryMain.YearMonth) : null);
                            cell.CloseElement();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(38);
                        columns.AddComponentParameter(39, "Heading", "Action");
                        columns.AddComponentParameter(40, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var salaryMain = context as DtoForSalaryMain;

                            // The View button appears only when the submenu grants View
                            // permission. A null SubMenu or null permissions count as "not
                            // granted".
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) ?? false)
                            {
                                cell.OpenComponent<ScomsButton>(41);
                                cell.AddComponentParameter(42, "ButtonClass", "m-0 p-0 brand-color");
                                cell.AddComponentParameter(43, "Title", "View Salary Summary");
                                cell.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewSalaryReportAsync(salaryMain)));
                                cell.AddComponentParameter(45, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(46, "<i class=\"fas fa-eye\"></i>")));
                                cell.CloseComponent();
                            }

                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) ?? false)
                            {
                                // Reprocess and Post need Update permission and are offered only
                                // for unposted runs.
                                if (!salaryMain.IsPosted)
                                {
                                    cell.OpenComponent<ScomsButton>(47);
                                    cell.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReprocessSalary(salaryMain)));
                                    cell.AddComponentParameter(49, "ButtonClass", "m-0 p-0 brand-color");
                                    cell.AddComponentParameter(50, "Title", "Reprocess");
                                    cell.AddComponentParameter(51, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(52, "<i class=\"fas fa-rotate-right\"></i>")));
                                    cell.CloseComponent();

                                    cell.OpenComponent<ScomsButton>(53);
                                    cell.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PostSalary(salaryMain)));
                                    cell.AddComponentParameter(55, "ButtonClass", "m-0 p-0 brand-color");
                                    cell.AddComponentParameter(56, "Title", "Post");
                                    cell.AddComponentParameter(57, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(58, "<i class=\"fas fa-upload\"></i>")));
                                    cell.CloseComponent();
                                }
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Stores the grid instance after render so the search box above can call it.
                builder.AddComponentReferenceCapture(59, value => SalaryMainGridView = (ScomsGridView<DtoForSalaryMain>)value);
                builder.CloseComponent();
            }
        }

        // Report view for the run chosen by ViewSalaryReportAsync.
        if (ShowSalaryWrapper)
        {
            if (ShowSalaryWrapperSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(60);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "card");
                builder.AddAttribute(63, "style", "border-top: 3px solid #002a5c;");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "card-header p-1");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "d-flex gap-1 flex-column flex-md-row align-items-md-center");
                builder.OpenElement(68, "div");

                builder.OpenComponent<ScomsButton>(69);
                builder.AddComponentParameter(70, "Title", "Go Back");
                builder.AddComponentParameter(71, "ButtonClass", "btn-danger");
                builder.AddComponentParameter(72, "TooltipPosition", TooltipPosition.Bottom);
                // Only leaves the report view. SalaryWrapper and SalaryMain are kept, so Refresh
                // and export still refer to the last run.
                builder.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowSalaryWrapper = false));
                builder.AddComponentParameter(74, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(75, "<i class=\"fa fa-arrow-left\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(77);
                builder.AddComponentParameter(78, "Title", "Refresh Salary Report");
                builder.AddComponentParameter(79, "TooltipPosition", TooltipPosition.Bottom);
                // Reloads the report for the stored run, with the same spinner behaviour as the
                // first load.
                builder.AddComponentParameter(80, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewSalaryReportAsync(SalaryMain)));
                builder.AddComponentParameter(81, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(82, "<i class=\"fa fa-refresh\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(84);
                builder.AddComponentParameter(85, "Title", "Export To Excel");
                builder.AddComponentParameter(86, "ButtonClass", "btn-success");
                builder.AddComponentParameter(87, "TooltipPosition", TooltipPosition.Bottom);
                // Disabled only when DisableExportBtn finds an existing, empty details list.
                builder.AddComponentParameter(88, "IsDisabled", DisableExportBtn());
                builder.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcelAsync));
                builder.AddComponentParameter(90, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(91, "<i class=\"fa fa-file-excel\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(93);
                builder.AddComponentParameter(94, "Title", ShowDetailsOnGrid ? "View Summary" : "View Details");
                // Flips between summary and detail layouts. The header, sub-header and rows all
                // read this flag, so they switch together.
                builder.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDetailsOnGrid = !ShowDetailsOnGrid));
                builder.AddComponentParameter(96, "ChildContent", (RenderFragment)(icon =>
                {
                    icon.OpenElement(97, "i");
                    icon.AddAttribute(98, "class", "fa " + (ShowDetailsOnGrid ? "fa-eye-slash" : "fa-eye"));
                    icon.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
                builder.OpenElement(100, "div");
                builder.OpenElement(101, "h6");
                builder.AddContent(102, ShowSalaryWrapperDialogTitle);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(103, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(104, "div");
                builder.OpenComponent<ScomsTextBox>(105);
                builder.AddComponentParameter(106, "Placeholder", "Search");
                builder.AddComponentParameter(107, "OnInput", EventCallback.Factory.Create<string>(this, e => StaffDetailsGrid.Search(e)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The report grid scrolls sideways and keeps the Staff Name column sticky through
                // the sticky-col class.
                builder.OpenComponent<ScomsGrid<DtoForStaffDetails>>(109);
                builder.AddComponentParameter(110, "DataSource", SalaryWrapper?.SalariesDetails);
                builder.AddComponentParameter(111, "ShowPagination", true);
                builder.AddComponentParameter(112, "Scrollable", true);
                // The sub-header with the Amount and Deduct Amount labels is shown only in detail
                // mode.
                builder.AddComponentParameter(113, "ShowGridHeader", ShowDetailsOnGrid);
                builder.AddComponentParameter(114, "PageSize", PageSize);
                builder.AddComponentParameter(115, "AdditionalGridHeader", (RenderFragment)(header =>
                {
                    header.AddMarkupContent(116, "<th class=\"sticky-col\">Staff Name</th>");
                    header.AddMarkupContent(117, "<th>Designation</th>");
                    header.AddMarkupContent(118, "<th>Bank Name</th>");
                    header.AddMarkupContent(119, "<th>Bank Ac</th>");
                    header.AddMarkupContent(120, "<th>Pan No.</th>");
                    if (SalaryWrapper?.SalaryHeads != null)
                    foreach (var salaryHead in SalaryWrapper.SalaryHeads)
                    {
                        header.OpenElement(121, "th");
                        // In detail mode each head's header spans two columns to match its two
                        // cells per row; in summary mode it spans one.
                        header.AddAttribute(122, "colspan", ShowDetailsOnGrid ? "2" : "1");
                        header.AddContent(123, salaryHead?.AccountName);
                        header.CloseElement();
                    }
                    header.AddMarkupContent(124, "<th>Total Salary</th>");
                    header.AddMarkupContent(125, "<th>Total Fund</th>");
                    header.AddMarkupContent(126, "<th>Advance Deduct</th>");
                    header.AddMarkupContent(127, "<th>Net Amount</th>");
                }));
                builder.AddComponentParameter(128, "GridHeader", (RenderFragment)(subHeader =>
                {
                    // The two empty cells cover the five fixed columns: one sticky, then one
                    // spanning four, ahead of the per-head labels.
                    subHeader.AddMarkupContent(129, "<th class=\"sticky-col\"></th>\n                <th colspan=\"4\"></th>");
                    if (SalaryWrapper?.SalaryHeads != null)
                    foreach (var salaryHead in SalaryWrapper.SalaryHeads)
                    {
                        subHeader.AddMarkupContent(130, "<th>Amount</th>");
                        subHeader.AddMarkupContent(131, "<th>Deduct Amount</th>");
                    }
                }));
                // Each row repeats the column order of the headers: five staff fields, the
                // per-head cells, then four totals.
                builder.AddComponentParameter(132, "GridRow", (RenderFragment<DtoForStaffDetails>)(context => row =>
                {
                    row.OpenElement(133, "td");
                    row.AddAttribute(134, "class", "sticky-col");
                    row.AddContent(135, context?.Name);
                    row.CloseElement();
                    row.OpenElement(137, "td");
                    row.AddContent(138, context?.Designation);
                    row.CloseElement();
                    row.OpenElement(140, "td");
                    row.AddContent(141, context?.BankName);
                    row.CloseElement();
                    row.OpenElement(143, "td");
                    row.AddContent(144, context?.BankAc);
                    row.CloseElement();
                    row.OpenElement(146, "td");
                    row.AddContent(147, context?.PanNo);
                    row.CloseElement();

                    // Loops over the report's heads in the same order as the headers, so each cell
                    // sits under its head.
                    foreach (var salaryHead in SalaryWrapper?.SalaryHeads)
                    {
                        var salary = context?.Salaries?.FirstOrDefault(td => td.AccountId == salaryHead.AccountId);

                        // A matching entry gives either amount and deduction cells or a single net
                        // cell. Example: amount 5000 and deduction 500 give 4500 in summary mode.
                        if (salary != null)
                        {
                            if (ShowDetailsOnGrid)
                            {
                                row.OpenElement(148, "td");
                                row.AddContent(149, salary?.Amount);
                                row.CloseElement();
                                row.OpenElement(151, "td");
                                row.AddContent(152, salary?.DeductAmount);
                                row.CloseElement();
                            }
                            else
                            {
                                row.OpenElement(153, "td");
                                row.AddContent(154, salary?.Amount - salary?.DeductAmount);
                                row.CloseElement();
                            }
                        }
                        else
                        {
                            // A missing entry still produces the same number of empty cells, so
                            // the columns to the right stay aligned.
                            if (ShowDetailsOnGrid)
                            {
                                row.AddMarkupContent(155, "<td></td>\n                            <td></td>");
                            }
                            else
                            {
                                row.AddMarkupContent(156, "<td></td>");
                            }
                        }
                    }

                    row.OpenElement(157, "td");
                    row.AddContent(158, context?.TotalSalary);
                    row.CloseElement();
                    row.OpenElement(160, "td");
                    row.AddContent(161, context?.TotalDeduction);
                    row.CloseElement();
                    row.OpenElement(163, "td");
                    row.AddContent(164, context?.AdvanceAmount);
                    row.CloseElement();
                    row.OpenElement(166, "td");
                    row.AddContent(167, context?.NetAmount);
                    row.CloseElement();
                }));
                // Stores the report grid so the report's search box can filter it.
                builder.AddComponentReferenceCapture(168, value => StaffDetailsGrid = (ScomsGrid<DtoForStaffDetails>)value);
                builder.CloseComponent();
            }
        }

        // The generation dialog renders as a side panel. Its OnClose value goes to
        // SubmitSalaryGenerationAsync for both cancel and confirm.
        builder.OpenComponent<ScomsDialog>(169);
        builder.AddComponentParameter(170, "ShowDialog", ShowSalaryGenerationDialog);
        builder.AddComponentParameter(171, "ShowAsPanel", true);
        builder.AddComponentParameter(172, "Width", "300px");
        builder.AddComponentParameter(173, "PrimaryButtonText", SalaryGenerationDialogPrimaryBtnText);
        // The primary button stays disabled while a request runs, while Year is blank, or while
        // Month casts to zero or less.
        builder.AddComponentParameter(174, "DisablePrimaryButton", DisableSalaryGenerationDialogPrimaryBtn || string.IsNullOrWhiteSpace(Year) || (int)Month <= 0);
        builder.AddComponentParameter(175, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitSalaryGenerationAsync));
        builder.AddComponentParameter(176, "Title", (RenderFragment)(title => title.AddContent(177, "Salary Generation")));
        builder.AddComponentParameter(178, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(179, "div");
            content.AddAttribute(180, "class", "mb-1");
            content.OpenComponent<ScomsDropdownList<string, DtoForYear>>(181);
            content.AddComponentParameter(182, "EnableFilter", true);
            content.AddComponentParameter(183, "Label", "Year");
            content.AddComponentParameter(184, "FloatingLabel", true);
            content.AddComponentParameter(185, "EnableRequiredSymbol", true);
            // The year value and the displayed text are both SYear, so the selected value is
            // stored straight into the Year string.
            content.AddComponentParameter(186, "GetItemValue", new Func<DtoForYear, string>(item => item.SYear));
            content.AddComponentParameter(187, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
            content.AddComponentParameter(188, "Placeholder", "Year");
            content.AddComponentParameter(189, "DataSource", (IEnumerable<DtoForYear>)Years);
            content.AddComponentParameter(190, "SelectedValue", Year);
            content.AddComponentParameter(191, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => Year = value));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(193, "div");
            content.AddAttribute(194, "class", "mb-1");
            content.OpenComponent<ScomsDropdownList<NepaliMonths, string>>(195);
            content.AddComponentParameter(196, "EnableFilter", true);
            content.AddComponentParameter(197, "Label", "Month");
            content.AddComponentParameter(198, "FloatingLabel", true);
            content.AddComponentParameter(199, "EnableRequiredSymbol", true);
            // Lists the enum member names and parses each name back to NepaliMonths for the value.
            // The visible text comes from EnumHelper's description for that member.
            content.AddComponentParameter(200, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(NepaliMonths)));
            content.AddComponentParameter(201, "GetItemValue", new Func<string, NepaliMonths>(item => (NepaliMonths)Enum.Parse(typeof(NepaliMonths), item)));
            content.AddComponentParameter(202, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((NepaliMonths)Enum.Parse(typeof(NepaliMonths), item))));
            content.AddComponentParameter(203, "Placeholder", "Month");
            content.AddComponentParameter(204, "SelectedValue", Month);
            content.AddComponentParameter(205, "SelectedValueChanged", EventCallback.Factory.Create<NepaliMonths>(this, value => Month = value));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(207, "div");
            content.AddAttribute(208, "class", "mb-1");
            content.OpenComponent<ScomsCheckbox>(209);
            content.AddComponentParameter(210, "Label", "Payable");
            content.AddComponentParameter(211, "Checked", IsPayable);
            // Writes to IsPayable, which SubmitSalaryGenerationAsync copies into the request.
            content.AddComponentParameter(212, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => IsPayable = value));
            content.CloseComponent();
            content.CloseElement();

            content.AddMarkupContent(214, "<div class=\"mt-1\"><span class=\"text-danger\">*Note: If you checked payable, then it will be considered as payable salary.</span></div>");
        }));
        builder.CloseComponent();

        // Post dialog. It combines a date picker, limited by PostDateSelect, with the confirmation
        // text.
        builder.OpenComponent<ScomsDialog>(216);
        builder.AddComponentParameter(217, "ShowDialog", ShowPostSalaryConfirmation);
        builder.AddComponentParameter(218, "Width", "500px");
        builder.AddComponentParameter(219, "PrimaryButtonText", PostSalaryConfirmationPrimaryBtnText);
        builder.AddComponentParameter(220, "DisablePrimaryButton", DisablePostSalaryConfirmationPrimaryBtn);
        builder.AddComponentParameter(221, "OnClose", EventCallback.Factory.Create<bool>(this, OnPostSalarySubmitAsync));
        builder.AddComponentParameter(222, "Title", (RenderFragment)(title => title.AddContent(223, "Confirmation")));
        builder.AddComponentParameter(224, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(225, "div");
            content.AddAttribute(226, "class", "mx-auto mb-1");
            content.AddMarkupContent(227, "<label class=\"scoms-label\">Post Date</label>");
            content.OpenComponent<DatePickerComponent>(228);
            content.AddComponentParameter(229, "Width", "300px");
            // Every picked date passes through PostDateSelect before it can change
            // SalaryPost.SaveDate.
            content.AddComponentParameter(230, "OnSelect", EventCallback.Factory.Create<string>(this, PostDateSelect));
            content.AddComponentParameter(231, "SelectedDate", SalaryPost.SaveDate);
            content.CloseComponent();
            content.CloseElement();
            content.AddMarkupContent(233, "<p>Are you sure you want to post the salary for the selected year month?</p>");
            content.AddMarkupContent(234, "<p><strong>Note: </strong>You cannot update the salary after posting.</p>");
        }));
        builder.CloseComponent();

        // Lock dialog; confirming calls OnLockSalarySubmitAsync for the stored SalaryMain.
        builder.OpenComponent<ScomsDialog>(236);
        builder.AddComponentParameter(237, "ShowDialog", ShowLockSalaryConfirmation);
        builder.AddComponentParameter(238, "Width", "500px");
        builder.AddComponentParameter(239, "PrimaryButtonText", LockSalaryConfirmationPrimaryBtnText);
        builder.AddComponentParameter(240, "DisablePrimaryButton", DisableLockSalaryConfirmationPrimaryBtn);
        builder.AddComponentParameter(241, "OnClose", EventCallback.Factory.Create<bool>(this, OnLockSalarySubmitAsync));
        builder.AddComponentParameter(242, "Title", (RenderFragment)(title => title.AddContent(243, "Confirmation")));
        builder.AddComponentParameter(244, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(245, "<p>Are you sure you want to lock the salary for the selected year month?</p>")));
        builder.CloseComponent();

        // Reprocess dialog, with a Payable checkbox bound to the stored run.
        builder.OpenComponent<ScomsDialog>(247);
        builder.AddComponentParameter(248, "ShowDialog", ShowReprocessSalaryConfirmation);
        builder.AddComponentParameter(249, "Width", "500px");
        builder.AddComponentParameter(250, "PrimaryButtonText", ReprocessSalaryConfirmationPrimaryBtnText);
        builder.AddComponentParameter(251, "DisablePrimaryButton", DisableReprocessSalaryConfirmationPrimaryBtn);
        builder.AddComponentParameter(252, "OnClose", EventCallback.Factory.Create<bool>(this, OnReprocessSalarySubmitAsync));
        builder.AddComponentParameter(253, "Title", (RenderFragment)(title => title.AddContent(254, "Confirmation")));
        builder.AddComponentParameter(255, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(256, "<p>Are you sure you want to reprocess the salary for the selected year month?</p>");
            content.OpenElement(257, "div");
            content.AddAttribute(258, "class", "m1-1");
            content.OpenComponent<ScomsCheckbox>(259);
            content.AddComponentParameter(260, "Label", "Payable");
            content.AddComponentParameter(261, "Checked", SalaryMain.IsPayable);
            // Changes IsPayable on the SalaryMain object itself, the same object as the grid row.
            // OnReprocessSalarySubmitAsync then sends this value.
            content.AddComponentParameter(262, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => SalaryMain.IsPayable = value));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
    #endregion
}
