/*
 * Shows a day book of student transactions for a chosen Nepali date range, office and transaction
 * type, as a grid or as a bar chart of daily totals. The component renders its markup by hand in
 * BuildRenderTree, so every filter control is wired to a handler that updates one selection field
 * and then calls RefreshDayBookListAsync. That method fetches the rows, applies the type filter
 * and rebuilds the daily totals and the user list the toolbar reads. The captured grid reference,
 * DayBookGridView, is shared by the total badge, the search box, the column chooser and both
 * exports, so those read whatever rows the grid currently shows. A summary dialog nets debit
 * ledgers against credit ledgers over the whole fetched list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using NepDate;
using CYRODEX.Shared.Scoms.Reports;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Chart;
using CYRODEX.Shared.Tenant;
using Allevik.Scoms.Shared.Dtos;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentsAccount;

/// <summary>
/// Blazor component whose whole UI comes from BuildRenderTree; state lives in the public properties
/// below, and handlers change them and then refresh or re-render.
/// </summary>
public class DayBookComponent : ComponentBase
{

    [Inject]
    public IPdfGenerationService PdfGenerationService { get; set; } = default!;

    [Inject]
    public CYRODEX.Client.Interface.General.ITemplateDesignClient TemplateClient { get; set; } = default!;

    [Inject]
    public Allevik.Scoms.Shared.Interface.IPreviewer Previewer { get; set; } = default!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    public Allevik.Scoms.Shared.Interface.IExportService ExportService { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Inject]
    public IAuthService AuthService { get; set; } = default!;

    [Inject]
    public IJSRuntime JSRuntime { get; set; } = default!;

    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// Shared state store used to hand the selected student id to the profile page before
    /// navigating to it.
    /// </summary>
    [Inject]
    public StateContainerService ContainerService { get; set; } = default!;

    [Inject]
    public ITransactionClient TransactionClient { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public IUserOfficeClient OfficeClient { get; set; } = default!;

    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl together select the sub-menu whose actions and
    /// permissions drive the toolbar buttons and the row actions.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; } = default!;

    [Parameter]
    public string MenuUrl { get; set; } = default!;
    /// <summary>
    /// Every row returned for the current date range and office, newest first; the type and user
    /// filters are always reapplied from this list, so it is never narrowed itself.
    /// </summary>
    public List<DtoForDayBook>? DayBookList { get; set; }
    /// <summary>
    /// Rows bound to the grid: DayBookList filtered by transaction type and, when a user is picked,
    /// by user.
    /// </summary>
    public List<DtoForDayBook>? FilteredDayBookList { get; set; }
    /// <summary>
    /// One row per SaveDate with the day's amount stored in CrAmount, which both the graph grid and
    /// the chart read.
    /// </summary>
    public List<DtoForDayBook>? Graph { get; set; }
    /// <summary>
    /// Set by the render tree's reference capture, so it stays null until the first grid or graph
    /// grid has rendered.
    /// </summary>
    public ScomsGridView<DtoForDayBook> DayBookGridView { get; set; } = default!;
    public bool ShowSpinner { get; set; } = false;
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; } = default!;
    public int PageSize { get; set; }
    /// <summary>
    /// UserId to UserName pairs built from the filtered rows, fed to the Filter By dropdown.
    /// </summary>
    public Dictionary<int, string>? Users { get; set; }
    /// <summary>
    /// Zero means no user filter; each refresh resets it to zero.
    /// </summary>
    public int SelectedUserId { get; set; }
    public DtoForSubMenus SubMenu { get; set; } = default!;
    /// <summary>
    /// Starts at today's Nepali date, so the first load covers a single day.
    /// </summary>
    public string SelectedFromDate { get; set; } = NepaliDate.Now.ToString();
    public string SelectedToDate { get; set; } = NepaliDate.Now.ToString();
    /// <summary>
    /// The selected transaction type; its default, CashReceipt, makes the first load use the day
    /// book endpoint rather than the intimation one.
    /// </summary>
    public Allevik.Scoms.Shared.Enums.Ref Ref { get; set; } = Allevik.Scoms.Shared.Enums.Ref.CashReceipt;
    public bool ShowPdfSpinner { get; set; }
    /// <summary>
    /// Master id of the row whose PDF is being generated, compared per row to show that row's
    /// spinner.
    /// </summary>
    public int MasterId { get; set; }

    public List<DtoForUserOffice>? Offices { get; set; }
    /// <summary>
    /// Selected office; starts at ScomsConfig.OfficeId, and zero hides the print buttons in the row
    /// actions.
    /// </summary>
    public short OfficeId { get; set; }
    /// <summary>
    /// The default value shows the grid; any other value shows the daily totals grid and chart.
    /// </summary>
    public Allevik.Scoms.Shared.Enums.ViewType ViewType { get; set; }
    public bool ShowSummaryDialog { get; set; }
    public List<DayBookSummaryDto> DayBookSummaries { get; set; } = new List<DayBookSummaryDto>();

    /// <summary>
    /// Loads the sub-menu, page size, stored office and auth details and the user's offices, then
    /// fetches the first day book. The steps run in this order because the office list needs the
    /// staff id from the stored auth response, and the refresh needs OfficeId set.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Allows one silent rerun of the whole load sequence after the first HttpRequestException;
        // a second one is reported and ends the loop.
        bool hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                // Paths get a leading slash before the sub-menu lookup.
                SubMenu = Allevik.Scoms.Shared.Services.MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                PageSize = await JSRuntime.InvokeAsync<int>("calculatePageSize");
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails");
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                Offices = await OfficeClient.GetUserOfficesAsync((short)AuthResponse?.EmployeeInfo?.StaffId!);
                OfficeId = ScomsConfig.OfficeId;
                // RefreshDayBookListAsync catches its own HttpRequestException, so the retry below
                // only covers the calls made before it.
                await RefreshDayBookListAsync();
            }
            catch (HttpRequestException ex)
            {
                if (!hasUnauthorizedRetry)
                {
                    // Sets retry so the do-while runs the full sequence once more.
                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                else
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    // Leaves the loop after reporting; the finally block still clears the spinner.
                    break;
                }
            }
            catch (Exception ex)
            {
                // Other exceptions are shown and not retried, because retry stays false.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every pass, so the spinner is off once the loop ends, whichever way it
                // ends.
                ShowSpinner = false;
            }
        } while (retry);
    }

    private async Task BackAsync()
        => await JSRuntime.InvokeVoidAsync("history.back");
    
    /// <summary>
    /// The date is stored even when blank, but a blank value skips the refresh so no fetch runs
    /// with an empty bound.
    /// </summary>
    private async Task FromDateSelectedAsync(string date)
    {
        SelectedFromDate = date;
        if (string.IsNullOrWhiteSpace(date))
            return;
        
        await RefreshDayBookListAsync();
    }

    private async Task ToDateSelectedAsync(string date)
    {
        SelectedToDate = date;
        if (string.IsNullOrWhiteSpace(date))
            return;
        
        await RefreshDayBookListAsync();
    }
    /// <summary>
    /// Fetches rows for the current date range and office, then rebuilds FilteredDayBookList, Graph
    /// and Users from them. An invalid range shows a toast and leaves the previous data in place.
    /// The finally block always clears the spinner and calls StateHasChanged, which is needed when
    /// this runs from OnInitializedAsync or a non-event path.
    /// </summary>
    private async Task RefreshDayBookListAsync()
    {
        try
        {
            if(!DateValidation())
            {
                ToastService.ShowError("From date should be less than to date");
                return;
            }
            ShowSpinner = true;
            // Cleared before the fetch so the badge and user filter do not show the previous rows
            // if the call fails.
            DayBookList = [];
            // Resets the user filter, since the user list is rebuilt from the new rows and the old
            // id may not exist there.
            SelectedUserId = 0;

            // Admission and OtherIntimation come from the intimation endpoint; every other type
            // comes from the day book endpoint.
            if (Ref == Allevik.Scoms.Shared.Enums.Ref.Admission || Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation)
            {
                var intimationDayBookList = await TransactionClient.IntimationsInfoAsync(SelectedFromDate, SelectedToDate, OfficeId);
                // Null entries are dropped before sorting newest first.
                DayBookList = intimationDayBookList.Where(x => x != null).OrderByDescending(x => x.SaveDate).ToList()!;

                FilteredDayBookList = FilteredDayBook(DayBookList);

                // Groups the debit amounts by day but stores each sum in CrAmount, so the chart
                // and graph grid always read one field; for example rows of 500 and 300 on one
                // date give one row with CrAmount 800.
                Graph = FilteredDayBookList
                .GroupBy(x => x.SaveDate)
                .Select(x => new DtoForDayBook
                {
                    SaveDate = x.Key,
                    CrAmount = x.Sum(y => y.DrAmount)
                }).ToList();
            }
            else
            {
                var cashReceiptBook = await TransactionClient.DayBookAsync(SelectedFromDate, SelectedToDate, OfficeId);
                DayBookList = cashReceiptBook.Where(x => x != null).OrderByDescending(x => x.SaveDate).ToList();
                
                FilteredDayBookList = FilteredDayBook(DayBookList);

                Graph = FilteredDayBookList
                .GroupBy(x => x.SaveDate)
                .Select(x => new DtoForDayBook
                {
                    SaveDate = x.Key,
                    CrAmount = x.Sum(y => y.CrAmount)
                }).ToList();
            }

            // Grouping by UserId keeps the dictionary keys unique; each value is the UserName of
            // the first row in that group.
            Users = FilteredDayBookList
            .GroupBy(x => x.UserId)
            .Select(x => new
            {
                Key = x.Key,
                Value = x.FirstOrDefault()?.UserName
            })
            .ToDictionary(x => x.Key, x => x.Value);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, AuthService);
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
    /// Keeps only rows whose string Ref equals the selected type's enum name; any type other than
    /// Admission, CashReceipt or OtherIntimation matches rows named StudentAdmission.
    /// </summary>
    private List<DtoForDayBook> FilteredDayBook(List<DtoForDayBook> dayBooks)
    {
        return Ref == Allevik.Scoms.Shared.Enums.Ref.Admission
                ? dayBooks.Where(x => x.Ref == Allevik.Scoms.Shared.Enums.Ref.Admission.ToString()).ToList()
                : Ref == Allevik.Scoms.Shared.Enums.Ref.CashReceipt
                ? dayBooks.Where(x => x.Ref == Allevik.Scoms.Shared.Enums.Ref.CashReceipt.ToString()).ToList()
                : Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation
                ? dayBooks.Where(x => x.Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation.ToString()).ToList()
                : dayBooks.Where(x => x.Ref == Allevik.Scoms.Shared.Enums.Ref.StudentAdmission.ToString()).ToList();
    }
    /// <summary>
    /// Parses both Nepali date strings and passes when the from date is on or before the to date,
    /// so a single-day range such as the same date twice is valid.
    /// </summary>
    private bool DateValidation()
    {
        var fromDate = NepDate.NepaliDate.Parse(SelectedFromDate);
        var toDate = NepDate.NepaliDate.Parse(SelectedToDate);

        if (fromDate <= toDate)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Stores the id as a string under "studentId" in the state container before navigating, so the
    /// profile page can read it; if no URL is found it navigates to an empty path.
    /// </summary>
    private async Task StudentProfileAsync(int studentId)
    {
        await ContainerService.SetValueAsync("studentId", studentId.ToString());
        NavigationManager.NavigateTo(
         Allevik.Scoms.Shared.Services.MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile") ?? "");
    }
    /// <summary>
    /// A value of zero or below, which is what a cleared dropdown gives, restores the list of the
    /// selected transaction type.
    /// </summary>
    private void OnFilterByChanged(int userId)
    {
        SelectedUserId = userId;
        FilteredDayBookList = userId <= 0
                            ? FilteredDayBook(DayBookList!)
                            : FilteredDayBook(DayBookList!).Where(x => x.UserId == userId).ToList();
    }
    /// <summary>
    /// True only when the list exists and is empty; a null list gives false, so the button stays
    /// enabled before the first load.
    /// </summary>
    private bool DisableExportBtn() => DayBookList?.Any() == false;
    private async Task OnRefreshBtnClickedAsync()
    {
        await RefreshDayBookListAsync();
    }
     /// <summary>
     /// Builds the export header rows, the visible column headings and the visible row data from
     /// the captured grid. The total is the sum of DrAmount minus the sum of Discount for Admission
     /// and OtherIntimation, otherwise CrAmount minus Discount; for example amounts 500 and 300
     /// with a discount of 50 give 750. It reads FilteredDataSource, so a search typed into the
     /// grid also narrows the total.
     /// </summary>
     private (string[][] headerDetails, List<string> columns, List<object> data) PrepareExportData()
    {
        var total = Ref == Allevik.Scoms.Shared.Enums.Ref.Admission || Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation
               ? DayBookGridView?.FilteredDataSource?.Sum(x => x.DrAmount) - DayBookGridView?.FilteredDataSource?.Sum(x => x.Discount)
               : DayBookGridView?.FilteredDataSource?.Sum(x => x.CrAmount) - DayBookGridView?.FilteredDataSource?.Sum(x => x.Discount);

        var headerDetails = new[]
        {
            new[] { "Pan No", AuthResponse?.TenantOfficesProfile.UserOfficeDetails?.FirstOrDefault(x => x.OfficeId == ScomsConfig.OfficeId)?.PanNo.ToString() },
            new[] { "", string.Empty },
            new[] { "Total", total.ToString() },
            new[] { "", string.Empty },
        };

        var columns = DayBookGridView?.GetVisibleColumns()?.Select(x => x.Heading)?.ToList();

        // Reorders the grid's sorted source by RefNo before reading visible data, so exports come
        // out in RefNo order and the grid keeps that order afterwards.
        DayBookGridView.SortedDataSource = DayBookGridView.SortedDataSource.OrderBy(x => x.RefNo);
        var data = DayBookGridView?.GetVisibleData();
        return (headerDetails, columns, data);
    }


    /// <summary>
    /// Exports the visible grid rows as a landscape PDF; the title names an intimation or cash
    /// receipt day book with the date range, and the total goes into the note line as "Total"
    /// followed by the amount.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var (headerDetails, columns, data) = PrepareExportData();
        var total = Ref == Allevik.Scoms.Shared.Enums.Ref.Admission || Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation
                ? DayBookGridView?.FilteredDataSource?.Sum(x => x.DrAmount) - DayBookGridView?.FilteredDataSource?.Sum(x => x.Discount)
                : DayBookGridView?.FilteredDataSource?.Sum(x => x.CrAmount) - DayBookGridView?.FilteredDataSource?.Sum(x => x.Discount);
        var footer = new[]
                  {
                          new[] { "Total", total.ToString() },
                  };

        await ExportService.ExportToPdfAsync<object>(
                        columns: columns,
                        data: data,
                        title: Ref == Allevik.Scoms.Shared.Enums.Ref.Admission || Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation ? $"Intimation Day Book ({SelectedFromDate}-{SelectedToDate})" : $"Cash Receipt Day Book ({SelectedFromDate}-{SelectedToDate})",
                        note: string.Join(" ", footer[0]),
                        landscape: true);
    }

    /// <summary>
    /// Exports the same visible rows to Excel, with the PAN number and total as header rows and the
    /// date range in the file name.
    /// </summary>
    private async Task ExportToExcelAsync()
    {
        var (headerDetails, columns, data) = PrepareExportData();

        await ExportService.ExportToExcelAsync<object>(
                        columns: columns,
                        data: data,
                        fileName: $"StudentsTransactions_{SelectedFromDate}-{SelectedToDate}",
                        headerDetails: headerDetails
                        );
    }
    /// <summary>
    /// Generates the PDF for one transaction row. MasterId and ShowPdfSpinner are set first so the
    /// row renderer swaps that row's print icon for a spinner and disables it until the finally
    /// block clears the flag.
    /// </summary>
    private async Task TransactionDetailsAsync(int masterId, int classId, short officeId)
    {
        try
        {
            MasterId = masterId;
            ShowPdfSpinner = true;

            // Maps the selected type to the intimation type the PDF service expects: Admission to
            // StudentAdmission, CashReceipt and OtherIntimation to their namesakes, anything else
            // to Receipt.
            CYRODEX.Shared.Enum.IntimationType intimationType = Ref == Allevik.Scoms.Shared.Enums.Ref.Admission ? IntimationType.StudentAdmission
                         : Ref == Allevik.Scoms.Shared.Enums.Ref.CashReceipt ? IntimationType.CashReceipt
                         : Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation ? IntimationType.OtherIntimation
                         : IntimationType.Receipt;

                  await PdfGenerationService.GenerateIntimationPdfAsync(masterId, masterId, intimationType, classId, officeId: officeId);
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
            ShowPdfSpinner = false;
        }
    }
    /// <summary>
    /// A cleared office dropdown is expected to pass zero here, which still refreshes and hides the
    /// print buttons.
    /// </summary>
    private async Task OnOfficeChangedAsync(short officeId)
    {
        OfficeId = officeId;
        await RefreshDayBookListAsync();
    }
    /// <summary>
    /// Sets both bounds before a single refresh, so validation sees the new pair together.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange date)
    {
        SelectedFromDate = date.FromDate;
        SelectedToDate = date.ToDate;
        await RefreshDayBookListAsync();
    }
    /// <summary>
    /// Changing the type refetches, because Admission and OtherIntimation use a different endpoint
    /// from the other types.
    /// </summary>
    private async Task IntimationTypeChangedAsync(Allevik.Scoms.Shared.Enums.Ref intimationType)
    {   
        Ref = intimationType;
        await RefreshDayBookListAsync();
    }
    /// <summary>
    /// Builds the ledger summary from the whole fetched list, ignoring the type and user filters.
    /// Rows named StudentAdmission or CashReceipt are summed per Ledger as debit, rows named
    /// Receipt or OtherIntimation as credit, and each debit ledger gets Balance = debit minus the
    /// matching credit or zero. For example Tuition with 1000 debit and 200 credit gives Balance
    /// 800; ledgers found only on the credit side get no row.
    /// </summary>
    private void ShowSummary()
    {
        var debitCriteria = DayBookList!.Where(x => x.Ref == CYRODEX.Shared.Enum.IntimationType.StudentAdmission.ToString() || x.Ref == CYRODEX.Shared.Enum.IntimationType.CashReceipt.ToString())
                                                    .GroupBy(y => y.Ledger)
                                                    .Select(data => new { Key = data.Key, Total = data.Sum(x => x.Total) })
                                                    .ToList();

        var creditCriteria = DayBookList!.Where(x => x.Ref == CYRODEX.Shared.Enum.IntimationType.Receipt.ToString()
                                                                  || x.Ref == CYRODEX.Shared.Enum.IntimationType.OtherIntimation.ToString())
                                                    .GroupBy(y => y.Ledger)
                                                    .Select(data => new { Key = data.Key, Total = data.Sum(x => x.Total) })
                                                    .ToList();

        DayBookSummaries = new List<DayBookSummaryDto>();
        foreach (var item in debitCriteria)
        {
            var reverseItem = creditCriteria.FirstOrDefault(x => x.Key == item.Key);
            DayBookSummaries.Add(new
                DayBookSummaryDto
            {
                Particular = item.Key,
                Amt = item.Total,
                ReverseAmt = reverseItem?.Total ?? 0,
                Balance = item.Total - (reverseItem?.Total ?? 0)
            });
        }
        ShowSummaryDialog = true;
        StateHasChanged();
    }
    /// <summary>
    /// A null list gives false here, so the button is disabled only when a loaded list is empty.
    /// </summary>
    private bool DisableSummaryBtn() => DayBookList?.Count <= 0;
    /// <summary>
    /// Clears the summary and toggles the spinner around a 300 ms delay. As an EventCallback
    /// handler the component renders when the delay yields and again at the end, so the grid is
    /// replaced by the spinner and then rebuilt, which also recaptures DayBookGridView.
    /// </summary>
    private async Task SummaryDialogClosedAsync()
    {
        ShowSummaryDialog = false;
        DayBookSummaries = new List<DayBookSummaryDto>();
        ShowSpinner = true;
        await Task.Delay(300);
        ShowSpinner = false;
    }

    /// <summary>
    /// Renders, in order: an overlay spinner while a row PDF is generating, the total badge, the
    /// toolbar, then the loading spinner or the grid or the graph, and finally the summary dialog,
    /// which is always in the tree and shown through its ShowDialog parameter.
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

        RenderTotalBadge(builder);
        RenderToolbar(builder);

        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(135);
            builder.CloseComponent();
        }
        else if (ViewType == default)
        {
            RenderDayBookGrid(builder);
        }
        else
        {
            RenderGraph(builder);
        }

        RenderSummaryDialog(builder);
    }

    /// <summary>
    /// Shows the sum of Total over the rows the captured grid currently shows, and only when the
    /// fetched list has rows; before the grid is captured the sum is null and renders empty.
    /// </summary>
    private void RenderTotalBadge(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex justify-content-between align-items-center mt-1");
        builder.OpenElement(5, "div");
        if (DayBookList?.Any() == true)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "ms-auto");
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "badge bg-primary");
            builder.AddAttribute(10, "style", "font-size: 14px!important;");
            builder.AddContent(11, "Total: ");
            builder.AddContent(12, DayBookGridView?.FilteredDataSource?.Sum(x => x.Total));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the toolbar card: action buttons and date picker side by side, then office and type
    /// filters, then the view filters, with flex classes switching from column to row at the md and
    /// xxl breakpoints.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "card mt-1");
        builder.AddAttribute(16, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "card-header py-1 px-2");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "d-flex gap-1 align-items-xxl-end flex-column flex-xxl-row");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "d-flex gap-1 align-items-md-end flex-column flex-md-row");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "d-flex gap-1");
        RenderActionButtons(builder);
        RenderDateRangePicker(builder);
        builder.CloseElement();
        RenderOfficeAndTypeFilters(builder);
        builder.CloseElement();

        RenderViewFilters(builder);

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// One button per sub-menu action. The click is routed through ActionService.HandleActionClick
    /// with the action's Function, and the disabled state comes from ActionService.DisableBtn with
    /// the action's Method.
    /// </summary>
    private void RenderActionButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "d-flex gap-1");
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            // Each foreach iteration has its own action variable, so every icon and click lambda
            // keeps the action it was built for.
            RenderFragment icon = iconBuilder =>
            {
                iconBuilder.OpenElement(0, "i");
                iconBuilder.AddAttribute(1, "class", action?.Icon);
                iconBuilder.CloseElement();
            };

            builder.OpenComponent<ScomsButton>(27);
            builder.AddComponentParameter(28, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(29, "Title", action?.Title);
            builder.AddComponentParameter(30, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(32, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(33, "ChildContent", icon);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Passes the current bounds into the picker; a change calls OnDateRangeChangedAsync, which
    /// sets both dates and refreshes.
    /// </summary>
    private void RenderDateRangePicker(RenderTreeBuilder builder)
    {
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<CYRODEXDateRangePicker>(39);
        builder.AddComponentParameter(40, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
        builder.AddComponentParameter(41, "Width", "300px");
        builder.AddComponentParameter(42, "MobileWidth", "100%");
        builder.AddComponentParameter(43, "FromDate", SelectedFromDate);
        builder.AddComponentParameter(44, "ToDate", SelectedToDate);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Office dropdown bound to OfficeId over the user's offices, and a transaction type dropdown
    /// listing the Ref enum names, parsed back to the enum for the value and shown by their
    /// descriptions.
    /// </summary>
    private void RenderOfficeAndTypeFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "d-flex gap-1 flex-grow-1 flex-xxl-grow-0");

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "flex-grow-1 flex-xxl-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(50);
        builder.AddComponentParameter(51, "Label", "Office");
        builder.AddComponentParameter(52, "Placeholder", "Office");
        builder.AddComponentParameter(53, "FloatingLabel", true);
        builder.AddComponentParameter(54, "Clearable", true);
        builder.AddComponentParameter(55, "EnableFilter", true);
        builder.AddComponentParameter(56, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
        builder.AddComponentParameter(57, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
        builder.AddComponentParameter(58, "SelectedValue", OfficeId);
        builder.AddComponentParameter(59, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
        builder.AddComponentParameter(60, "DataSource", Offices);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<Allevik.Scoms.Shared.Enums.Ref, string>>(64);
        builder.AddComponentParameter(65, "FloatingLabel", true);
        builder.AddComponentParameter(66, "Label", "Transaction Type");
        builder.AddComponentParameter(67, "EnableFilter", true);
        builder.AddComponentParameter(68, "SelectedValue", Ref);
        builder.AddComponentParameter(69, "SelectedValueChanged", EventCallback.Factory.Create<Allevik.Scoms.Shared.Enums.Ref>(this, IntimationTypeChangedAsync));
        builder.AddComponentParameter(70, "DataSource", Enum.GetNames(typeof(Allevik.Scoms.Shared.Enums.Ref)));
        builder.AddComponentParameter(71, "GetItemValue", new Func<string, Allevik.Scoms.Shared.Enums.Ref>(item => Enum.Parse<Allevik.Scoms.Shared.Enums.Ref>(item)));
        builder.AddComponentParameter(72, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<Allevik.Scoms.Shared.Enums.Ref>(item))));
        builder.AddComponentParameter(73, "Placeholder", "Transaction Type");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Renders the view type selector, the user filter once rows exist, and, in grid view only, the
    /// search box and column chooser, since those call methods on the captured grid.
    /// </summary>
    private void RenderViewFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "d-flex gap-1 align-items-md-end flex-column flex-md-row flex-grow-1");

        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "d-flex gap-1 flex-grow-1 flex-xxl-grow-0");

        // The view type dropdown is rendered twice with the same binding: this copy shows below
        // the xxl breakpoint at default width, the next shows at xxl with a 100px width.
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "flex-grow-1 flex-xxl-grow-0 d-block d-xxl-none");
        RenderViewTypeDropdown(builder, null);
        builder.CloseElement();

        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "flex-grow-1 flex-xxl-grow-0 d-none d-xxl-block");
        RenderViewTypeDropdown(builder, "100px");
        builder.CloseElement();

        // The user filter appears only when the fetched list has rows; its items are the Users
        // pairs and clearing it leads to OnFilterByChanged.
        if (DayBookList?.Count > 0)
        {
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "flex-grow-1 flex-xxl-grow-0");
            builder.OpenComponent<ScomsDropdownList<int, KeyValuePair<int, string>>>(107);
            builder.AddComponentParameter(108, "DataSource", Users);
            builder.AddComponentParameter(109, "Label", "Filter By");
            builder.AddComponentParameter(110, "FloatingLabel", true);
            builder.AddComponentParameter(111, "Clearable", true);
            builder.AddComponentParameter(112, "SelectedValue", SelectedUserId);
            builder.AddComponentParameter(113, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnFilterByChanged));
            builder.AddComponentParameter(114, "GetItemText", new Func<KeyValuePair<int, string>, string>(item => item.Value));
            builder.AddComponentParameter(115, "GetItemValue", new Func<KeyValuePair<int, string>, int>(item => item.Key));
            builder.AddComponentParameter(116, "EnableFilter", true);
            builder.AddComponentParameter(117, "Placeholder", "Filter By");
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        if (ViewType == default)
        {
            RenderFragment columnsIcon = iconBuilder => iconBuilder.AddMarkupContent(0, "<i class=\"fa fa-table-columns\"></i>");

            builder.AddMarkupContent(118, "<div class=\"mx-auto d-none d-xl-block\"></div>");
            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "d-flex gap-1 flex-grow-1 flex-xxl-grow-0");
            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "flex-grow-1 flex-xxl-grow-0");
            builder.OpenComponent<ScomsTextBox>(123);
            builder.AddComponentParameter(124, "FloatingLabel", true);
            builder.AddComponentParameter(125, "Label", "Search...");
            builder.AddComponentParameter(126, "Placeholder", "Search...");
            builder.AddComponentParameter(127, "OnInput", EventCallback.Factory.Create<string>(this, (string s) => DayBookGridView.Search(s)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenComponent<ScomsButton>(129);
            builder.AddComponentParameter(130, "Title", "Choose Columns");
            builder.AddComponentParameter(131, "ButtonClass", "btn-primary py-auto h-100");
            builder.AddComponentParameter(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DayBookGridView.ShowColumnSelector()));
            builder.AddAttribute(133, "ChildContent", columnsIcon);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds one view type dropdown over the ViewType enum names; Width is only set when a value
    /// is given. Selecting a value just assigns ViewType, and the callback's re-render makes
    /// BuildRenderTree switch between grid and graph.
    /// </summary>
    private void RenderViewTypeDropdown(RenderTreeBuilder builder, string? width)
    {
        builder.OpenComponent<ScomsDropdownList<Allevik.Scoms.Shared.Enums.ViewType, string>>(0);
        builder.AddComponentParameter(1, "FloatingLabel", true);
        builder.AddComponentParameter(2, "Label", "View Type");
        builder.AddComponentParameter(3, "EnableFilter", true);
        if (width != null)
        {
            builder.AddComponentParameter(4, "Width", width);
        }
        builder.AddComponentParameter(5, "DataSource", Enum.GetNames(typeof(Allevik.Scoms.Shared.Enums.ViewType)));
        builder.AddComponentParameter(6, "GetItemValue", new Func<string, Allevik.Scoms.Shared.Enums.ViewType>(item => Enum.Parse<Allevik.Scoms.Shared.Enums.ViewType>(item)));
        builder.AddComponentParameter(7, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<Allevik.Scoms.Shared.Enums.ViewType>(item))));
        builder.AddComponentParameter(8, "Placeholder", "View Type");
        builder.AddComponentParameter(9, "SelectedValue", ViewType);
        builder.AddComponentParameter(10, "SelectedValueChanged", EventCallback.Factory.Create<Allevik.Scoms.Shared.Enums.ViewType>(this, (Allevik.Scoms.Shared.Enums.ViewType value) => ViewType = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the given column fragment in a GridColumns component, the container the grid reads its
    /// column definitions from.
    /// </summary>
    private static void RenderGridColumns(RenderTreeBuilder builder, RenderFragment columns)
    {
        builder.OpenComponent<GridColumns>(0);
        builder.AddAttribute(1, "ChildContent", columns);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one bound column with a heading and the row field name it reads.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Heading", heading);
        builder.AddComponentParameter(2, "Field", field);
        builder.CloseComponent();
    }

    /// <summary>
    /// Binds the grid to FilteredDayBookList with sorting and a serial number column; the reference
    /// capture sets DayBookGridView, which the badge, search, column chooser and exports use.
    /// </summary>
    private void RenderDayBookGrid(RenderTreeBuilder builder)
    {
        RenderFragment columns = gridBuilder => RenderGridColumns(gridBuilder, AddDayBookColumns);

        builder.OpenComponent<ScomsGridView<DtoForDayBook>>(136);
        builder.AddComponentParameter(137, "DataSource", FilteredDayBookList);
        builder.AddComponentParameter(138, "EnableSorting", true);
        builder.AddComponentParameter(140, "Height", "65vh");
        builder.AddComponentParameter(141, "EnableSerialNumberColumn", true);
        builder.AddAttribute(142, "ChildContent", columns);
        builder.AddComponentReferenceCapture(226, component => DayBookGridView = (ScomsGridView<DtoForDayBook>)component);
        builder.CloseComponent();
    }

    private void AddDayBookColumns(RenderTreeBuilder builder)
    {
        // The amount column follows the transaction type, as the totals and the chart do:
        // Admission and OtherIntimation are debit.
        var amountField = Ref == Allevik.Scoms.Shared.Enums.Ref.Admission || Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation
            ? "DrAmount"
            : "CrAmount";

        var columns = new (string Heading, string Field)[]
        {
            ("Ref No", "RefNo"),
            ("Student ID", "StudentId"),
            ("Student Name", "StudentName"),
            ("Date", "SaveDate"),
            ("Class", "ClassName"),
            ("Section", "SectionName"),
            ("Roll No", "RollNo"),
            ("Status", "Status"),
            ("Amount", amountField),
            ("Discount", "Discount"),
            ("Total", "Total"),
            ("Balance", "Balance"),
            ("Ledger", "Ledger"),
            ("User", "UserName"),
            ("Remarks", "Remarks"),
        };

        foreach (var column in columns)
        {
            AddColumn(builder, column.Heading, column.Field);
        }

        // The grid hands each row as object; it is cast to DtoForDayBook before rendering its
        // buttons.
        RenderFragment<object> template = context => rowBuilder => RenderRowActions(rowBuilder, context as DtoForDayBook);

        // The Action column is marked not exportable, so its buttons stay out of the PDF and Excel
        // files.
        builder.OpenComponent<GridColumn>(3);
        builder.AddComponentParameter(4, "Heading", "Action");
        builder.AddComponentParameter(5, "Exportable", false);
        builder.AddAttribute(6, "Template", template);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders per-row buttons only when the sub-menu grants the View permission. The print button
    /// needs a selected office above zero, and the student profile button needs the selected office
    /// to equal ScomsConfig.OfficeId.
    /// </summary>
    private void RenderRowActions(RenderTreeBuilder builder, DtoForDayBook? daybook)
    {
        if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) != true)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-1");

        if (OfficeId > 0)
        {
            // True only for the row whose MasterId was stored by TransactionDetailsAsync while its
            // PDF is still generating, which disables that row's button and shows a small spinner.
            var isPrinting = daybook?.MasterId == MasterId && ShowPdfSpinner;

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "disabled", isPrinting);
            builder.AddAttribute(4, "style", "border:none");
            builder.AddAttribute(5, "class", "text-base-color");
            // Uses the row's own OfficeId, cast to short, for the PDF rather than the selected
            // office.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TransactionDetailsAsync(daybook!.MasterId, daybook.ClassId, (short)daybook.OfficeId)));
            if (isPrinting)
            {
                builder.OpenComponent<ScomsSpinner>(7);
                builder.AddComponentParameter(8, "LoaderWidth", "4px");
                builder.AddComponentParameter(9, "Size", "15px");
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(10, "<i class=\"fa fa-print\"></i>");
            }
            builder.CloseElement();
        }

        if (OfficeId == ScomsConfig.OfficeId)
        {
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "style", "border:none");
            builder.AddAttribute(13, "class", "text-base-color");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StudentProfileAsync(daybook!.StudentId)));
            builder.AddMarkupContent(15, "<i class=\"fa fa-user\"></i>");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Graph view: a grid of daily totals beside a bar chart, both bound to Graph with SaveDate on
    /// the x axis and CrAmount on the y axis.
    /// </summary>
    private void RenderGraph(RenderTreeBuilder builder)
    {
        RenderFragment columns = gridBuilder => RenderGridColumns(gridBuilder, columnBuilder =>
        {
            AddColumn(columnBuilder, "Save Date", "SaveDate");
            AddColumn(columnBuilder, "Amount", "CrAmount");
        });

        builder.OpenElement(227, "div");
        builder.AddAttribute(228, "class", "card");
        builder.OpenElement(229, "div");
        builder.AddAttribute(230, "class", "card-body g-2");
        builder.OpenElement(231, "div");
        builder.AddAttribute(232, "class", "row");

        builder.OpenElement(233, "div");
        builder.AddAttribute(234, "class", "col-md-3");
        builder.OpenComponent<ScomsGridView<DtoForDayBook>>(235);
        builder.AddComponentParameter(236, "DataSource", Graph);
        builder.AddComponentParameter(237, "EnableSorting", true);
        builder.AddComponentParameter(238, "Height", "60vh");
        builder.AddComponentParameter(239, "MaxHeight", "60vh");
        builder.AddComponentParameter(240, "EnableSerialNumberColumn", true);
        builder.AddAttribute(241, "ChildContent", columns);
        // Points DayBookGridView at this grid, so in graph view the badge, search and exports read
        // the daily totals grid instead of the day book grid.
        builder.AddComponentReferenceCapture(251, component => DayBookGridView = (ScomsGridView<DtoForDayBook>)component);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(253, "div");
        builder.AddAttribute(254, "class", "col-md-9");
        builder.AddAttribute(255, "style", "height:65vh; position: relative");
        builder.OpenComponent<ScomsChart<DtoForDayBook>>(256);
        builder.AddComponentParameter(257, "Title", "Students Summary");
        builder.AddComponentParameter(258, "XAxisTitle", "Date");
        builder.AddComponentParameter(259, "YAxisTitle", "Collection");
        builder.AddComponentParameter(260, "DataSource", Graph);
        builder.AddComponentParameter(261, "XName", "SaveDate");
        builder.AddComponentParameter(262, "YName", "CrAmount");
        builder.AddComponentParameter(263, "ChartType", "bar");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The dialog stays in the render tree; ShowSummaryDialog controls whether it is shown, and
    /// closing it calls SummaryDialogClosedAsync, which hides and clears it.
    /// </summary>
    private void RenderSummaryDialog(RenderTreeBuilder builder)
    {
        RenderFragment title = titleBuilder => titleBuilder.AddContent(0, "Summary");
        RenderFragment content = RenderSummaryGrid;

        builder.OpenComponent<ScomsDialog>(264);
        builder.AddComponentParameter(265, "ShowDialog", ShowSummaryDialog);
        builder.AddComponentParameter(266, "Width", "600px");
        builder.AddComponentParameter(267, "ShowFooter", false);
        builder.AddComponentParameter(268, "OnClose", EventCallback.Factory.Create<bool>(this, SummaryDialogClosedAsync));
        builder.AddAttribute(269, "Title", title);
        builder.AddAttribute(271, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders DayBookSummaries with a ledger column whose aggregate cell shows the label Total,
    /// followed by amount, reverse amount and balance columns that show aggregates; the amount
    /// headings say Invoice for Admission and OtherIntimation and Receipt otherwise.
    /// </summary>
    private void RenderSummaryGrid(RenderTreeBuilder builder)
    {
        var isIntimation = Ref == Allevik.Scoms.Shared.Enums.Ref.Admission || Ref == Allevik.Scoms.Shared.Enums.Ref.OtherIntimation;
        RenderFragment<decimal> totalLabel = _ => labelBuilder => labelBuilder.AddMarkupContent(0, "<span>Total</span>");

        RenderFragment columns = gridBuilder => RenderGridColumns(gridBuilder, columnBuilder =>
        {
            columnBuilder.OpenComponent<GridColumn>(0);
            columnBuilder.AddComponentParameter(1, "Field", "Particular");
            columnBuilder.AddComponentParameter(2, "Heading", "Ledgers");
            columnBuilder.AddAttribute(3, "AggregateTemplate", totalLabel);
            columnBuilder.CloseComponent();

            AddAggregateColumn(columnBuilder, "Amt", isIntimation ? "Invoice" : "Receipt");
            AddAggregateColumn(columnBuilder, "ReverseAmt", isIntimation ? "Invoice Reverse" : "Receipt Reverse");
            AddAggregateColumn(columnBuilder, "Balance", "Balance");
        });

        builder.OpenComponent<ScomsGridView<DayBookSummaryDto>>(272);
        builder.AddComponentParameter(273, "DataSource", DayBookSummaries);
        builder.AddAttribute(275, "ChildContent", columns);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a column with ShowAggregate on, so the grid shows an aggregate for that field in its
    /// aggregate row.
    /// </summary>
    private static void AddAggregateColumn(RenderTreeBuilder builder, string field, string heading)
    {
        builder.OpenComponent<GridColumn>(4);
        builder.AddComponentParameter(5, "ShowAggregate", true);
        builder.AddComponentParameter(6, "Field", field);
        builder.AddComponentParameter(7, "Heading", heading);
        builder.CloseComponent();
    }

}
