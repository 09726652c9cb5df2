/*
 * Loads bill rows for one office and a Nepali date range, then shows them either one row each
 * (Daily) or summed per Nepali month (Monthly). Start-up reads the submenu, the "orgnInfo" auth
 * data, the user's offices and the page size, then makes the first fetch. Changing the office or
 * the dates fetches again through RefreshMaterializedViewAsync. Changing the reverse toggle, the
 * month or the view type only re-runs FilterMaterializedViews on the rows already held. Export and
 * the column selector act on whichever grid matches MaterializedViewsType, and export takes that
 * grid's sorted data.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports;

public partial class MaterializedViewReportComponent : ComponentBase
{
    [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
    [Inject] public IExportService ExportService { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Inject] public ITransactionClient TransactionClient { get; set; } = default!;
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    public DtoForSubMenus SubMenu { get; set; } = default!;
    public ScomsGridView<DtoForMaterializedViews> MaterializedViewsGridView { get; set; } = default!;
    public ScomsGridView<DtoForMonthlyMaterializedViews> MonthlyMaterializedViewsGridView { get; set; } = default!;
    public int PageSize { get; set; }
    public bool ShowSpinner { get; set; }
    public List<DtoForMaterializedViews> MaterializedViews { get; set; } = [];
    public List<DtoForMaterializedViews> FilteredMaterializedViews { get; set; } = [];
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Both bounds are Nepali date strings and are passed to the server unchanged. The start
    /// defaults to the first day of the current Nepali month and the end defaults to today.
    /// </summary>
    public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    public string ToDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();
    public bool ShowReverse { get; set; } = false;
    public short OfficeId { get; set; }

    public List<DtoForUserOffice>? Offices { get; set; }
    /// <summary>
    /// A value of 0 means no month filter; a value above 0 is compared with the Nepali month number
    /// of each BillDate.
    /// </summary>
    public NepaliMonths Month { get; set; } = 0;
    public List<DtoForMonthlyMaterializedViews> MonthlyMaterializedViews { get; set; } = [];
    /// <summary>
    /// Chooses the grid, the filter output and the export path; it starts as Daily.
    /// </summary>
    public MaterializedViewsType MaterializedViewsType { get; set; } = MaterializedViewsType.Daily;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // This auth data is used only for the PAN lookup in the export headers.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            Offices = await MasterDataService.GetUserOfficesAsync().ConfigureAwait(false);
            // The first fetch uses the configured office until the user picks another.
            OfficeId = ScomsConfig.OfficeId;
            // If this JS call throws, the general catch shows the message and the first fetch
            // never runs.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            // The refresh clears the spinner in its own finally, and this method's finally clears
            // it again.
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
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

    private async Task RefreshMaterializedViewAsync()
    {
        try
        {
            ShowSpinner = true;
            // Each call replaces the whole cached list. If the call fails, the previous rows and
            // filtered lists stay as they were.
            MaterializedViews = await TransactionClient.GetMaterializedViewsAsync(OfficeId, FromDate, ToDate).ConfigureAwait(false);
            // Every fetched row is marked active. A row counts as printed only when PrintedTime is
            // later than DateTime.MinValue, so a default timestamp reads as not printed.
            MaterializedViews.ForEach(x =>
            {
                x.IsBillActive = true;
                x.IsBillPrinted = (x.PrintedTime > DateTime.MinValue);
            });
            // Runs after the flags are set so that the derived lists reflect the new rows.
            FilterMaterializedViews();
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
            // This call is not awaited. Because of the ConfigureAwait(false) calls above, this
            // code may run off the renderer's context, so the re-render is queued through
            // InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task OnFromDateChangedAsync(string fromDate)
    {
        FromDate = fromDate;
        await RefreshMaterializedViewAsync().ConfigureAwait(false);
    }

    private async Task OnToDateChangedAsync(string toDate)
    {
        ToDate = toDate;
        await RefreshMaterializedViewAsync().ConfigureAwait(false);
    }

    public bool DisableExportBtn()
    {
        // Returns true only when the active grid exists and its sorted source exists and is empty.
        // If either is null, null == false evaluates to false, and the button stays enabled.
        return MaterializedViewsType == MaterializedViewsType.Monthly ? MonthlyMaterializedViewsGridView?.SortedDataSource?.Any() == false : MaterializedViewsGridView?.SortedDataSource?.Any() == false;
    }

    private ExportDto<DtoForMaterializedViews> PrepareMaterializedViewsData()
    {
        var exportData = new ExportDto<DtoForMaterializedViews>();
        // Looks up the PAN of the office whose id matches OfficeId. The value is null when no
        // office matches or the office list is missing.
        string panNo = AuthResponse?.TenantOfficesProfile.UserOfficeDetails?.FirstOrDefault(x => x.OfficeId == OfficeId)?.PanNo.ToString();
        exportData.HeaderDetails = new Dictionary<string, string?>
        {
            { "Pan No", panNo },
        };
        // Columns and rows are taken from the grid, so the export follows the grid's column set
        // and sort order rather than the raw list.
        exportData.Columns = MaterializedViewsGridView?.GetExportColumns();
        exportData.Data = MaterializedViewsGridView?.SortedDataSource?.ToList();
        // When a month is selected, its enum name is appended after the date range.
        exportData.Note = $"Materialized View Report ({FromDate} - {ToDate})" + (Month > 0 ? $" - {Month}" : string.Empty);
        exportData.IsPortrait = false;

        return exportData;
    }

    private ExportDto<DtoForMonthlyMaterializedViews> PrepareMonthlyMaterializedViewsData()
    {
        var exportData = new ExportDto<DtoForMonthlyMaterializedViews>();
        string panNo = AuthResponse?.TenantOfficesProfile.UserOfficeDetails?.FirstOrDefault(x => x.OfficeId == OfficeId)?.PanNo.ToString();
        exportData.HeaderDetails = new Dictionary<string, string?>
        {
            { "Pan No", panNo },
        };
        exportData.Columns = MonthlyMaterializedViewsGridView?.GetExportColumns();
        exportData.Data = MonthlyMaterializedViewsGridView?.SortedDataSource?.ToList();
        exportData.Note = $"Monthly Materialized View Report ({FromDate} - {ToDate})";
        // The file name is built from the raw date strings. Only the monthly export sets a file
        // name.
        exportData.FileName = "MonthlyMaterializedViews_" + FromDate + "_" + ToDate;
        exportData.IsPortrait = false;

        return exportData;
    }

    public async Task ExportToPdfAsync()
    {
        if (MaterializedViewsType == MaterializedViewsType.Monthly)
        {
            var exportData = PrepareMonthlyMaterializedViewsData();
            await ExportService.ExportToPdfAsync<DtoForMonthlyMaterializedViews>(exportData).ConfigureAwait(false);
        }
        else
        {
            var exportData = PrepareMaterializedViewsData();
            await ExportService.ExportToPdfAsync<DtoForMaterializedViews>(exportData).ConfigureAwait(false);
        }
    }

    public async Task ExportToExcelAsync()
    {
        if (MaterializedViewsType == MaterializedViewsType.Monthly)
        {
            var exportData = PrepareMonthlyMaterializedViewsData();
            await ExportService.ExportToExcelAsync<DtoForMonthlyMaterializedViews>(exportData).ConfigureAwait(false);
        }
        else
        {
            var exportData = PrepareMaterializedViewsData();
            await ExportService.ExportToExcelAsync<DtoForMaterializedViews>(exportData).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Both bounds are set before a single refresh, so a range change costs one fetch instead of
    /// two.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshMaterializedViewAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Filters locally without calling the server.
    /// </summary>
    private void ShowReverseChanged(bool isChecked)
    {
        ShowReverse = isChecked;
        FilterMaterializedViews();
    }

    private async Task OnOfficeChangedAsync(short officeId)
    {
        OfficeId = officeId;
        await RefreshMaterializedViewAsync().ConfigureAwait(false);
    }

    private void MonthChanged(NepaliMonths nepaliMonths)
    {
        Month = nepaliMonths;
        FilterMaterializedViews();
    }

    private void FilterMaterializedViews()
    {
        // Reverse mode keeps rows whose Ref is the Reverse name or "Rr". Otherwise only rows whose
        // Ref is BillPrinted or RealTime are kept. A row with any other Ref appears in neither
        // mode.
        FilteredMaterializedViews = ShowReverse ?
            MaterializedViews.Where(x => x.Ref == IntimationType.Reverse.ToString() || x.Ref == "Rr").ToList() :
            MaterializedViews.Where(x => x.Ref == IntimationType.BillPrinted.ToString() || x.Ref == IntimationType.RealTime.ToString()).ToList();

        // The month filter narrows the set chosen above. For example, with Month set to 3, only
        // rows whose BillDate falls in Nepali month 3 remain.
        if (Month > 0)
        {
            FilteredMaterializedViews = FilteredMaterializedViews.Where(x => x.BillDate.ToNepaliDate().Month == (int)Month).ToList();
        }

        // Monthly totals are rebuilt only in Monthly mode; in Daily mode MonthlyMaterializedViews
        // keeps its last value.
        if (MaterializedViewsType == MaterializedViewsType.Monthly)
        {
            // Groups by Nepali year and month together, so the same month in two years gives two
            // rows. For example, two rows in one month with Amount 100 and 50 give one row with
            // Amount 150. MonthName casts the month number back to NepaliMonths.
            MonthlyMaterializedViews = FilteredMaterializedViews.GroupBy(x => new
            {
                x.BillDate.ToNepaliDate().Year,
                x.BillDate.ToNepaliDate().Month
            }).Select(x => new DtoForMonthlyMaterializedViews
            {
                Year = x.Key.Year.ToString(),
                MonthName = ((NepaliMonths)x.Key.Month).ToString(),
                Amount = x.Sum(y => y.Amount),
                Discount = x.Sum(y => y.Discount),
                TaxableAmount = x.Sum(y => y.TaxableAmount),
                TaxAmount = x.Sum(y => y.TaxAmount),
                TotalAmount = x.Sum(y => y.TotalAmount),
                VatRefundAmount = x.Sum(y => y.VatRefundAmount)
            }).ToList();
        }
    }

    private void OnMaterializedViewsTypeChanged(MaterializedViewsType materializedViewsType)
    {
        MaterializedViewsType = materializedViewsType;
        // The month resets to 0 on every type switch, so the new view starts unfiltered by month.
        Month = 0;
        FilterMaterializedViews();
    }

    private void OpenColumnSelector()
    {
        // Opens the selector only on the grid for the current view type.
        if (MaterializedViewsType == MaterializedViewsType.Monthly)
        {
            MonthlyMaterializedViewsGridView.ShowColumnSelector();
        }
        else
        {
            MaterializedViewsGridView.ShowColumnSelector();
        }
    }

    /// <summary>
    /// Holds one summed row per Nepali year and month, filled only by FilterMaterializedViews. Year
    /// and MonthName are stored as display strings.
    /// </summary>
    public class DtoForMonthlyMaterializedViews
    {
        public string Year { get; set; }
        public string MonthName { get; set; }
        public decimal Amount { get; set; }
        public decimal Discount { get; set; }
        public decimal TaxableAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VatRefundAmount { get; set; }
    }
}
