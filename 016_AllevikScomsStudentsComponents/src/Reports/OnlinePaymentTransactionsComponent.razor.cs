/*
 * A Blazor report component that lists online payment transactions one page at a time for a chosen
 * tenant and exports them to PDF or Excel. Every filter change (search, date range, client,
 * payment status, sort or page) writes into the shared PaymentTransactionFilter and then calls
 * RefreshPaymentTransactionsAsync, which fetches the matching page into PaymentTransactions for
 * the grid. Initialization sets the filter's starting values before the first fetch. Export reads
 * the grid's sorted rows, and first fetches every matching row when only one page is loaded.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Payment.ConnectIps;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Linq.Expressions;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports
{
    public partial class OnlinePaymentTransactionsComponent:DynamicMenuComponent
    {
       [Inject] public DebounceService DebounceService {get;set;}
       [Inject] public IAuthService AuthService {get;set;}
       [Inject] public IExportService ExportService {get;set;}
       [Inject] public IPaymentClient PaymentClient { get; set; }    
       [Inject] public IToastService ToastService { get; set; }
       [Inject] public ILocalStorageService LocalStorageService { get; set; }

       /// <summary>
       /// Holds the rows of the current page only; the TotalCount on the first row is the number of
       /// matching rows, which export compares against the loaded count.
       /// </summary>
       public List<PaymentTransactionDto> PaymentTransactions { get; set; }
       /// <summary>
       /// Stays null until the grid is bound. While it is null, the component's own spinner is used
       /// in place of the grid's spinner.
       /// </summary>
       public ScomsGridView<PaymentTransactionDto> PaymentTransactionsGridView { get; set; }
        /// <summary>
        /// One filter object shared by every handler below, so each refresh sends all current
        /// criteria together, not only the one that just changed.
        /// </summary>
        public PaymentTransactionFilter PaymentTransactionFilter { get; set; } = new PaymentTransactionFilter();
        /// <summary>
        /// Keeps the last sort field and mode received from the grid; the sort type sent to the
        /// server is read from here.
        /// </summary>
        private ScomsGridView<PaymentTransactionDto>.GridSort GridSort {get;set;} = new ScomsGridView<PaymentTransactionDto>.GridSort();
        public bool ShowSpinner { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public List<DtoForTenantInfo> Clients { get; set; }
        public bool ShowExportSpinner { get; set; }

        protected override async Task OnInitializedAsync()
        {
           try
           {
              ShowSpinner = true;
              await base.OnInitializedAsync().ConfigureAwait(false);

              AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
              // Both ends of the range are today's Nepali date, so the first load shows only
              // today's transactions.
              PaymentTransactionFilter.FromDate = NepaliDate.Now.ToString();
              PaymentTransactionFilter.ToDate = NepaliDate.Now.ToString();
              // PageSize comes from the base menu component.
              PaymentTransactionFilter.PageSize = PageSize;
              
              Clients = await AuthService.GetTenantInfoesAsync().ConfigureAwait(false);
              // The first tenant returned is the default; if the list is null or empty, TenantId
              // stays null and the fetch is sent without a tenant.
              PaymentTransactionFilter.TenantId=Clients?.FirstOrDefault()?.TenantId;
            
              // The grid is normally not yet bound here, so this fetch uses the page-level
              // spinner.
              await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
            }
           catch (HttpRequestException ex)
           {
                // HTTP failures go to the shared handler; any other error shows its message as a
                // toast.
                HandleException.HttpRequestException(ex,ToastService);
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


        public async Task RefreshPaymentTransactionsAsync()
        {
            try
            {
                // The spinner is switched the same way in finally, so the one that was turned on
                // is the one turned off.
                if(PaymentTransactionsGridView == null)
                {
                    ShowSpinner = true;
                }
                else 
                {
                    PaymentTransactionsGridView.ShowSpinner = true;
                }
    
                // If the call throws, PaymentTransactions keeps its previous rows.
                PaymentTransactions = await PaymentClient.GetPaymentTransactionsAsync(PaymentTransactionFilter).ConfigureAwait(false);
            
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
                if(PaymentTransactionsGridView == null)
                {
                    ShowSpinner = false;
                }
                else 
                {
                    PaymentTransactionsGridView.ShowSpinner = false;
                }
                // ConfigureAwait(false) may resume off the renderer's context, so the re-render is
                // marshalled through InvokeAsync.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Returns an ExportDto even when preparation fails; its Data and Columns are then null or
        /// partly filled.
        /// </summary>
        private async Task<ExportDto<PaymentTransactionDto>> PrepareExportDataAsync()
        {
            ExportDto<PaymentTransactionDto> exportData = new ExportDto<PaymentTransactionDto>();
            try
            {
                ShowExportSpinner = true;
                var pageRows = PaymentTransactions;

                // Example: TotalCount 230 with 50 rows loaded fetches again with PageSize 230 and
                // PageNumber 1. When the counts match or no rows are loaded, the loaded rows are
                // exported as they are.
                if ((PaymentTransactions?.FirstOrDefault()?.TotalCount ?? 0)>(PaymentTransactions?.Count()??0))
                {
                    // The whole set is asked for on a copy of the filter, so the grid keeps its
                    // page size and page.
                    var exportFilter = new PaymentTransactionFilter
                    {
                        FromDate = PaymentTransactionFilter.FromDate,
                        ToDate = PaymentTransactionFilter.ToDate,
                        TenantId = PaymentTransactionFilter.TenantId,
                        GlobalSearch = PaymentTransactionFilter.GlobalSearch,
                        SortBy = PaymentTransactionFilter.SortBy,
                        SortType = PaymentTransactionFilter.SortType,
                        PaymentStatus = PaymentTransactionFilter.PaymentStatus,
                        PageSize = PaymentTransactions?.FirstOrDefault()?.TotalCount ?? 0,
                        PageNumber = 1
                    };
                    PaymentTransactions = await PaymentClient.GetPaymentTransactionsAsync(exportFilter).ConfigureAwait(false);
                    // The grid takes the whole list only when it renders, so it renders before its rows are read below.
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }

                // Rows are taken from the grid, not from PaymentTransactions, so the file follows
                // the sort order shown on screen.
                exportData.Data = PaymentTransactionsGridView?.SortedDataSource?.ToList();
                // The grid gets back the page it showed; the render in finally draws it again.
                PaymentTransactions = pageRows;
                // Column set and headings come from the grid, so the file matches the visible
                // columns.
                exportData.Columns = PaymentTransactionsGridView?.GetExportColumns();
                exportData.FileName = "PaymentTransactions";
                exportData.Note = "Online Payment Transactions";

            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The render here also redraws the restored page after the full list was shown.
                ShowExportSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            return exportData;
        }

        /// <summary>
        /// Both export methods build the same data through PrepareExportDataAsync and differ only
        /// in the export call.
        /// </summary>
        public async Task ExportToPdfAsync()
        {
            var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
            await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
        }

        public async Task ExportToExcelAsync()
        {
            var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
            await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true while the grid is unbound or has no rows, so export stays off until there
        /// is something to write.
        /// </summary>
        public bool DisableExportBtn()
        {
            return PaymentTransactionsGridView?.SortedDataSource?.Any() != true;
        }

        public async Task SearchPaymentTransactionAsync(string searchValue)
        {
            // The search text is stored at once; only the fetch waits.
            PaymentTransactionFilter.GlobalSearch = searchValue;
            // The matches are listed from their first page; a later page may hold none of them.
            PaymentTransactionFilter.PageNumber = 1;
            // The refresh is passed to the debounce service with a 500 ms delay, so typing does
            // not send one request per keystroke.
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
            }, 500);
        }

        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            PaymentTransactionFilter.FromDate = dateRange.FromDate;
            PaymentTransactionFilter.ToDate = dateRange.ToDate;
            // Page goes back to 1 because the old page number may be past the end of the new
            // result set.
            PaymentTransactionFilter.PageNumber = 1;
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
        }

        private async Task OnClientChangedAsync(string clientId)
        {
            // Clears to the first page for the new tenant, for the same reason as a date change.
            PaymentTransactionFilter.TenantId = clientId;
            PaymentTransactionFilter.PageNumber = 1;
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
        }

        private async Task OnTransactionSortAsync(ScomsGridView<CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionDto>.GridSort gridSort)
        {
            // Both the field and the mode are copied before mapping, because the sort type below
            // is read from this stored copy.
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;

            // Maps the grid's field name to the server sort key. EntityName is matched by its
            // literal name, and an unknown or null field keeps the previous SortBy.
            PaymentTransactionFilter.SortBy = (gridSort.Field?.ToString()) switch
            {
                nameof(PaymentTransactionDto.SaveDate)=>PaymentTransactionSortBy.SaveDate,
                nameof(PaymentTransactionDto.CreatedDateTime)=>PaymentTransactionSortBy.CreatedDateTime,
                nameof(PaymentTransactionDto.TransactionId)=>PaymentTransactionSortBy.TransactionId,
                nameof(PaymentTransactionDto.StudentName)=>PaymentTransactionSortBy.StudentName,
                nameof(PaymentTransactionDto.Amount)=>PaymentTransactionSortBy.Amount,
                nameof(PaymentTransactionDto.Remarks)=>PaymentTransactionSortBy.Remarks,
                nameof(PaymentTransactionDto.PaymentStatus)=>PaymentTransactionSortBy.PaymentStatus,
                nameof(PaymentTransactionDto.ParentName)=>PaymentTransactionSortBy.ParentName,
                "EntityName"=>PaymentTransactionSortBy.EntityName,
                _=>PaymentTransactionFilter.SortBy
            };
            // Any mode other than ascending or descending is sent as None.
            PaymentTransactionFilter.SortType = (GridSort.SortingMode) switch
            {
                SortingMode.Ascending => SortType.Ascending,
                SortingMode.Descending => SortType.Descending,
                _ => SortType.None
            };
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
        }

        private async Task OnTransactionPageChangedAsync(int pageNumber)
        {
            // Only the page number changes, so the current search, dates, tenant, status and sort
            // all carry over to the new page.
            PaymentTransactionFilter.PageNumber = pageNumber;
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
        }

        private async Task PaymentStatusChanged(OnlinePaymentStatus paymentStatus)
        {
            PaymentTransactionFilter.PaymentStatus = paymentStatus;
            // A different status changes which rows match, so listing starts again from the first
            // page.
            PaymentTransactionFilter.PageNumber = 1;
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
        }
    }
}
