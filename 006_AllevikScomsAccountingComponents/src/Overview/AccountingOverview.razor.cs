/*
 * Loads the data for an accounting dashboard when the component starts. It reads the organisation
 * info from browser local storage and fetches the calendar and fiscal year lists in parallel. It
 * then matches the configured user year and fiscal year against those lists and passes them to
 * LoadDashboardGraphAsync, which fetches the report series in parallel. Errors become toasts, and
 * the spinner flag is cleared at the end of both steps.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using HandleException = Allevik.Scoms.Shared.Helper.HandleException;

namespace Allevik.Scoms.Accounting.Components.Overview
{
    public partial class AccountingOverview : ComponentBase
    {
        #region Injections

        [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
        [Inject] public IReportClient ReportClient { get; set; } = default!;

        [Inject] public IToastService ToastService { get; set; } = default!;

        [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
        
        [Parameter] public Guid SubMenuId { get; set; }
        
        [Parameter] public string ApplicationUrl { get; set; } = default!;
        
        [Parameter] public string MenuUrl { get; set; } = default!;

        #endregion

        #region Properties

        /// <summary>
        /// Left null unless the organisation is a head office, because the fees report is only
        /// requested in that case.
        /// </summary>
        public List<DashboardFeesDto>? DashboardFees { get; set; }
        
        public List<DashboardPlBlDto>? DashboardPlBl { get; set; }
        
        public List<DashboardCbDto>? DashboardCb { get; set; }

        public List<DtoForYear> Years { get; set; } = [];

        public List<DtoForFiscalYear> FiscalYears { get; set; } = [];

        public DtosForOrgnAuthResponse? AuthResponse { get; set; }

        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Calendar year passed to the fees report, for example 2024 when the matching year's SYear
        /// is "2024".
        /// </summary>
        public int Year { get; set; }

        public DtoForFiscalYear FiscalYear { get; set; }

        #endregion

        #region ComponentInitialization

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // May come back null, and then every later OrgnType check fails and the fees
                // report is skipped.
                AuthResponse =
                    await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");

                // Both lookups start together, and Task.WhenAll waits for both before either
                // Result is read, so reading Result does not block.
                var yearsTask = Task.Run(async () => await MasterDataService.GetYearsAsync());
                var fiscalYearsTask = Task.Run(async () => await MasterDataService.GetFiscalYearsAsync());

                await Task.WhenAll(yearsTask, fiscalYearsTask);

                Years = yearsTask.Result;
                FiscalYears = fiscalYearsTask.Result;

                // When no year has the configured AyearId, the null-conditional gives null, which
                // Convert.ToInt32 turns into 0.
                Year = Convert.ToInt32(Years.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear)?.SYear);
                FiscalYear = FiscalYears.FirstOrDefault(x => x.FYearId == ScomsConfig.FiscalYearId);

                await LoadDashboardGraphAsync();
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go through the shared helper instead of the raw message toast used
                // for other errors.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                StateHasChanged();
            }
        }

        #endregion

        #region ControlEvents

        private async Task LoadDashboardGraphAsync()
        {
            try
            {
                ShowSpinner = true;

                var tasks = new List<Task>();
                
                Task<List<DashboardFeesDto>>? feesTask = null;
                // Only head offices get the fees request, keyed by calendar year and OfficeId.
                if (AuthResponse?.TenantOfficesProfile?.OrgnType is OrgnTypes.HeadOffice)
                {
                    feesTask = Task.Run(async () => await ReportClient.GetDashboardFeesAsync(Year, (int)ScomsConfig.OfficeId));
                    tasks.Add(feesTask); 
                }
                
                // The profit/loss and cash series are keyed by fiscal year and VOfficeId instead.
                var plBlTask = Task.Run(async () => await ReportClient.GetDashboardPlBlAsync((int)FiscalYear.FYearId, (int)ScomsConfig.VOfficeId));
                tasks.Add(plBlTask);
                
                var cbTask = Task.Run(async () => await ReportClient.GetDashboardCbAsync((int)FiscalYear.FYearId, (int)ScomsConfig.VOfficeId));
                tasks.Add(cbTask);
                
                // If any request faults, WhenAll rethrows its exception into the catch blocks
                // below, and none of the three lists is assigned.
                await Task.WhenAll(tasks);

                if (AuthResponse?.TenantOfficesProfile?.OrgnType is OrgnTypes.HeadOffice)
                {
                    // The same OrgnType test as above, so feesTask is non-null here, and the empty
                    // fallback only guards against a null result.
                    DashboardFees = feesTask?.Result ?? [];    
                }

                DashboardPlBl = plBlTask.Result;
                
                DashboardCb = cbTask.Result;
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
                // Only clears the flag; the re-render comes from StateHasChanged in
                // OnInitializedAsync's finally.
                ShowSpinner = false;
            }
        }
        
        #endregion
    }
}
