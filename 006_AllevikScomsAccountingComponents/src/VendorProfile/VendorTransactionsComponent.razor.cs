/*
 * Shows one account's transactions in a Blazor component whose view switches between ledger,
 * summary, sales, purchase and performa grids, picked from a dropdown. The selected
 * VendorTransactionType drives everything: RefreshTransactionsAsync fetches only that type's data,
 * BuildRenderTree draws only that type's grid and captures a reference to it, and export, search
 * and the export-button check each pick the same grid through parallel switches. FromDate and
 * ToDate start as the current fiscal year and change through the date picker, and every change
 * refetches. A separate dialog loads a balance-confirmation HTML template, shows its body and
 * sends the confirmation from its primary button.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.Shared.Trade.Dtos.Products.Reports;
using CYRODEX.UI.Components.Interface;
using System.Text.RegularExpressions;

namespace Allevik.Scoms.Accounting.Components.VendorProfile;

public class VendorTransactionsComponent : ComponentBase
{
    [Inject]
    public IPdfGenerationService PdfGenerationService { get; set; }
    [Inject]
    public IFiscalYearService FiscalYearService { get; set; }
    [Inject]
    public IBalanceConfirmationClient BalanceConfirmationClient { get; set; }
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public IVendorTransactionsClient VendorTransactionsClient { get; set; }
    [Inject]
    public IReportClient ReportClient { get; set; }
    [Inject]
    public ISalesClient SalesClient { get; set; }
    [Inject]
    public IPurchaseClient PurchaseClient { get; set; }
    [Inject]
    public IPerformaClient PerformaClient { get; set; }
    [Inject]
    public IExportService ExportService { get; set; }
    [Inject]
    public IToastService ToastService { get; set; }
    /// <summary>
    /// Account id sent to every fetch, to the PDF and balance-confirmation requests, and used as
    /// AccountId in the sales, purchase and performa filters.
    /// </summary>
    [Parameter]
    public int VendorId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter]
    public string MenuUrl { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public CustomerTypes CustomerType { get; set; }
    /// <summary>
    /// When true, the header shows a single refresh button instead of menu-driven actions, and
    /// CanExportPdf grants PDF buttons regardless of menu permissions.
    /// </summary>
    [Parameter]
    public bool StaticActions { get; set; } = false;
    /// <summary>
    /// Passed unchanged to whichever grid is rendered, so all five views share one height.
    /// </summary>
    [Parameter]
    public string Height { get; set; } = $"395px";
    private DtoForSubMenus SubMenu { get; set; }
    /// <summary>
    /// Starts on Ledger, so the first load in OnInitializedAsync fetches sub-ledger rows and the
    /// dropdown opens on Ledger.
    /// </summary>
    private VendorTransactionType VendorTransactionType { get; set; } = VendorTransactionType.Ledger;
    private IEnumerable<DtoForTransactionSummaryGrid> TransactionSummary { get; set; }
    /// <summary>
    /// Each grid reference below is filled only by AddComponentReferenceCapture when that grid is
    /// rendered, so it stays null until its type has been shown once; every use goes through ?. for
    /// that reason.
    /// </summary>
    private ScomsGridView<DtoForTransactionSummaryGrid> TransactionSummaryGridView { get; set; }
    private bool ShowSpinner { get; set; } = false;
    private List<RepSubLedgerDto> SubLedgers { get; set; }
    /// <summary>
    /// Dates are kept as the strings the fiscal-year service and the date picker supply, and are
    /// passed to the clients unparsed.
    /// </summary>
    private string FromDate { get; set; }
    private string ToDate { get; set; }
    private ScomsGridView<RepSubLedgerDto> SubLedgersGridView { get; set; }
    /// <summary>
    /// Read from local storage during initialisation; supplies the organisation type for the
    /// dropdown and sales filter and the staff id for balance-confirmation requests.
    /// </summary>
    private DtosForOrgnAuthResponse AuthResponse { get; set; }
    public IEnumerable<DtoForSalesMaster> SalesMasters { get; set; }
    public ScomsGridView<DtoForSalesMaster> SalesMasterGridView { get; set; }
    public ScomsGridView<DtoForPurchaseMaster> PurchaseMasterGridView { get; set; }
    public ScomsGridView<DtoForPerformaMaster> PerformaMasterGridView { get; set; }
    public IEnumerable<DtoForPerformaMaster> PerformaMasters { get; set; }
    public List<DtoForPurchaseMaster> PurchaseMasters { get; set; }

    public bool ShowPdfSpinner { get; set; } = false;
    public bool ShowBalanceConfirmationPdfSpinner { get; set; } = false;
    public string Template { get; set; }
    /// <summary>
    /// Starts as an empty object so the dialog has something before the first fetch; replaced by
    /// the client's response in GenerateBalanceConfirmationAsync.
    /// </summary>
    public DtoForBalanceConfirmation BalanceConfirmation { get; set; } = new DtoForBalanceConfirmation { };
    public bool ShowBalanceConfirmation { get; set; } = false;
    /// <summary>
    /// Set to "Send" when the dialog opens and switched to "Sending..." while a send is in flight.
    /// </summary>
    public string ConfirmationPrimaryBtnText { get; set; }
    public bool DisableConfirmationPrimaryBtn { get; set; }

    /// <summary>
    /// Loads the menu, the stored auth info and the fiscal year before the first fetch, because
    /// RefreshTransactionsAsync reads all three. Any failure shows a toast instead of escaping, and
    /// the spinner is cleared either way.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // SubMenu supplies the actions drawn by DynamicActions and the permissions checked by
            // CanExportPdf; both routes get a leading slash here.
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + this.MenuUrl, SubMenuId);

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>($"orgnInfo");

            // With no current fiscal year, both dates stay null and the first ledger fetch is sent
            // with null dates.
            var currentFiscalYear = await FiscalYearService.GetCurrentFiscalYear();
            FromDate = currentFiscalYear?.FiscalYearStartDate;
            ToDate = currentFiscalYear?.FiscalYearEndDate;

            // RefreshTransactionsAsync also clears ShowSpinner in its own finally, so the outer
            // finally only repeats that for the case where an earlier step threw.
            await RefreshTransactionsAsync();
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
    /// Fetches only the collection for the current type; the other collections keep whatever they
    /// held, and are refetched when their type is picked again. PurchaseSale has no case, so
    /// nothing is fetched for it.
    /// </summary>
    private async Task RefreshTransactionsAsync()
    {
        try
        {
            ShowSpinner = true;
            // Summary ignores the date range (and the date picker is hidden for it), while the
            // other four cases pass FromDate and ToDate.
            switch (VendorTransactionType)
            {
                case VendorTransactionType.Summary:
                    // Summary and Ledger pass ScomsConfig.OfficeId, whereas the sales, purchase
                    // and performa filters below pass ScomsConfig.VOfficeId.
                    TransactionSummary = await VendorTransactionsClient.GetVendorTransactions(VendorId, CustomerType, (int)ScomsConfig.OfficeId);
                    break;
                case VendorTransactionType.Ledger:
                    SubLedgers = await ReportClient.GetSubLedgerReportsAsync(VendorId, FromDate, ToDate, (int)ScomsConfig.OfficeId);
                    break;
                case VendorTransactionType.Sales:
                    SalesMasters = await SalesClient.GetSalesMastersAsync(new SalesFilter { FromDate = FromDate, ToDate = ToDate, OfficeId = (int)ScomsConfig.VOfficeId, OrgnTypes = (OrgnTypes)AuthResponse?.TenantOfficesProfile?.OrgnType, AccountId = VendorId, PageNumber = 0, PageSize = 0 });
                    break;
                case VendorTransactionType.Purchase:
                    PurchaseMasters = await PurchaseClient.GetPurchaseMasterAsync(new PurchaseFilter { FromDate = FromDate, ToDate = ToDate, OfficeId = (int)ScomsConfig.VOfficeId, AccountId = VendorId, PageNumber = 0, PageSize = 0 });
                    break;
                case VendorTransactionType.Performa:
                    PerformaMasters = await PerformaClient.GetPerformaMastersAsync(new PerformaFilter { FromDate = FromDate, ToDate = ToDate, OfficeId = (int)ScomsConfig.VOfficeId, AccountId = VendorId, PageNumber = 0, PageSize = 0 });
                    break;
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
            StateHasChanged();
        }
    }

    /// <summary>
    /// Returns the visible rows and column headings of the current grid for both export formats. If
    /// that grid has not been rendered yet, both values are null; PurchaseSale throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        List<object> data = VendorTransactionType switch
        {
            VendorTransactionType.Ledger => SubLedgersGridView?.GetVisibleData(),
            VendorTransactionType.Summary => TransactionSummaryGridView?.GetVisibleData(),
            VendorTransactionType.Sales => SalesMasterGridView?.GetVisibleData(),
            VendorTransactionType.Purchase => PurchaseMasterGridView?.GetVisibleData(),
            VendorTransactionType.Performa => PerformaMasterGridView?.GetVisibleData(),
            _ => throw new ArgumentOutOfRangeException(nameof(VendorTransactionType))
        };

        // Headings only are exported, in the grid's visible-column order, so they line up with the
        // rows returned above.
        List<string> columns = VendorTransactionType switch
        {
            VendorTransactionType.Ledger => SubLedgersGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList(),
            VendorTransactionType.Summary => TransactionSummaryGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList(),
            VendorTransactionType.Sales => SalesMasterGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList(),
            VendorTransactionType.Purchase => PurchaseMasterGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList(),
            VendorTransactionType.Performa => PerformaMasterGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList(),
            _ => throw new ArgumentOutOfRangeException(nameof(VendorTransactionType))
        };

        return (columns, data);
    }

    /// <summary>
    /// PrepareExportData runs before the note switch, so an unhandled type throws
    /// ArgumentOutOfRangeException from there before the note switch, which has no default arm, is
    /// reached.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        // The note is a human-readable title, while ExportToExcelAsync uses the same five types
        // with spaceless file names.
        var note = VendorTransactionType switch
        {
            VendorTransactionType.Ledger => "Vendor Ledger",
            VendorTransactionType.Summary => "Vendor Transactions",
            VendorTransactionType.Sales => "Vendor Sales",
            VendorTransactionType.Purchase => "Vendor Purchase",
            VendorTransactionType.Performa => "Vendor Performa"
        };

        await ExportService.ExportToPdfAsync(columns: columns, data: data, note: note);
    }

    private async Task ExportToExcelAsync()
    {
        // This switch has no default arm, so an unlisted value such as PurchaseSale raises
        // SwitchExpressionException here before PrepareExportData is called.
        string fileName = VendorTransactionType switch
        {
            VendorTransactionType.Ledger => "VendorLedger",
            VendorTransactionType.Summary => "VendorTransactions",
            VendorTransactionType.Sales => "VendorSales",
            VendorTransactionType.Purchase => "VendorPurchase",
            VendorTransactionType.Performa => "VendorPerforma"
        };

        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync(columns, data, fileName);
    }

    /// <summary>
    /// Disables export only when the current grid exists and has no visible rows. Example: an empty
    /// list gives Count 0, and 0 &lt;= 0 is true, so it is disabled; a grid never rendered gives
    /// null, and null &lt;= 0 is false, so it stays enabled.
    /// </summary>
    private bool DisableExportBtn()
    {
        return VendorTransactionType switch
        {
            VendorTransactionType.Ledger => SubLedgersGridView?.GetVisibleData()?.Count <= 0,
            VendorTransactionType.Summary => TransactionSummaryGridView?.GetVisibleData()?.Count <= 0,
            VendorTransactionType.Sales => SalesMasterGridView?.GetVisibleData()?.Count <= 0,
            VendorTransactionType.Purchase => PurchaseMasterGridView?.GetVisibleData()?.Count <= 0,
            VendorTransactionType.Performa => PerformaMasterGridView?.GetVisibleData()?.Count <= 0,
            _ => throw new ArgumentOutOfRangeException(nameof(VendorTransactionType))
        };
    }

    /// <summary>
    /// The picker's range replaces both dates at once and triggers an immediate refetch of the
    /// current type.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshTransactionsAsync();
    }
    /// <summary>
    /// Changing the type refetches even if that type's data was loaded before, so a view never
    /// shows data older than its last selection.
    /// </summary>
    private async Task TransactionTypeChangedAsync(VendorTransactionType transactionType)
    {
        VendorTransactionType = transactionType;
        await RefreshTransactionsAsync();
    }

    /// <summary>
    /// Search text is pushed only to the grid now shown; a grid rendered later is not searched with
    /// an earlier value by this method until the next input.
    /// </summary>
    private void GridViewSearch(string searchValue)
    {
        switch (VendorTransactionType)
        {
            case VendorTransactionType.Ledger:
                SubLedgersGridView?.Search(searchValue);
                break;
            case VendorTransactionType.Summary:
                TransactionSummaryGridView?.Search(searchValue);
                break;
            case VendorTransactionType.Sales:
                SalesMasterGridView?.Search(searchValue);
                break;
            case VendorTransactionType.Purchase:
                PurchaseMasterGridView?.Search(searchValue);
                break;
            case VendorTransactionType.Performa:
                PerformaMasterGridView?.Search(searchValue);
                break;
        }
    }
    /// <summary>
    /// The filtering compares enum names as strings, and the dropdown parses them back with
    /// Enum.Parse. Renaming an enum member therefore changes both the list and the lookup.
    /// Corporate offices never see Sales, Purchase or Performa, and other offices never see
    /// Summary. Ledger, the default, appears for both. Neither sees PurchaseSale, which no view draws.
    /// </summary>
    private IEnumerable<string> GetTransactionTypes()
    {
        // A null AuthResponse or profile makes this comparison false, so such a user gets the
        // non-corporate list.
        if (AuthResponse?.TenantOfficesProfile?.OrgnType == OrgnTypes.Corporate)
        {
            return Enum.GetNames(typeof(VendorTransactionType)).Where(x => x != VendorTransactionType.Sales.ToString() && x != VendorTransactionType.Performa.ToString() && x != VendorTransactionType.Purchase.ToString() && x != VendorTransactionType.PurchaseSale.ToString());
        }
        return Enum.GetNames(typeof(VendorTransactionType)).Where(x => x != VendorTransactionType.Summary.ToString() && x != VendorTransactionType.PurchaseSale.ToString());
    }
    /// <summary>
    /// Rows whose Ref equals the REV name get the light red background, all others white; the
    /// comparison is exact and case-sensitive.
    /// </summary>
    private static string SetSalesGridRowColor(DtoForSalesMaster sales)
    {
        return sales.Ref == RefType.REV.ToString() ? "#FFEBEB" : "#fff";
    }

    /// <summary>
    /// Same colouring rule as sales, keyed on the EXP reference name instead.
    /// </summary>
    private static string SetPurchaseGridRowColor(DtoForPurchaseMaster purchaseMaster)
    {
        return purchaseMaster.Ref == RefType.EXP.ToString() ? "#FFEBEB" : "#fff";
    }

    /// <summary>
    /// The flag drops only after the PDF service completes; while awaiting, the render tree shows
    /// the centred "Exporting to PDF..." spinner above the card.
    /// </summary>
    private async Task VoucherExportToPdfAsync(int ledgerMasterId)
    {
        ShowPdfSpinner = true;
        await PdfGenerationService.GenerateVoucherPdfAsync(ledgerMasterId);
        ShowPdfSpinner = false;
    }

    private async Task PerformaExportToPdfAsync(int performaId)
    {
        ShowPdfSpinner = true;
        // Performa and sales PDFs pass an empty second argument, while the voucher PDF takes only
        // the id.
        await PdfGenerationService.GeneratePerformaInvoicePdfAsync(performaId, string.Empty);
        ShowPdfSpinner = false;
    }

    private async Task SalesExportToPdfAsync(int salesId)
    {
        ShowPdfSpinner = true;
        await PdfGenerationService.GenerateSalesInvoicePdfAsync(salesId, string.Empty);
        ShowPdfSpinner = false;
    }

    /// <summary>
    /// Opens the dialog at once with a spinner and a fresh, enabled "Send" button, then fetches the
    /// confirmation with WithTemplate set so the response carries HTML. Dates come from the current
    /// fiscal year, not from the date picker.
    /// </summary>
    private async Task GenerateBalanceConfirmationAsync()
    {
        try
        {
            ShowBalanceConfirmation = true;
            ShowBalanceConfirmationPdfSpinner = true;
            this.ConfirmationPrimaryBtnText = "Send";
            this.DisableConfirmationPrimaryBtn = false;
            var fiscalYear = await FiscalYearService.GetCurrentFiscalYear();
            var request = new BalanceConfirmationRequest 
            { 
                AccountId = VendorId,
                FromDate = fiscalYear?.FiscalYearStartDate,
                ToDate = fiscalYear?.FiscalYearEndDate,
                StaffId = (int)AuthResponse?.EmployeeInfo?.StaffId,
                OfficeId = ScomsConfig.VOfficeId,
                WithTemplate = true
            };
            // Only the body part of the returned HTML is kept for display, because the dialog
            // injects it inside its own markup.
            BalanceConfirmation = await BalanceConfirmationClient.GetBalanceConfirmationAsync(request);
            Template = ExtractBodyContent(BalanceConfirmation?.HtmlTemplate);
            // The first redraw shows the template; the finally block redraws again after the
            // spinner flag is cleared, including after a failure.
            StateHasChanged();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowBalanceConfirmationPdfSpinner = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Handles the dialog's close callback: false simply hides the dialog, true sends the
    /// confirmation. On a failed response the dialog stays open with an error toast, and the button
    /// is restored to "Send" in every case.
    /// </summary>
    private async Task SubmitBalanceConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowBalanceConfirmation = false;
            return;
        }

        try
        {
            this.DisableConfirmationPrimaryBtn = true;
            this.ConfirmationPrimaryBtnText = "Sending...";
            var fiscalYear = await FiscalYearService.GetCurrentFiscalYear();
            // This request is built like the one in GenerateBalanceConfirmationAsync but without
            // WithTemplate, so the send call gets no template flag.
            var request = new BalanceConfirmationRequest 
            { 
                AccountId = VendorId,
                FromDate = fiscalYear?.FiscalYearStartDate,
                ToDate = fiscalYear?.FiscalYearEndDate,
                StaffId = (int)AuthResponse?.EmployeeInfo?.StaffId,
                OfficeId = ScomsConfig.VOfficeId
            };
            var response = await BalanceConfirmationClient.SendBalanceConfirmationAsync(request);

            // Only a successful response closes the dialog, letting the user retry after an error.
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Balance confirmation sent successfully");
                ShowBalanceConfirmation = false;
            }
            else
            {
                ToastService.ShowError(response.Message);
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            this.DisableConfirmationPrimaryBtn = false;
            this.ConfirmationPrimaryBtnText = "Send";
        }
    }

    /// <summary>
    /// Returns the text between the first &lt;body ...&gt; and the next &lt;/body&gt;, trimmed.
    /// Singleline lets the lazy match span lines and IgnoreCase accepts &lt;BODY&gt;. Example:
    /// "&lt;html&gt;&lt;BODY class='a'&gt; Hi &lt;/body&gt;&lt;/html&gt;" gives "Hi"; HTML without
    /// a body element gives an empty string.
    /// </summary>
    private static string ExtractBodyContent(string html)
    {
        var match = Regex.Match(html, @"<body[^>]*>(.*?)<\/body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        return match.Success ? match.Groups[1].Value.Trim() : string.Empty;
    }

    /// <summary>
    /// Builds the card header (actions, date range, type dropdown, search), then either the loading
    /// spinner or the grid for the current type, then the always-present balance dialog. Sequence
    /// numbers must stay fixed per position for Blazor's diffing; helpers consume consecutive
    /// numbers from the value they are given.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "card-header py-1 px-2");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex gap-1 flex-column flex-md-row");

        builder.OpenElement(9, "div");
        // Static mode offers only a refresh; otherwise the submenu's actions are drawn and their
        // clicks and disabled state are delegated to ActionService with this component and the
        // action's Function or Method name.
        if (StaticActions)
        {
            builder.OpenComponent<ScomsButton>(10);
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshTransactionsAsync));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(13, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<DynamicActions>(14);
            builder.AddComponentParameter(15, "Actions", SubMenu?.Actions);
            builder.AddComponentParameter(16, "OnActionClicked", EventCallback.Factory.Create<DtoForActions>(this, new Action<DtoForActions>(action => ActionService.HandleActionClick(this, action?.Function))));
            builder.AddComponentParameter(17, "IsActionDisable", new Func<DtoForActions, bool>(action => ActionService.DisableBtn(this, action?.Method)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // Summary takes no dates, so the picker is removed from the tree for it.
        if (VendorTransactionType != VendorTransactionType.Summary)
        {
            builder.OpenElement(18, "div");
            builder.OpenComponent<CYRODEXDateRangePicker>(19);
            builder.AddComponentParameter(20, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
            builder.AddComponentParameter(21, "Width", "400px");
            builder.AddComponentParameter(22, "MobileWidth", "100%");
            builder.AddComponentParameter(23, "FromDate", FromDate);
            builder.AddComponentParameter(24, "ToDate", ToDate);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // This empty auto-margin block pushes the dropdown and search box to the far end of the
        // flex row.
        builder.AddMarkupContent(25, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(26, "div");
        builder.OpenComponent<ScomsDropdownList<VendorTransactionType, string>>(27);
        builder.AddComponentParameter(28, "EnableFilter", true);
        builder.AddComponentParameter(29, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(30, "SelectedValue", VendorTransactionType);
        builder.AddComponentParameter(31, "SelectedValueChanged", EventCallback.Factory.Create<VendorTransactionType>(this, TransactionTypeChangedAsync));
        // The dropdown lists enum names as strings, turns each back into the enum through
        // Enum.Parse for its value, and shows the enum's description as its text.
        builder.AddComponentParameter(32, "DataSource", GetTransactionTypes());
        builder.AddComponentParameter(33, "GetItemValue", new Func<string, VendorTransactionType>(item => Enum.Parse<VendorTransactionType>(item)));
        builder.AddComponentParameter(34, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<VendorTransactionType>(item))));
        builder.AddComponentParameter(35, "Placeholder", "Transaction Type");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(37, "div");
        builder.OpenComponent<ScomsTextBox>(38);
        builder.AddComponentParameter(39, "OnInput", EventCallback.Factory.Create<string>(this, GridViewSearch));
        builder.AddComponentParameter(40, "Placeholder", "Search...");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While loading, no grid is rendered at all, so the chosen grid is rebuilt and its
        // reference captured again once the fetch finishes.
        if (ShowSpinner)
        {
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "my-2");
            builder.OpenComponent<ScomsSpinner>(43);
            builder.AddComponentParameter(44, "Label", "Loading Transactions...");
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (VendorTransactionType == VendorTransactionType.Summary)
        {
            builder.OpenComponent<ScomsGridView<DtoForTransactionSummaryGrid>>(45);
            builder.AddComponentParameter(46, "DataSource", TransactionSummary);
            builder.AddComponentParameter(47, "Height", Height);
            builder.AddComponentParameter(48, "EnableSorting", true);
            // Each RenderColumn call uses sequence, +1 and +2, so column sequences step by 4 (52,
            // 56, 60 …) to keep them unique.
            builder.AddAttribute(49, "ChildContent", RenderGridColumns(50, columns =>
            {
                RenderColumn(columns, 52, "Date", "TransactionDate");
                RenderColumn(columns, 56, "Transaction Type", "TransactionType");
                RenderColumn(columns, 60, "Transaction By", "TransactionByName");
                RenderColumn(columns, 64, "Dr. Amount", "DebitAmount");
                RenderColumn(columns, 68, "Cr. Amount", "CreditAmount");
                RenderColumn(columns, 72, "Remarks", "Remarks");
            }));
            builder.AddComponentReferenceCapture(75, value => TransactionSummaryGridView = (ScomsGridView<DtoForTransactionSummaryGrid>)value);
            builder.CloseComponent();
        }
        else if (VendorTransactionType == VendorTransactionType.Ledger)
        {
            builder.OpenComponent<ScomsGridView<RepSubLedgerDto>>(76);
            builder.AddComponentParameter(77, "DataSource", SubLedgers);
            builder.AddComponentParameter(78, "Height", Height);
            builder.AddComponentParameter(79, "EnableSorting", true);
            builder.AddAttribute(80, "ChildContent", RenderGridColumns(81, columns =>
            {
                RenderColumn(columns, 83, "Voucher No.", "Vno");
                RenderColumn(columns, 87, "Date", "SaveDate");
                RenderColumn(columns, 91, "Narration", "Narration");
                RenderColumn(columns, 95, "Particulars", "Particulars");

                // The debit and credit columns are written out by hand because they carry a footer
                // aggregate that RenderColumn cannot add.
                columns.OpenComponent<GridColumn>(99);
                columns.AddComponentParameter(100, "Field", "DrAmount");
                columns.AddComponentParameter(101, "Heading", "Dr. Amount");
                // The footer ignores the decimal the grid supplies and sums the whole fetched
                // SubLedgers list, formatted with N2; for example, debits of 100.5 and 20 show as
                // 120.50. A null list yields null content, so nothing is shown.
                columns.AddAttribute(102, "AggregateTemplate", (RenderFragment<decimal>)(_ => aggregate =>
                {
                    aggregate.OpenElement(103, "span");
                    aggregate.AddContent(104, SubLedgers?.Sum(x => x.DrAmount).ToString("N2"));
                    aggregate.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(106);
                columns.AddComponentParameter(107, "Field", "CrAmount");
                columns.AddComponentParameter(108, "Heading", "Cr. Amount");
                columns.AddAttribute(109, "AggregateTemplate", (RenderFragment<decimal>)(_ => aggregate =>
                {
                    aggregate.OpenElement(110, "span");
                    aggregate.AddContent(111, SubLedgers?.Sum(x => x.CrAmount).ToString("N2"));
                    aggregate.CloseElement();
                }));
                columns.CloseComponent();

                // RenderActionColumn uses 113 to 116, and RenderLedgerActions places its PDF
                // button at 117, the next free number.
                RenderActionColumn<RepSubLedgerDto>(columns, 113, RenderLedgerActions);
            }));
            builder.AddComponentReferenceCapture(122, value => SubLedgersGridView = (ScomsGridView<RepSubLedgerDto>)value);
            builder.CloseComponent();
        }
        else if (VendorTransactionType == VendorTransactionType.Purchase)
        {
            builder.OpenComponent<ScomsGridView<DtoForPurchaseMaster>>(123);
            builder.AddComponentParameter(124, "DataSource", PurchaseMasters);
            // Purchase and Sales grids colour rows through the static row-colour functions;
            // Summary, Ledger and Performa rows keep the grid's default.
            builder.AddComponentParameter(125, "SetGridRowColor", new Func<DtoForPurchaseMaster, string>(SetPurchaseGridRowColor));
            builder.AddComponentParameter(126, "Height", Height);
            builder.AddComponentParameter(127, "EnableSorting", true);
            builder.AddAttribute(128, "ChildContent", RenderGridColumns(129, columns =>
            {
                RenderColumn(columns, 131, "Date", "SaveDate");
                RenderColumn(columns, 135, "Bill No.", "PurchaseBillNo");
                RenderColumn(columns, 139, "Ref No.", "RefNo");
                RenderColumn(columns, 143, "Type", "PurchaseType");
                RenderColumn(columns, 147, "Amount", "SubTotal");
                RenderColumn(columns, 151, "Discount", "Discount");
                RenderColumn(columns, 155, "Tax", "Tax");
                RenderColumn(columns, 159, "Net Amount", "NetAmount");
                RenderColumn(columns, 163, "Remarks", "Remarks");
                RenderActionColumn<DtoForPurchaseMaster>(columns, 167, RenderPurchaseActions);
            }));
            builder.AddComponentReferenceCapture(176, value => PurchaseMasterGridView = (ScomsGridView<DtoForPurchaseMaster>)value);
            builder.CloseComponent();
        }
        else if (VendorTransactionType == VendorTransactionType.Performa)
        {
            builder.OpenComponent<ScomsGridView<DtoForPerformaMaster>>(177);
            builder.AddComponentParameter(178, "DataSource", PerformaMasters);
            builder.AddComponentParameter(179, "Height", Height);
            builder.AddComponentParameter(180, "EnableSorting", true);
            builder.AddAttribute(181, "ChildContent", RenderGridColumns(182, columns =>
            {
                RenderColumn(columns, 184, "Ref No.", "RefNo");
                RenderColumn(columns, 188, "Date", "SaveDate");
                RenderColumn(columns, 192, "Total Amt", "SubTotal");
                RenderColumn(columns, 196, "Discount", "Discount");
                RenderColumn(columns, 200, "Taxable Amt", "TaxableAmount");
                RenderColumn(columns, 204, "Non Taxable Amt", "NonTaxableAmount");
                RenderColumn(columns, 208, "Tax", "Tax");
                RenderColumn(columns, 212, "Net Amt", "NetAmount");
                RenderActionColumn<DtoForPerformaMaster>(columns, 216, RenderPerformaActions);
            }));
            builder.AddComponentReferenceCapture(225, value => PerformaMasterGridView = (ScomsGridView<DtoForPerformaMaster>)value);
            builder.CloseComponent();
        }
        else if (VendorTransactionType == VendorTransactionType.Sales)
        {
            builder.OpenComponent<ScomsGridView<DtoForSalesMaster>>(226);
            builder.AddComponentParameter(227, "DataSource", SalesMasters);
            builder.AddComponentParameter(228, "SetGridRowColor", new Func<DtoForSalesMaster, string>(SetSalesGridRowColor));
            builder.AddComponentParameter(229, "Height", Height);
            builder.AddComponentParameter(230, "EnableSorting", true);
            builder.AddAttribute(231, "ChildContent", RenderGridColumns(232, columns =>
            {
                RenderColumn(columns, 234, "Ref No.", "RefNo");
                RenderColumn(columns, 238, "Date", "SaveDate");
                RenderColumn(columns, 242, "Total Sales", "SubTotal");
                RenderColumn(columns, 246, "Discount", "Discount");
                RenderColumn(columns, 250, "Taxable Sales", "TaxableAmount");
                RenderColumn(columns, 254, "Non Taxable Sales", "NonTaxableAmount");
                RenderColumn(columns, 258, "Tax", "Tax");
                RenderColumn(columns, 262, "Net Amount", "NetAmount");
                RenderColumn(columns, 266, "Pay Type", "SalesType");
                RenderColumn(columns, 270, "Sales By", "CreatedByDisplayName");
                RenderActionColumn<DtoForSalesMaster>(columns, 274, RenderSalesActions);
            }));
            builder.AddComponentReferenceCapture(283, value => SalesMasterGridView = (ScomsGridView<DtoForSalesMaster>)value);
            builder.CloseComponent();
        }

        // The dialog is always in the tree and shown or hidden through ShowDialog, so its state
        // survives between openings; OnClose carries the primary or cancel choice to
        // SubmitBalanceConfirmationAsync.
        builder.OpenComponent<ScomsDialog>(284);
        builder.AddComponentParameter(285, "ShowDialog", ShowBalanceConfirmation);
        builder.AddComponentParameter(286, "Width", "220mm");
        builder.AddComponentParameter(287, "PrimaryButtonText", ConfirmationPrimaryBtnText);
        builder.AddComponentParameter(288, "DisablePrimaryButton", DisableConfirmationPrimaryBtn);
        builder.AddComponentParameter(289, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBalanceConfirmationAsync));
        builder.AddAttribute(290, "Title", (RenderFragment)(title => title.AddMarkupContent(291, "<h4>Balance Confirmation</h4>")));
        builder.AddAttribute(292, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(293, "div");
            content.AddAttribute(294, "style", "max-height: 70vh; overflow-y: auto;");
            if (ShowBalanceConfirmationPdfSpinner)
            {
                content.OpenComponent<ScomsSpinner>(295);
                content.CloseComponent();
            }
            else
            {
                content.OpenElement(296, "div");
                // The template is injected as raw markup, so its HTML tags render rather than
                // appear as text.
                content.AddContent(297, (MarkupString)Template);
                content.CloseElement();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a column-building fragment in a GridColumns component, taking two sequence numbers,
    /// for example 50 and 51 for the summary grid.
    /// </summary>
    private static RenderFragment RenderGridColumns(int sequence, RenderFragment columns)
    {
        return content =>
        {
            content.OpenComponent<GridColumns>(sequence);
            content.AddAttribute(sequence + 1, "ChildContent", columns);
            content.CloseComponent();
        };
    }

    private static void RenderColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a non-exportable "Action" column whose template casts each row to TItem and hands it to
    /// the given renderer; a row of another type reaches the renderer as null. It uses sequence to
    /// sequence+3, leaving sequence+4 for the renderer's button.
    /// </summary>
    private static void RenderActionColumn<TItem>(RenderTreeBuilder builder, int sequence, Action<RenderTreeBuilder, TItem> renderActions) where TItem : class
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", "Action");
        builder.AddComponentParameter(sequence + 2, "Exportable", false);
        builder.AddAttribute(sequence + 3, "Template", (RenderFragment<object>)(context => actions => renderActions(actions, context as TItem)));
        builder.CloseComponent();
    }

    /// <summary>
    /// PDF buttons need the Print permission from the submenu, or static mode, which has no submenu
    /// permissions to check.
    /// </summary>
    private bool CanExportPdf()
    {
        return SubMenu?.OperationPermissions?.Contains(PermissionType.Print) == true || StaticActions;
    }

    private void RenderLedgerActions(RenderTreeBuilder builder, RepSubLedgerDto ledger)
    {
        // Rows whose MasterId is 0 or less get no button, so only rows tied to a voucher can be
        // printed.
        if (CanExportPdf() && ledger.MasterId > 0)
        {
            RenderPdfButton(builder, 117, () => VoucherExportToPdfAsync(ledger.MasterId));
        }
    }

    private void RenderPurchaseActions(RenderTreeBuilder builder, DtoForPurchaseMaster purchaseMaster)
    {
        // The button is shown according to VoucherId, while the voucher PDF is generated from the
        // row's MasterId.
        if (CanExportPdf() && purchaseMaster.VoucherId > 0)
        {
            RenderPdfButton(builder, 171, () => VoucherExportToPdfAsync(purchaseMaster.MasterId));
        }
    }

    private void RenderPerformaActions(RenderTreeBuilder builder, DtoForPerformaMaster performaMaster)
    {
        // Performa and sales rows have no id check; every row gets a button when printing is
        // allowed.
        if (CanExportPdf())
        {
            RenderPdfButton(builder, 220, () => PerformaExportToPdfAsync(performaMaster.MasterId));
        }
    }

    private void RenderSalesActions(RenderTreeBuilder builder, DtoForSalesMaster salesMaster)
    {
        if (CanExportPdf())
        {
            RenderPdfButton(builder, 278, () => SalesExportToPdfAsync(salesMaster.MasterId));
        }
    }

    /// <summary>
    /// Uses sequence to sequence+4 for the button, its handler, class and icon; callers pass the
    /// number right after their action column's reserved four, such as 171 after 167.
    /// </summary>
    private void RenderPdfButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick)
    {
        builder.OpenComponent<ScomsButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(sequence + 2, "ButtonClass", "border-0 p-0 m-0 brand-color");
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(sequence + 4, "<i class=\"fa fa-file-pdf\"></i>")));
        builder.CloseComponent();
    }
}
