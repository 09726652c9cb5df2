/*
 * Builds a trial balance report page: a filter bar with office, dates, an opening checkbox and
 * search, a sortable grid with column totals, and a dialog that opens the sub ledger for one
 * account. On start it loads the sub-menu, the tenant profile from local storage, the office list
 * and any saved date range, then fetches the report. Every filter handler updates its field and
 * calls GetTrialBalanceListAsync, which reads OfficeId, IsOpening and the FromDate/ToDate strings.
 * The tenant's country decides the date source: a Nepali range picker, or two English date inputs
 * that are converted to Nepali dates at fetch time. The PDF and Excel exports share one tuple of
 * columns, rows and a total row.
 */
using System.Globalization;
using System.Net.Http;
using Blazored.LocalStorage;
using CYRODEX.Client;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Accounting.Components.Reports;

namespace Allevik.Scoms.Accounting.Components.Reports;

/// <summary>
/// Renders its markup in BuildRenderTree, not in a .razor template, so all UI changes go through
/// the builder calls below.
/// </summary>
public class TrialBalanceComponent : ComponentBase
{



    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }
    [Inject]
    public IReportClient ReportClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Data source for the office dropdown, filled once during initialization.
    /// </summary>
    public List<DtoForUserOffice> UserOffices { get; set; }
    /// <summary>
    /// Null until the first fetch succeeds. The grid, the exports and DisableExportBtn all read it.
    /// </summary>
    public List<RepTrialBalanceDto> TrialBalanceList { get; set; }

    /// <summary>
    /// Set by the reference capture in BuildRenderTree only while the grid is rendered. It is null
    /// before the first grid render, because the spinner is shown in its place.
    /// </summary>
    public ScomsGridView<RepTrialBalanceDto> TrialBalanceGrid { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// When true, BuildRenderTree shows a spinner instead of the grid. The grid is then rebuilt and
    /// its reference captured again once this turns false.
    /// </summary>
    public bool ShowSpinner { get; set; }

    /// <summary>
    /// Office filter sent to the report call and bound to the dropdown's selected value.
    /// </summary>
    public short OfficeId { get; set; }
    /// <summary>
    /// FromDate and ToDate hold Nepali date strings. They are sent to the server, stored in local
    /// storage and passed to the Nepali date range picker.
    /// </summary>
    public string FromDate { get; set; }
    public string ToDate { get; set; }

    public DtoForSubMenus SubMenu { get; set; }
    /// <summary>
    /// Bound only to the English date inputs shown for non-Nepal tenants. Editing them only sets
    /// the value; the next fetch converts both dates to Nepali and overwrites FromDate and ToDate.
    /// </summary>
    public DateTime FromEnglishDate { get; set; } = DateTime.UtcNow;
    public DateTime ToEnglishDate { get; set; } = DateTime.UtcNow;
    public bool ShowLedgerDialog { get; set; }
    /// <summary>
    /// Account whose sub ledger the dialog shows. OpenLedgerDialog replaces it with the clicked
    /// row's account.
    /// </summary>
    public int AccountId { get; set; } = 10;
    /// <summary>
    /// Opening flag sent to the report call and bound to the Opening checkbox.
    /// </summary>
    public bool IsOpening { get; set; }



    /// <summary>
    /// Loads state in a fixed order: sub-menu, default dates, office, tenant profile, offices,
    /// saved dates, then the fetch. The fetch must come last because it reads AuthResponse and the
    /// date fields.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;


            // Load sub-menu information and user permissions
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

            // Initialize date fields
            FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
            // Starts on the configured office; the user can change it through the dropdown.
            OfficeId = ScomsConfig.VOfficeId;

            // Must be loaded before the fetch and before the date controls render, because the
            // country decides which date source is used.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // Fetch list of offices
            UserOffices = await MasterDataService.GetUserOfficesAsync().ConfigureAwait(false);


            // Load date range from local storage
            var fromDate = await LocalStorageService.GetItemAsync<string>("acFromDate").ConfigureAwait(false);
            // Replaces the default set a few lines above when a range was saved by
            // OnDateRangeChangedAsync. With no saved value it falls back to the first day of the
            // current Nepali month.
            FromDate = fromDate ?? StringHelper.FirstDateOfCurrentMonthInNepali().ToString();

            // Load date range from local storage
            var toDate = await LocalStorageService.GetItemAsync<string>("acToDate").ConfigureAwait(false);
            // With no saved value, the range ends on today's date converted to Nepali.
            ToDate = toDate ?? DateTime.Now.ToNepaliDate().ToString();

            // Fetch initial trial balance data
            await GetTrialBalanceListAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Network or HTTP failures go to the shared handler with the toast service; any other
            // exception shows its message as an error toast.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs after the nested fetch has already cleared the flag, so the spinner is always
            // off when initialization ends, even after an error.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Fetch trial balance based on selected filters.
    /// </summary>

    private async Task GetTrialBalanceListAsync()
    {

        // Central fetch used by initialization and every filter handler. Errors are shown as
        // toasts and leave TrialBalanceList unchanged.
        try
        {
            ShowSpinner = true;

            // Null when the tenant profile or its country is missing.
            var countryId =  AuthResponse?.TenantOfficesProfile?.CountryId;

            // A null country also takes this branch. In that case the English dates, which start
            // as today's UTC date, replace any Nepali range loaded from storage.
            if(countryId != (int)Countries.Nepal)
            {
                // Converts both English dates so the report call always receives Nepali date
                // strings.
                FromDate = FromEnglishDate.ToNepaliDate().ToString();
                ToDate = ToEnglishDate.ToNepaliDate().ToString();
            }

            // Replaces the whole list; the grid receives the new instance on the next render.
            TrialBalanceList = await ReportClient.GetTrialBalanceReportsAsync(FromDate, ToDate, OfficeId,IsOpening).ConfigureAwait(false);

        }
        catch (HttpRequestException ex)
        {
            // Handle HTTP request errors (e.g., network issues or invalid responses)
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            // Handle unexpected errors while loading the report
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;

            // Requests a re-render through the component's dispatcher. This matters because
            // ConfigureAwait(false) may have resumed the method off the renderer's context.
            InvokeAsync(StateHasChanged);
        }
    }

    #region Filter Events

    /// <summary>
    /// An empty or whitespace date clears the current rows in place without querying the server, so
    /// the grid shows nothing until a valid date is entered.
    /// </summary>
    private async Task OnFromDateChangedAsync(string fromDate)
    {
        FromDate = fromDate;

        if (string.IsNullOrWhiteSpace(fromDate))
        {
            TrialBalanceList?.Clear();
            return;
        }

        await GetTrialBalanceListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Same rule as OnFromDateChangedAsync, applied to the end date.
    /// </summary>
    private async Task OnToDateChangedAsync(string toDate)
    {
        ToDate = toDate;

        if (string.IsNullOrWhiteSpace(toDate))
        {
            TrialBalanceList?.Clear();
            return;
        }

        await GetTrialBalanceListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Projects each row to the seven exported fields in the same order as the column titles. Each
    /// total is a plain sum over the loaded rows; for example, rows with DrAmount 100 and 250 give
    /// a DrAmount total of 350.
    /// </summary>
    private (List<string> columns, List<object> data, object totalRow) PrepareExportData()
    {
        var data = TrialBalanceList
                .Select(x => new
                {
                    x.Code,
                    x.MainLedger,
                    x.SubLedger,
                    x.Opening,
                    x.DrAmount,
                    x.CrAmount,
                    x.Closing
                })
                .ToList<object>();

        // The titles are matched to the projected properties by position, so adding or reordering
        // a field means changing both lists.
        List<string> columns = new() { "Code", "Main Ledger", "Sub Ledger", "Opening", "Dr Amount", "Cr Amount", "Closing" };

        // Has the same property names as a data row. The ledger columns are blank and the Code
        // column carries the Total label.
        var totalRow = new
        {
            Code = "Total",
            MainLedger = "",
            SubLedger = "",
            Opening = TrialBalanceList?.Sum(x => x.Opening),
            DrAmount = TrialBalanceList?.Sum(x => x.DrAmount),
            CrAmount = TrialBalanceList?.Sum(x => x.CrAmount),
            Closing = TrialBalanceList?.Sum(x => x.Closing),

        };

        return (columns, data, totalRow);
    }



    /// <summary>
    /// Uses the fixed report title given here; the Excel export instead names its file from the
    /// current date range.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var (columns, data, totalRow) = PrepareExportData();

        // Export PDF

        await ExportService.ExportToPdfAsync(columns, data, totalRow, "Trial Balance Report").ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data, totalRow) = PrepareExportData();

        // The file name embeds FromDate and ToDate exactly as stored, for example
        // TrialBalance_{from}_to_{to}.
        await ExportService.ExportToExcelAsync(columns, data, $"TrialBalance_{FromDate}_to_{ToDate}", totalRow).ConfigureAwait(false);
    }

    private bool DisableExportBtn()
    {
        // True when the list is null or has no rows.
        return TrialBalanceList is not { Count: > 0 };
    }

    /// <summary>
    /// Sets the account, then shows the dialog; the next render passes this AccountId to
    /// SubLedgerComponent.
    /// </summary>
    private void OpenLedgerDialog(int accountId)
    {
        AccountId = accountId;
        ShowLedgerDialog = true;
    }



    /// <summary>
    /// Handles both the Nepali range picker and the Opening checkbox. It saves the range under the
    /// same keys OnInitializedAsync reads, so the range is kept across reloads.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        // This uses the spinner on the grid reference captured when the grid last rendered; during
        // the first load there is none yet. The component-level spinner is also toggled inside the
        // fetch.
        TrialBalanceGrid?.ShowSpinner = true;
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;

        // Both values are saved before the fetch, so the range stays stored even if the fetch
        // fails.
        await LocalStorageService.SetItemAsync("acFromDate", FromDate).ConfigureAwait(false);
        await LocalStorageService.SetItemAsync("acToDate", ToDate).ConfigureAwait(false);

        await GetTrialBalanceListAsync().ConfigureAwait(false);

        TrialBalanceGrid?.ShowSpinner = false;
    }
    /// <summary>
    /// A dropdown change, including the Clearable reset, triggers a refetch with the new office.
    /// </summary>
    private async Task OnOfficeChangedAsync(short officeId)
    {
        OfficeId = officeId;

        await GetTrialBalanceListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Runs on both check and uncheck. It moves the start date back to the start of the fiscal year
    /// that contains FromDate, keeps ToDate, and routes through OnDateRangeChangedAsync so the new
    /// start is also saved.
    /// </summary>
    private async Task OnOpeningCheckedChangedAsync(bool isChecked)
    {

        IsOpening = isChecked;
        var dateRange = new CYRODEXDateRange();


        // FromDate must be a parseable Nepali date string; there is no catch in this handler.
        var fromDate = NepDate.NepaliDate.Parse(FromDate);

        fromDate = fromDate.FiscalYearStartDate(0);



        dateRange.FromDate = fromDate.ToString();
        dateRange.ToDate = ToDate;

        await OnDateRangeChangedAsync(dateRange).ConfigureAwait(false);
    }


    #endregion

    /// <summary>
    /// Sequence numbers are fixed per source position so the diffing can match frames between
    /// renders. Each number must stay unique and constant for its position in the code.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-2 flex-wrap flex-column flex-md-row align-items-md-center");

        builder.OpenElement(7, "div");
        builder.OpenComponent<DynamicActions>(8);
        builder.AddComponentParameter(9, "Actions", SubMenu?.Actions);
        // Enabling and clicking are delegated to ActionService, which receives this component plus
        // the action's Method or Function name.
        builder.AddComponentParameter(10, "IsActionDisable", new Func<DtoForActions, bool>(action => ActionService.DisableBtn(this, action?.Method)));
        builder.AddComponentParameter(11, "OnActionClicked", EventCallback.Factory.Create<DtoForActions>(this, action => ActionService.HandleActionClick(this, action?.Function)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n            ");

        builder.OpenElement(13, "div");
        builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(14);
        builder.AddComponentParameter(15, "Label", "Office");
        builder.AddComponentParameter(16, "Placeholder", "Office");
        builder.AddComponentParameter(17, "FloatingLabel", true);
        builder.AddComponentParameter(18, "EnableFilter", true);
        // The dropdown works on office ids as values and office names as display text.
        builder.AddComponentParameter(19, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
        builder.AddComponentParameter(20, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
        builder.AddComponentParameter(21, "SelectedValue", OfficeId);
        builder.AddComponentParameter(22, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
        builder.AddComponentParameter(23, "Clearable", true);
        builder.AddComponentParameter(24, "DataSource", (IEnumerable<DtoForUserOffice>)UserOffices);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n            ");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "d-flex gap-1");
        // Nepal tenants get the Nepali range picker. All others, including tenants with no loaded
        // profile, get two native date inputs.
        if (AuthResponse?.TenantOfficesProfile?.CountryId == (int)Countries.Nepal)
        {
            builder.OpenComponent<CYRODEXDateRangePicker>(28);
            builder.AddComponentParameter(29, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
            builder.AddComponentParameter(30, "Width", "400px");
            builder.AddComponentParameter(31, "MobileWidth", "100%");
            // Receives the current strings, so a saved range appears preselected.
            builder.AddComponentParameter(32, "FromDate", FromDate);
            builder.AddComponentParameter(33, "ToDate", ToDate);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "flex-grow-1");
            builder.OpenElement(36, "input");
            builder.AddAttribute(37, "type", "date");
            builder.AddAttribute(38, "class", "form-control form-control-sm");
            builder.AddAttribute(39, "value", BindConverter.FormatValue(FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Parses the input's yyyy-MM-dd value into FromEnglishDate using the invariant
            // culture. No fetch is started here.
            builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => FromEnglishDate = value, FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Tells the renderer that the onchange handler updates the value attribute, so the
            // diff does not overwrite what the user typed.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n                    ");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "flex-grow-1");
            builder.OpenElement(44, "input");
            builder.AddAttribute(45, "type", "date");
            builder.AddAttribute(46, "class", "form-control form-control-sm");
            builder.AddAttribute(47, "value", BindConverter.FormatValue(ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(48, "onchange", EventCallback.Factory.CreateBinder(this, value => ToEnglishDate = value, ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(49, "\n            ");

        builder.OpenElement(50, "div");
        builder.OpenComponent<ScomsCheckbox>(51);
        builder.AddComponentParameter(52, "Checked", IsOpening);
        // Checking or unchecking starts OnOpeningCheckedChangedAsync and, through it, a refetch.
        builder.AddComponentParameter(53, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnOpeningCheckedChangedAsync));
        builder.AddComponentParameter(54, "Label", "Opening");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(55, "\n            <div class=\"mx-auto\"></div>\n            ");

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "d-flex gap-1");
        builder.OpenElement(58, "div");
        builder.OpenComponent<ScomsTextBox>(59);
        builder.AddComponentParameter(60, "FloatingLabel", true);
        builder.AddComponentParameter(61, "Label", "Search");
        builder.AddComponentParameter(62, "Placeholder", "Search");
        // Search is handed straight to the grid through the captured reference, which is null
        // while the spinner is showing.
        builder.AddComponentParameter(63, "OnInput", EventCallback.Factory.Create<string>(this, searchText => TrialBalanceGrid.Search(searchText)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Because the grid is removed while loading, its internal state such as sorting and search
        // is recreated with each new instance.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(64);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<RepTrialBalanceDto>>(65);
            builder.AddComponentParameter(66, "DataSource", (IEnumerable<RepTrialBalanceDto>)TrialBalanceList);
            builder.AddComponentParameter(67, "MaxHeight", "60vh");
            builder.AddComponentParameter(68, "EnableSorting", true);
            builder.AddAttribute(69, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(70);
                gridBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(72);
                    columnsBuilder.AddComponentParameter(73, "Field", "Code");
                    columnsBuilder.AddComponentParameter(74, "Heading", "Code");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(75, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(76);
                    columnsBuilder.AddComponentParameter(77, "Field", "MainLedger");
                    columnsBuilder.AddComponentParameter(78, "Heading", "Main Ledger");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(79, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(80);
                    columnsBuilder.AddComponentParameter(81, "Field", "SubLedger");
                    columnsBuilder.AddComponentParameter(82, "Heading", "Sub Ledger");
                    // Puts a Total label in the Sub Ledger footer cell, next to the totals of the
                    // numeric columns.
                    columnsBuilder.AddAttribute(83, "AggregateTemplate", (RenderFragment<decimal>)(context => aggregateBuilder =>
                    {
                        aggregateBuilder.AddMarkupContent(84, "<span>Total</span>");
                    }));
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(85, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(86);
                    // The four amount columns have aggregates enabled; their footer values come
                    // from the grid itself.
                    columnsBuilder.AddComponentParameter(87, "ShowAggregate", true);
                    columnsBuilder.AddComponentParameter(88, "Field", "Opening");
                    columnsBuilder.AddComponentParameter(89, "Heading", "Opening");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(90, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(91);
                    columnsBuilder.AddComponentParameter(92, "ShowAggregate", true);
                    columnsBuilder.AddComponentParameter(93, "Field", "DrAmount");
                    columnsBuilder.AddComponentParameter(94, "Heading", "Dr. Amount");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(95, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(96);
                    columnsBuilder.AddComponentParameter(97, "ShowAggregate", true);
                    columnsBuilder.AddComponentParameter(98, "Field", "CrAmount");
                    columnsBuilder.AddComponentParameter(99, "Heading", "Cr. Amount");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(100, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(101);
                    columnsBuilder.AddComponentParameter(102, "ShowAggregate", true);
                    columnsBuilder.AddComponentParameter(103, "Field", "Closing");
                    columnsBuilder.AddComponentParameter(104, "Heading", "Closing");
                    columnsBuilder.CloseComponent();
                    columnsBuilder.AddMarkupContent(105, "\n            ");

                    columnsBuilder.OpenComponent<GridColumn>(106);
                    columnsBuilder.AddComponentParameter(107, "Heading", "Action");
                    // Each row's context is cast back to the report DTO. The button appears only
                    // when the sub-menu grants View permission.
                    columnsBuilder.AddAttribute(108, "Template", (RenderFragment<object>)(context => actionBuilder =>
                    {
                        var report = context as RepTrialBalanceDto;

                        if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) == true)
                        {
                            actionBuilder.OpenComponent<ScomsButton>(109);
                            actionBuilder.AddComponentParameter(110, "Title", "Sub Ledgers");
                            // Each row's lambda captures that row's AccountId, so clicking opens
                            // the dialog for that account.
                            actionBuilder.AddComponentParameter(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLedgerDialog(report.AccountId)));
                            actionBuilder.AddComponentParameter(112, "ButtonClass", "border-0 p-0 m-0 brand-color");
                            actionBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(iconBuilder =>
                            {
                                iconBuilder.AddMarkupContent(114, "<i class=\"fa fa-file\"></i>");
                            }));
                            actionBuilder.CloseComponent();
                        }
                    }));
                    columnsBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // Stores the grid instance after each render of the grid; the search box and
            // OnDateRangeChangedAsync use it.
            builder.AddComponentReferenceCapture(115, value =>
            {
                TrialBalanceGrid = (ScomsGridView<RepTrialBalanceDto>)value;
            });
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(116);
        builder.AddComponentParameter(117, "ShowDialog", ShowLedgerDialog);
        builder.AddComponentParameter(118, "ShowFooter", false);
        builder.AddComponentParameter(119, "Width", "800px");
        // Closing only hides the dialog; AccountId keeps its last value.
        builder.AddComponentParameter(120, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowLedgerDialog = false));
        builder.AddAttribute(121, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(122, "Sub Ledger");
        }));
        builder.AddAttribute(123, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<SubLedgerComponent>(124);

            var applicationUrl = MenuService.GetApplicationUrl("accounting");
            // Drops the first character of the resolved URL, matching OnInitializedAsync, which
            // adds a leading slash to ApplicationUrl. For example, "/x" becomes "x".
            dialogBuilder.AddComponentParameter(125, "ApplicationUrl", applicationUrl.Substring(1, applicationUrl.Length - 1));

            var menuUrl = MenuService.GetMainMenuUrl("accounting", "accountingReports");
            // The main menu URL is trimmed the same way before it is passed as MenuUrl.
            dialogBuilder.AddComponentParameter(126, "MenuUrl", menuUrl.Substring(1, menuUrl.Length - 1));

            dialogBuilder.AddComponentParameter(127, "SubMenuId", MenuService.GetSubMenuIdFromKey("accounting", "accountingReports", "subLedgerComponent"));
            // Cast to a nullable int to match the child's parameter type. Without the cast, the
            // parameter type would not match at render time.
            dialogBuilder.AddComponentParameter(128, "AccountId", (int?)AccountId);
            // Locks the sub ledger view to the account chosen from the clicked row.
            dialogBuilder.AddComponentParameter(129, "DisableAccountSelectionDropDown", true);
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

}
