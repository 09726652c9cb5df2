/*
 * A Blazor component that shows a main-ledger report: one row per sub-ledger, with opening, debit,
 * credit and closing amounts for a chosen main ledger, office and date range, plus Excel and PDF
 * export. OnInitializedAsync loads the ledger list, office list and organisation profile, restores
 * the last date range from browser local storage, and runs a first query. Every filter change
 * (office, date range, ledger, opening flag) writes its component field and then calls
 * GetMainLedgersAsync, which reads those fields to run the report query. The render tree is built
 * by hand and switches between a Nepali date-range picker and two plain date inputs, depending on
 * the organisation's country. A dialog that opens a sub-ledger view for one account sits beside
 * the report.
 */
#pragma warning disable 1591

using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Accounting;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Shared.Accounting;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Constants;
using Microsoft.AspNetCore.Components.Web;
using System.Runtime.InteropServices.JavaScript;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Blazored.LocalStorage;
using System.Text.Json;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Components.Grid;
using CYRODEX.Shared.Scoms;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Client.Interface.Auth;
using Allevik.Scoms.Shared.Services;
using System.Globalization;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;

namespace Allevik.Scoms.Accounting.Components.Reports;

/// <summary>
/// Holds the filter state and report rows for the main-ledger report page. Its handlers change one
/// filter field at a time and then refetch the rows through GetMainLedgersAsync.
/// </summary>
public class MainLedgerComponent : ComponentBase
{
    #region Properties

    [Inject] 
    public  IMasterDataService MasterDataService { get; set; }
    [Inject] 
    public  IExportService ExportService { get; set; }
    [Inject] 
    public  IReportClient ReportClient { get; set; }
    [Inject] 
    public  IVoucherClient VoucherClient { get; set; }
    [Inject] 
    public ILocalStorageService LocalStorageService { get; set; }
    
    [Inject]
    public  IToastService ToastService { get; set; }
    
    [Parameter] 
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter] 
    public string MenuUrl { get; set; }
    
    /// <summary>
    /// Rows returned by the report query. This stays null until the first successful fetch and is
    /// cleared, not nulled, when a filter becomes invalid.
    /// </summary>
    public List<RepMainLedgerDto?>? MainLedgers { get; set; }
    
    /// <summary>
    /// Set by the reference capture in BuildRenderTree whenever the grid is rendered. The search
    /// box and OnDateRangeChangedAsync reach the grid through it.
    /// </summary>
    public ScomsGridView<RepMainLedgerDto>? MainLedgersGrid { get; set; }
    
    public List<MainLedgerDto>? MainLedgersForDropdown { get; set; }
    
    /// <summary>
    /// Offices offered in the Office dropdown, loaded once at initialisation.
    /// </summary>
    public List<DtoForUserOffice>? UserOffices { get; set; }
    
    /// <summary>
    /// Organisation profile read from local storage under "orgnInfo". Its country decides which
    /// date controls are rendered and whether GetMainLedgersAsync derives FromDate and ToDate from
    /// the English dates.
    /// </summary>
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }


    /// <summary>
    /// Swaps only the grid for a spinner while a report fetch is in progress. The filter bar stays
    /// visible.
    /// </summary>
    public bool ShowSpinner { get; set; }
    
    /// <summary>
    /// While true, the whole card is replaced by a spinner. It is set during OnInitializedAsync
    /// only.
    /// </summary>
    public bool ShowBodySpinner { get; set; }
    
    /// <summary>
    /// A value of 0 means no ledger is selected, and GetMainLedgersAsync then skips the query.
    /// </summary>
    public int MainLedgerId { get; set; }
    public short OfficeId { get; set; }
    /// <summary>
    /// Nepali date strings sent to the report query, in whatever format the NepDate ToString
    /// produces. They are also persisted under "acFromDate" and "acToDate".
    /// </summary>
    public string? FromDate { get; set; }
    public string? ToDate { get; set; }
    
    /// <summary>
    /// Passed straight to the report query. Turning it on also moves FromDate back to the
    /// fiscal-year start; see OnOpeningCheckedChangedAsync.
    /// </summary>
    public bool IsOpening { get; set; }

    /// <summary>
    /// Bound to the plain date inputs shown to non-Nepal organisations. These values only reach the
    /// query after GetMainLedgersAsync converts them to Nepali dates.
    /// </summary>
    public DateTime FromEnglishDate { get; set; } = DateTime.UtcNow;
    public DateTime ToEnglishDate { get; set; } = DateTime.UtcNow;

    #endregion
    
    #region ComponentLifeCycleMethod

    /// <summary>
    /// Loads all the data the page needs and runs the first report query. If an
    /// HttpRequestException occurs, the whole block is retried exactly once. A second
    /// HttpRequestException is reported through HandleException and ends the loop. Any other
    /// exception shows its message as a toast and is not retried. The finally block clears the body
    /// spinner on every pass, and the next attempt sets it again.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Counts whether the single allowed retry after an HttpRequestException has been used.
        var hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowBodySpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
                OfficeId = ScomsConfig.VOfficeId;
                // The ledger list is loaded for the office that is current at initialisation.
                // OnOfficeChangedAsync does not reload it.
                MainLedgersForDropdown = await VoucherClient.GetMainLedgerListAsync(OfficeId).ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                UserOffices = await MasterDataService.GetUserOfficesAsync().ConfigureAwait(false);
                
                // Preselects the first ledger so the first query has an id. An empty or null list
                // gives 0, and that first query is then skipped.
                MainLedgerId = MainLedgersForDropdown?.FirstOrDefault()?.Id ?? 0;
                
                // A range saved by OnDateRangeChangedAsync on an earlier visit takes precedence.
                // Without one, the range defaults to the first day of the current Nepali month
                // through today, converted from DateTime.Now.
                FromDate = await LocalStorageService.GetItemAsync<string?>("acFromDate").ConfigureAwait(false) ?? StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
                ToDate = await LocalStorageService.GetItemAsync<string?>("acToDate").ConfigureAwait(false) ?? DateTime.Now.ToNepaliDate().ToString();
                // Runs only after the ledger id, office and both dates are set, because
                // GetMainLedgersAsync reads all of them from fields.
                await GetMainLedgersAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    // Leaves the loop even though the finally block still runs, so the body
                    // spinner is cleared before exit.
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowBodySpinner = false;
            }
        } while (retry);
    }

    #endregion
    
    #region DomEvents

    /// <summary>
    /// Runs the report query with the current field values and stores the result in MainLedgers.
    /// When the id or a date is missing, MainLedgers keeps its previous contents. Errors are shown
    /// as toasts and never thrown, so every caller continues normally afterwards.
    /// </summary>
    private async Task GetMainLedgersAsync()
    {
        try
        {
            ShowSpinner = true;
            // Any organisation whose country is not Nepal, including one with no stored profile,
            // has FromDate and ToDate overwritten from the English date inputs. For example, an
            // English date of 2024-04-13 becomes the matching Nepali date string. The query
            // therefore always receives Nepali dates.
            if (AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal)
            {
                FromDate = FromEnglishDate.ToNepaliDate().ToString();
                ToDate = ToEnglishDate.ToNepaliDate().ToString();
            }
            // A blank date or a ledger id of 0 or less skips the call without any message.
            if (MainLedgerId > 0 && !string.IsNullOrWhiteSpace(FromDate) && !string.IsNullOrWhiteSpace(ToDate))
            {
                MainLedgers = await ReportClient.GetMainLedgerReportsAsync(MainLedgerId, FromDate, ToDate, OfficeId, IsOpening).ConfigureAwait(false);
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
            ShowSpinner = false;
            // Re-rendering goes through InvokeAsync because the awaits above use
            // ConfigureAwait(false) and may not resume on the component's dispatcher.
            InvokeAsync(StateHasChanged);
        }
    }
    
    /// <summary>
    /// Stores the new start date and refetches. A cleared date empties the grid instead of
    /// querying.
    /// </summary>
    private async Task OnFromDateChangedAsync(string? fromDate)
    {
        FromDate = fromDate;

        // If fromDate is cleared → reset MainLedgers
        if (string.IsNullOrWhiteSpace(fromDate))
        {
            MainLedgers?.Clear();
            return; // No further calls needed
        }

        // Otherwise → fetch MainLedgers
        await GetMainLedgersAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Mirrors OnFromDateChangedAsync for the end date.
    /// </summary>
    private async Task OnToDateChangedAsync(string? toDate)
    {
        ToDate = toDate;

        // If toDate is cleared → reset MainLedgers
        if (string.IsNullOrWhiteSpace(toDate))
        {
            MainLedgers?.Clear();
            return; // No further calls needed
        }

        // Otherwise → fetch MainLedgers
        await GetMainLedgersAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Stores the chosen ledger and refetches. An id of 0 or less, such as a cleared selection,
    /// shows an error toast and empties the grid instead.
    /// </summary>
    private async Task OnMainLedgerChangedAsync(int mainLedgerId)
    {
        MainLedgerId = mainLedgerId;

        if (mainLedgerId <= 0)
        {
            ToastService.ShowError("Please select a main ledger");
            MainLedgers?.Clear();
            return;
        }
        await GetMainLedgersAsync().ConfigureAwait(false);
    }
    
    /// <summary>
    /// Builds the three inputs that both exporters take. Data is one anonymous object per row with
    /// six properties, in the same order as the column headings. The total row puts "Total" in the
    /// Code column and sums the four amount columns. For example, two rows with Opening 100 and 50
    /// give a total Opening of 150.
    /// </summary>
    private (List<string> Columns, List<object> Data, object TotalRow) PrepareExportData()
    {
        // Projects MainLedgers directly, not through the null-conditional used for the sums.
        // Callers reach this only when there are rows to export.
        var data = MainLedgers.Select(x => new
        {
            x.Code,
            x.SubLedger,
            x.Opening,
            x.DrAmount,
            x.CrAmount,
            x.Closing
        }).ToList<object>();

        // These headings must stay in the same order as the projected properties above, because
        // the two lists are passed separately.
        var columns = new List<string>
        {
            "Code", "Sub Ledger", "Opening", "Dr Amount", "Cr Amount", "Closing"
        };

        string sumColumnName = "Total";
        string speceficColumnValue = "";
        var totalRow = new
        {
            Code = sumColumnName,
            SubLedger = speceficColumnValue,
            Opening = MainLedgers?.Sum(x => x.Opening),
            DrAmount    = MainLedgers?.Sum(x => x.DrAmount),
            CrAmount    = MainLedgers?.Sum(x => x.CrAmount),
            Closing     = MainLedgers?.Sum(x => x.Closing)
        };

        return (columns, data, totalRow);
    }
    
    private async Task ExportToPdfAsync()
    {
        var (columns, data, totalRow) = PrepareExportData();
        // The note names the selected ledger by looking up MainLedgerId in the dropdown list. When
        // no item matches, the text ends right after the dash.
        var note = $"Main Ledger Report - {MainLedgersForDropdown?.FirstOrDefault(x => x.Id == MainLedgerId)?.MainLedger}";
        await ExportService.ExportToPdfAsync(
            columns,
            data,
            totalRow: totalRow,
            note,
            showSignature: true
        ).ConfigureAwait(false);
    }

    /// <summary>
    /// The file name joins the ledger name and the date range. For example, a ledger named Cash
    /// gives Main_Ledgers_Cash_{FromDate}_to_{ToDate}.
    /// </summary>
    private async Task ExportToExcelAsync()
    {
        var (columns, data, totalRow) = PrepareExportData();
        await ExportService.ExportToExcelAsync(
            columns,
            data,
            fileName: $"Main_Ledgers_{MainLedgersForDropdown?.FirstOrDefault(x => x.Id == MainLedgerId)?.MainLedger}_{FromDate}_to_{ToDate}",
            totalRow: totalRow
        ).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true when MainLedgers is null or empty, because a null Any() result is not equal to
    /// true.
    /// </summary>
    private bool DisableExportBtn()
    {
        return MainLedgers?.Any() != true;
    }

    public bool ShowLedgerDialog { get; set; }
    public int AccountId { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    /// <summary>
    /// Opens the sub-ledger dialog rendered at the end of BuildRenderTree. That dialog receives
    /// AccountId as its account.
    /// </summary>
    private void OpenLedgerDialog(int accountId)
    {
        AccountId = accountId;
        ShowLedgerDialog = true;
    }
    
    /// <summary>
    /// The single path through which a chosen range is persisted. It writes both dates to the
    /// local-storage keys that OnInitializedAsync reads back, then refetches. The grid spinner is
    /// toggled through the captured grid reference, which is null until the grid has rendered once.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        MainLedgersGrid?.ShowSpinner = true;
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        
        await LocalStorageService.SetItemAsync("acFromDate", FromDate).ConfigureAwait(false);
        await LocalStorageService.SetItemAsync("acToDate", ToDate).ConfigureAwait(false);
        await GetMainLedgersAsync().ConfigureAwait(false);
        MainLedgersGrid?.ShowSpinner = false;
    }
    
    /// <summary>
    /// Refetches for the new office without reloading MainLedgersForDropdown or resetting
    /// MainLedgerId.
    /// </summary>
    private async Task OnOfficeChangedAsync(short officeId)
    {
        OfficeId = officeId;
        await GetMainLedgersAsync().ConfigureAwait(false);
    }
    
    
    /// <summary>
    /// Sets the opening flag and moves the start date to the start of the fiscal year that contains
    /// the current FromDate, keeping ToDate. It routes through OnDateRangeChangedAsync so the new
    /// range is saved and queried. Unchecking keeps the fiscal-year start date; it does not restore
    /// the earlier FromDate.
    /// </summary>
    private async Task OnOpeningCheckedChangedAsync(bool isChecked)
    {
        IsOpening = isChecked;
        CYRODEXDateRange dateRange = new CYRODEXDateRange
        {
            FromDate = NepDate.NepaliDate.Parse(FromDate).FiscalYearStartDate().ToString(),
            ToDate = ToDate
        };
        
        await OnDateRangeChangedAsync(dateRange).ConfigureAwait(false);
    }

    
    #endregion

    #region Layout

    /// <summary>
    /// Builds the page without Razor markup. While the body spinner is on, only a spinner and the
    /// dialog are emitted. Otherwise it emits the filter card, then either a spinner or the report
    /// grid. Sequence numbers are fixed literals, so Blazor's diffing can match elements across
    /// renders. Each number must stay unique and constant at its call site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowBodySpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-2 flex-wrap flex-column flex-md-row align-items-md-center");

            builder.OpenElement(8, "div");
            builder.OpenComponent<DynamicActions>(9);
            builder.AddComponentParameter(10, "Actions", SubMenu?.Actions);
            // Actions come from the sub-menu loaded during initialisation. Whether a button is
            // disabled, and what a click does, are decided by ActionService using this component
            // and the action's Method or Function string.
            builder.AddComponentParameter(11, "IsActionDisable", new Func<DtoForActions, bool>(action => ActionService.DisableBtn(this, action?.Method)));
            builder.AddComponentParameter(12, "OnActionClicked", EventCallback.Factory.Create<DtoForActions>(this, new Action<DtoForActions>(action => ActionService.HandleActionClick(this, action?.Function))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(15);
            builder.AddComponentParameter(16, "Label", "Office");
            builder.AddComponentParameter(17, "Placeholder", "Office");
            builder.AddComponentParameter(18, "FloatingLabel", true);
            builder.AddComponentParameter(19, "EnableFilter", true);
            builder.AddComponentParameter(20, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
            builder.AddComponentParameter(21, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
            builder.AddComponentParameter(22, "SelectedValue", OfficeId);
            builder.AddComponentParameter(23, "Clearable", true);
            // A new office selection goes to OnOfficeChangedAsync, which refetches the report.
            builder.AddComponentParameter(24, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
            builder.AddComponentParameter(25, "DataSource", (IEnumerable<DtoForUserOffice>?)UserOffices);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "d-flex align-items-md-center flex-grow-1 gap-1 flex-column flex-md-row");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "d-flex gap-1");
            // Organisations whose profile country is Nepal get the Nepali range picker, which goes
            // through OnDateRangeChangedAsync. All others get two native date inputs.
            if (AuthResponse?.TenantOfficesProfile?.CountryId == (int)Countries.Nepal)
            {
                builder.OpenComponent<CYRODEXDateRangePicker>(31);
                builder.AddComponentParameter(32, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(33, "Width", "400px");
                builder.AddComponentParameter(34, "MobileWidth", "100%");
                builder.AddComponentParameter(35, "FromDate", FromDate);
                builder.AddComponentParameter(36, "ToDate", ToDate);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "flex-grow-1");
                builder.OpenElement(39, "input");
                builder.AddAttribute(40, "type", "date");
                builder.AddAttribute(41, "class", "form-control form-control-sm");
                builder.AddAttribute(42, "value", BindConverter.FormatValue(FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // This binder only updates FromEnglishDate and triggers no fetch. The new value is
                // used the next time GetMainLedgersAsync runs for another reason. The yyyy-MM-dd
                // invariant format matches what an HTML date input sends and expects.
                builder.AddAttribute(43, "onchange", EventCallback.Factory.CreateBinder(this, value => FromEnglishDate = value, FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Marks "value" as the attribute that the onchange binder updates, so Blazor keeps
                // the rendered value in sync after user edits.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "flex-grow-1");
                builder.OpenElement(47, "input");
                builder.AddAttribute(48, "type", "date");
                builder.AddAttribute(49, "class", "form-control form-control-sm");
                builder.AddAttribute(50, "value", BindConverter.FormatValue(ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Same one-way update as the start-date input, applied to ToEnglishDate.
                builder.AddAttribute(51, "onchange", EventCallback.Factory.CreateBinder(this, value => ToEnglishDate = value, ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(53, "div");
            builder.OpenComponent<ScomsCheckbox>(54);
            builder.AddComponentParameter(55, "Checked", IsOpening);
            // Toggling calls OnOpeningCheckedChangedAsync, which also rewrites FromDate.
            builder.AddComponentParameter(56, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnOpeningCheckedChangedAsync));
            builder.AddComponentParameter(57, "Label", "Opening");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "d-flex gap-1 flex-grow-1 justify-content-md-between");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "d-flex gap-1 flex-grow-1");

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "flex-grow-1");
            builder.OpenComponent<ScomsDropdownList<int, MainLedgerDto>>(65);
            builder.AddComponentParameter(66, "DataSource", (IEnumerable<MainLedgerDto>?)MainLedgersForDropdown);
            builder.AddComponentParameter(67, "SelectedValue", MainLedgerId);
            builder.AddComponentParameter(68, "EnableFilter", true);
            builder.AddComponentParameter(69, "FloatingLabel", true);
            builder.AddComponentParameter(70, "Label", "Main Ledger");
            builder.AddComponentParameter(71, "Placeholder", "Main Ledger");
            // A change goes through OnMainLedgerChangedAsync, which rejects ids of 0 or less.
            builder.AddComponentParameter(72, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnMainLedgerChangedAsync));
            builder.AddComponentParameter(73, "GetItemText", new Func<MainLedgerDto, string>(item => item.MainLedger));
            builder.AddComponentParameter(74, "GetItemValue", new Func<MainLedgerDto, int>(item => item.Id));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(78);
            builder.AddComponentParameter(79, "FloatingLabel", true);
            builder.AddComponentParameter(80, "Label", "Search");
            builder.AddComponentParameter(81, "Placeholder", "Search");
            // Filters the grid in place without a new query. It goes through MainLedgersGrid,
            // which is only set once the grid has rendered.
            builder.AddComponentParameter(82, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(searchText => MainLedgersGrid.Search(searchText))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // During a fetch the grid is replaced by a spinner. It is then rebuilt, and the
            // reference capture reassigns MainLedgersGrid.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(83);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<RepMainLedgerDto>>(84);
                builder.AddComponentParameter(85, "DataSource", (IEnumerable<RepMainLedgerDto>?)MainLedgers);
                builder.AddComponentParameter(86, "MaxHeight", "60vh");
                builder.AddComponentParameter(87, "EnableSorting", true);
                builder.AddAttribute(88, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(89);
                    gridBuilder.AddAttribute(90, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(91);
                        columnsBuilder.AddComponentParameter(92, "Field", "Code");
                        columnsBuilder.AddComponentParameter(93, "Heading", "Code");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(95);
                        columnsBuilder.AddComponentParameter(96, "Field", "SubLedger");
                        columnsBuilder.AddComponentParameter(97, "Heading", "Ledger");
                        // Puts a "Total" label in the Ledger column's footer, level with the sums
                        // shown by the aggregate columns after it.
                        columnsBuilder.AddAttribute(98, "AggregateTemplate", (RenderFragment<decimal>)(context => totalBuilder =>
                        {
                            totalBuilder.AddMarkupContent(99, "<span>Total</span>");
                        }));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(101);
                        // Shows an aggregate footer for this amount column. The grid computes that
                        // value from its own data, separately from the total row built for export.
                        columnsBuilder.AddComponentParameter(102, "ShowAggregate", true);
                        columnsBuilder.AddComponentParameter(103, "Field", "Opening");
                        columnsBuilder.AddComponentParameter(104, "Heading", "Opening");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(106);
                        columnsBuilder.AddComponentParameter(107, "ShowAggregate", true);
                        columnsBuilder.AddComponentParameter(108, "Field", "DrAmount");
                        columnsBuilder.AddComponentParameter(109, "Heading", "Dr. Amount");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(111);
                        columnsBuilder.AddComponentParameter(112, "ShowAggregate", true);
                        columnsBuilder.AddComponentParameter(113, "Field", "CrAmount");
                        columnsBuilder.AddComponentParameter(114, "Heading", "Cr. Amount");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(116);
                        columnsBuilder.AddComponentParameter(117, "ShowAggregate", true);
                        columnsBuilder.AddComponentParameter(118, "Field", "Closing");
                        columnsBuilder.AddComponentParameter(119, "Heading", "Closing");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(121);
                        columnsBuilder.AddComponentParameter(122, "Heading", "Action");
                        // Each row gets a button that opens the sub-ledger dialog for the row's
                        // AccountId. The button only appears when the sub-menu grants View
                        // permission. Without that permission the cell is empty.
                        columnsBuilder.AddAttribute(123, "Template", (RenderFragment<object>)(context => actionBuilder =>
                        {
                            var report = context as RepMainLedgerDto;
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) == true)
                            {
                                actionBuilder.OpenComponent<ScomsButton>(124);
                                actionBuilder.AddComponentParameter(125, "Title", "Sub Ledgers");
                                actionBuilder.AddComponentParameter(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLedgerDialog(report.AccountId)));
                                actionBuilder.AddComponentParameter(127, "ButtonClass", "border-0 p-0 m-0 brand-color");
                                actionBuilder.AddAttribute(128, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(129, "<i class=\"fa fa-file\"></i>");
                                }));
                                actionBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the grid instance so the search box and OnDateRangeChangedAsync can call
                // into it.
                builder.AddComponentReferenceCapture(130, value => MainLedgersGrid = (ScomsGridView<RepMainLedgerDto>)value);
                builder.CloseComponent();
            }
        }

        // The dialog sits outside the spinner and card branches, so it is built on every render.
        // ShowLedgerDialog alone decides whether it is visible, and OnClose resets that flag.
        builder.OpenComponent<ScomsDialog>(131);
        builder.AddComponentParameter(132, "ShowDialog", ShowLedgerDialog);
        builder.AddComponentParameter(133, "ShowFooter", false);
        builder.AddComponentParameter(134, "Width", "800px");
        builder.AddComponentParameter(135, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowLedgerDialog = false));
        builder.AddAttribute(136, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(137, "Sub Ledger");
        }));
        builder.AddAttribute(138, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<SubLedgerComponent>(139);
            var applicationUrl = MenuService.GetApplicationUrl("accounting");
            // Drops the first character of the URL returned by MenuService. This component's own
            // ApplicationUrl and MenuUrl have a "/" put in front of them in OnInitializedAsync.
            dialogBuilder.AddComponentParameter(140, "ApplicationUrl", applicationUrl.Substring(1, applicationUrl.Length - 1));
            var menuUrl = MenuService.GetMainMenuUrl("accounting", "accountingReports");
            dialogBuilder.AddComponentParameter(141, "MenuUrl", menuUrl.Substring(1, menuUrl.Length - 1));
            // The sub-ledger view is looked up by its menu key, so it gets its own sub-menu and
            // permissions rather than this report's.
            dialogBuilder.AddComponentParameter(142, "SubMenuId", MenuService.GetSubMenuIdFromKey("accounting", "accountingReports", "subLedgerComponent"));
            dialogBuilder.AddComponentParameter(143, "AccountId", (int?)AccountId);
            // Locks the sub-ledger view to the account passed in from the clicked row.
            dialogBuilder.AddComponentParameter(144, "DisableAccountSelectionDropDown", true);
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion
    
}
