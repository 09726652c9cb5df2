/*
 * Shows the cash transactions recorded for one Nepali calendar date, lets the user export them,
 * and submits a cash closing for that date. On start it reads the sub menu and the stored
 * organisation login, then loads the rows. Changing the date or the "My Transactions Only" box
 * reloads them. Confirming the dialog submits the CashClosing rows and reloads.
 * UserTransactionList keeps every row, including the opening and total summary rows that feed the
 * cash badges and export header, while FilteredUserTransactionList drives the grid. The grid
 * reference captured while rendering must exist before search or export run.
 */
#pragma warning disable CS8602
using System.Net.Http;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Helper = Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Accounting.Components.CashClosing;

public class CashClosingComponent : ComponentBase
{
  /// <summary>
  /// Services are supplied by Blazor dependency injection; the null-forgiving initialisers only
  /// silence nullable warnings until injection fills them.
  /// </summary>
  [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
  [Inject] public IExportService ExportService { get; set; } = null!;
  [Inject] public IReportClient ReportClient { get; set; } = null!;
  [Inject] public IVoucherClient VoucherClient { get; set; } = null!;
  [Inject] public IToastService ToastService { get; set; } = null!;
  [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;

  [Parameter] public Guid SubMenuId { get; set; }
  [Parameter] public string? ApplicationUrl { get; set; }
  [Parameter] public string? MenuUrl { get; set; }
  /// <summary>
  /// Full server result for the selected date and user scope, including the OpeningCashClosing and
  /// Total summary rows that the grid never shows.
  /// </summary>
  public List<UserTransactionDto>? UserTransactionList { get; set; }
  /// <summary>
  /// Same rows minus the OpeningCashClosing and Total summary rows; this is the grid's data source.
  /// </summary>
  public List<UserTransactionDto>? FilteredUserTransactionList { get; set; }
  /// <summary>
  /// Filled by the reference capture in BuildRenderTree, so it stays null until the grid has
  /// rendered once.
  /// </summary>
  public ScomsGridView<UserTransactionDto>? UserTransactionGrid { get; set; }
  public DtosForOrgnAuthResponse? AuthResponse { get; set; }
  /// <summary>
  /// True shows every user's transactions; the checkbox shows the inverse, so a checked box means
  /// only the logged-in staff member's rows.
  /// </summary>
  public bool IsAllUser { get; set; } = true;
  public bool ShowCashClosingConfirmationDialog { get; set; }
  public string CashClosingConfirmationPrimaryBtnText { get; set; } = "Yes";
  public bool DisableCashClosingConfirmationPrimaryBtn { get; set; }
  public bool ShowSpinner { get; set; }
  public DtoForSubMenus SubMenu { get; set; }
  /// <summary>
  /// Defaults to today's Nepali date as a string, and the same string is sent both to the report
  /// query and in the save payload.
  /// </summary>
  public string SaveDate { get; set; } = NepaliDate.Now.ToString();
  public int PageSize { get; set; }

  protected override async Task OnInitializedAsync()
  {
    try
    {
      ShowSpinner = true;
      // A leading slash is prefixed to both URL parameters before the sub menu lookup; the result
      // supplies the action buttons rendered in the card header.
      SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
      PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");
      // The stored "orgnInfo" login supplies the staff id used for user-scoped queries and saves,
      // and the organisation id sent as TenantId.
      AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
      // LoadMyCashAsync sets and clears ShowSpinner itself; the finally block below clears it
      // again in case an earlier step threw.
      await LoadMyCashAsync();
    }
    catch (HttpRequestException ex)
    {
      Helper.HandleException.HttpRequestException(ex, ToastService);
    }
    catch (Exception ex)
    {
      ToastService.ShowError(ex.Message, true);
    }
    finally
    {
      ShowSpinner = false;
    }
  }
  private async Task LoadMyCashAsync()
  {
    try
    {
      ShowSpinner = true;
      // Passes 0 as the user id when IsAllUser is true, and otherwise the logged-in staff id. The
      // cast throws if AuthResponse, EmployeeInfo or StaffId is null, and the general catch below
      // shows that as a toast.
      UserTransactionList =
        await ReportClient.GetUserTransactionAsync(SaveDate, (IsAllUser) ? 0 : (int)AuthResponse?.EmployeeInfo?.StaffId!, ScomsConfig.VOfficeId);

      // Summary rows are dropped here so the grid lists only real entries; the badges and export
      // header still read them from UserTransactionList.
      FilteredUserTransactionList = UserTransactionList.Where(x =>
          x.CashClosingReferenceType != CashClosingReferenceType.Total && x.CashClosingReferenceType != CashClosingReferenceType.OpeningCashClosing)
        .ToList();
    }
    catch (HttpRequestException ex)
    {
      Helper.HandleException.HttpRequestException(ex, ToastService);
    }
    catch (Exception ex)
    {
      ToastService.ShowError(ex.Message, true);
    }
    finally
    {
      ShowSpinner = false;
      // Forces a render once loading ends, so the spinner gives way to the refreshed grid whether
      // the load succeeded or failed.
      StateHasChanged();
    }
  }
  private async Task IsAllUserCheckedChangedAsync(bool isChecked)
  {
    // The checkbox reports "My Transactions Only", so its value is inverted to get IsAllUser, and
    // the rows reload right away.
    IsAllUser = !isChecked;
    await LoadMyCashAsync();
  }
  private async Task HandleCashClosingAsync(bool status)
  {
    try
    {
      // The dialog's OnClose passes false when it is dismissed without confirming; the dialog is
      // then just hidden and nothing is submitted.
      if (!status)
      {
        ShowCashClosingConfirmationDialog = false;
        return;
      }

      // The primary button is relabelled and disabled while the request runs, which blocks a
      // second submit from the same dialog.
      CashClosingConfirmationPrimaryBtnText = "Processing...";
      DisableCashClosingConfirmationPrimaryBtn = true;
      // Only rows typed CashClosing are submitted. The cast to short throws if the staff id is
      // missing, and the dialog then stays open.
      var data = new UserTransactionsDto
      {
        UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!,
        YearId = ScomsConfig.UserYear,
        OfficeId = ScomsConfig.VOfficeId,
        TenantId = AuthResponse?.OrgnId.ToString(),
        SaveDate = SaveDate,
        UserTransactions = UserTransactionList!.Where(x => x.CashClosingReferenceType == CashClosingReferenceType.CashClosing)
      };

      var response = await VoucherClient.SubmitUserTransactionSaveAsync(data);
      if (!response.IsSuccess) ToastService.ShowError(response.Message, true);
      else ToastService.ShowSuccess(response.Message);

      // The dialog closes and the rows reload after any server response, success or not. An
      // exception skips this, so the dialog stays open for a retry.
      ShowCashClosingConfirmationDialog = false;
      await LoadMyCashAsync();
    }
    catch (HttpRequestException ex)
    {
      Helper.HandleException.HttpRequestException(ex, ToastService);
    }
    catch (Exception ex)
    {
      ToastService.ShowError(ex.Message, true);
    }
    finally
    {
      // Runs on every path, so the button always returns to "Yes" and enabled, even after an
      // exception.
      CashClosingConfirmationPrimaryBtnText = "Yes";
      DisableCashClosingConfirmationPrimaryBtn = false;
    }
  }
  private Shared.Interface.ExportDto<UserTransactionDto> PrepareExportGridData()
  {
    // Opening cash is Dr minus Cr of the first OpeningCashClosing row; for example Dr 5000 and Cr
    // 1200 gives 3800. The lifted nullable arithmetic yields null when the list or the row is
    // missing, and null then prints as an empty header value.
    decimal? openingCash = UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.OpeningCashClosing)?.DrAmount
                      - UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.OpeningCashClosing)?.CrAmount;
    // Closing cash follows the same rule, taken from the first Total row.
    decimal? closingCash = UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.Total)?.DrAmount
                      - UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.Total)?.CrAmount;
    // Rows, columns and totals come from the grid's SortedDataSource, so the export follows the
    // grid's current order and contents, not the raw list. The grid must already be captured or
    // this throws.
    var exportData = new ExportDto<UserTransactionDto>
    {
      HeaderDetails = new Dictionary<string, string>
      {
        { "Opening Cash", $"{openingCash}" },
        { "Closing Cash", $"{closingCash}" }
      },
      Data = UserTransactionGrid.SortedDataSource.ToList(),
      Columns = UserTransactionGrid.GetExportColumns(),
      TotalRow = new Dictionary<string, string>
      {
        { "Reference", "Total" },
        { "DrAmount", UserTransactionGrid.SortedDataSource.Sum(x => x.DrAmount).ToString() },
        { "CrAmount", UserTransactionGrid.SortedDataSource.Sum(x => x.CrAmount).ToString() }
      },
      Note = "Day Book Report of " + SaveDate,
      FileName = "Day_Book_" + NepaliDate.Now.ToString()
    };
    return exportData;
  }
  private async Task ExportToPdfAsync()
  {
    var exportData = PrepareExportGridData();
    await ExportService.ExportToPdfAsync(exportData);
  }
  private async Task ExportToExcelAsync()
  {
    var exportData = PrepareExportGridData();
    await ExportService.ExportToExcelAsync(exportData);
  }
  /// <summary>
  /// Export is disabled when the list is null or has no rows, summary rows included.
  /// </summary>
  private bool DisableExportBtn() => UserTransactionList?.Any() != true;
  private void OpenCashClosingConfirmationDialog() => ShowCashClosingConfirmationDialog = true;
  private bool DisableCashClosingBtn()
  {
    // With "My Transactions Only" checked the button is always disabled; with all users shown it
    // is enabled only if at least one CashClosing row exists.
    return IsAllUser ? UserTransactionList?.Where(x => x.CashClosingReferenceType == CashClosingReferenceType.CashClosing)?.Any() != true : true;
  }
  private async Task SaveDateChangedAsync(string saveDate)
  {
    // A date after today is refused with a toast, and SaveDate and the loaded rows stay unchanged.
    if (saveDate.ToNepaliDate() > NepaliDate.Now)
    {
      ToastService.ShowError("Future date is not allowed. Please select a valid date.", true);
      return;
    }

    SaveDate = saveDate;
    await LoadMyCashAsync();
  }

  /// <summary>
  /// The render tree is built by hand with fixed sequence numbers, which Blazor uses to match
  /// elements between renders, so each number must stay unique and constant.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    // While loading, the spinner replaces the badges, header and grid; the confirmation dialog
    // below sits outside this branch and is always rendered.
    if (ShowSpinner)
    {
      builder.OpenComponent<ScomsSpinner>(0);
      builder.CloseComponent();
    }
    else
    {
      builder.OpenElement(1, "div");
      builder.AddAttribute(2, "class", "d-flex justify-content-between align-items-center mt-1");
      builder.OpenElement(3, "div");
      builder.AddAttribute(4, "class", "d-flex gap-2");
      // The cash badges appear only in the all-users view and only when rows exist; they repeat
      // the opening and closing formulas from the export.
      if (UserTransactionList?.Any() == true && IsAllUser)
      {
        decimal? openingCash = UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.OpeningCashClosing)?.DrAmount
                          - UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.OpeningCashClosing)?.CrAmount;
        decimal? closingCash = UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.Total)?.DrAmount
                          - UserTransactionList?.FirstOrDefault(x => x.CashClosingReferenceType == CashClosingReferenceType.Total)?.CrAmount;

        builder.OpenElement(5, "div");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "badge bg-primary");
        builder.AddAttribute(8, "style", "font-size: 14px!important;");
        builder.AddMarkupContent(9, "\n                        Opening Cash:\n                        ");
        builder.AddContent(10, openingCash);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n                ");
        builder.OpenElement(12, "div");
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "badge bg-success");
        builder.AddAttribute(15, "style", "font-size: 14px!important;");
        builder.AddMarkupContent(16, "\n                        Closing Cash:\n                        ");
        builder.AddContent(17, closingCash);
        builder.CloseElement();
        builder.CloseElement();
      }
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenElement(18, "div");
      builder.AddAttribute(19, "class", "card mt-1");
      builder.AddAttribute(20, "style", "border-top: 3px solid #002a5c");
      builder.OpenElement(21, "div");
      builder.AddAttribute(22, "class", "card-header align-items-md-end py-1 px-2 d-flex gap-1");
      // Renders one button per sub menu action; click handling and the disabled state are passed
      // to ActionService with this component and the action's Function or Method value.
      foreach (var action in SubMenu?.Actions ?? [])
      {
        builder.OpenComponent<ScomsButton>(23);
        builder.AddComponentParameter(24, "ButtonClass", action?.ButtonClass);
        builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
        builder.AddComponentParameter(26, "Title", action?.Title);
        builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
        builder.AddComponentParameter(28, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(childBuilder =>
        {
          childBuilder.OpenElement(30, "i");
          childBuilder.AddAttribute(31, "class", action?.Icon);
          childBuilder.CloseElement();
        }));
        builder.CloseComponent();
      }

      builder.OpenElement(32, "div");
      builder.OpenComponent<DatePickerComponent>(33);
      builder.AddComponentParameter(34, "SelectedDate", SaveDate);
      builder.AddComponentParameter(35, "OnSelect", EventCallback.Factory.Create<string>(this, SaveDateChangedAsync));
      builder.CloseComponent();
      builder.CloseElement();
      builder.AddMarkupContent(36, "\n            ");
      builder.OpenElement(37, "div");
      builder.OpenComponent<ScomsCheckbox>(38);
      // Shows the inverse of IsAllUser, matching the inversion in IsAllUserCheckedChangedAsync.
      builder.AddComponentParameter(39, "Checked", !IsAllUser);
      builder.AddComponentParameter(40, "CheckedChanged", EventCallback.Factory.Create<bool>(this, IsAllUserCheckedChangedAsync));
      builder.AddComponentParameter(41, "Label", "My Transactions Only");
      builder.CloseComponent();
      builder.CloseElement();
      builder.AddMarkupContent(42, "\n            <div class=\"mx-auto\"></div>\n            ");
      builder.OpenElement(43, "div");
      builder.AddAttribute(44, "class", "flex-grow-1 flex-md-grow-0");
      builder.OpenComponent<ScomsTextBox>(45);
      builder.AddComponentParameter(46, "Placeholder", "Search");
      // Search text goes straight to the captured grid; nothing here filters the lists themselves.
      builder.AddComponentParameter(47, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => UserTransactionGrid.Search(e)));
      builder.CloseComponent();
      builder.CloseElement();
      builder.CloseElement();
      builder.CloseElement();

      builder.OpenComponent<ScomsGridView<UserTransactionDto>>(48);
      // The grid is bound to the filtered list, so opening and total rows are never shown as grid
      // rows.
      builder.AddComponentParameter(49, "DataSource", FilteredUserTransactionList);
      builder.AddComponentParameter(50, "Height", "65vh");
      builder.AddAttribute(51, "ChildContent", (RenderFragment)(gridBuilder =>
      {
        gridBuilder.OpenComponent<GridColumns>(52);
        gridBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(columnBuilder =>
        {
          columnBuilder.OpenComponent<GridColumn>(54);
          columnBuilder.AddComponentParameter(55, "Heading", "Reference");
          columnBuilder.AddComponentParameter(56, "Field", "Reference");
          columnBuilder.CloseComponent();
          columnBuilder.AddMarkupContent(57, "\n            ");
          columnBuilder.OpenComponent<GridColumn>(58);
          columnBuilder.AddComponentParameter(59, "Heading", "Ledger");
          columnBuilder.AddComponentParameter(60, "Field", "Ledger");
          columnBuilder.CloseComponent();
          columnBuilder.AddMarkupContent(61, "\n            ");
          columnBuilder.OpenComponent<GridColumn>(62);
          columnBuilder.AddComponentParameter(63, "Heading", "Dr Amount");
          columnBuilder.AddComponentParameter(64, "Field", "DrAmount");
          columnBuilder.CloseComponent();
          columnBuilder.AddMarkupContent(65, "\n            ");
          columnBuilder.OpenComponent<GridColumn>(66);
          columnBuilder.AddComponentParameter(67, "Heading", "Cr Amount");
          columnBuilder.AddComponentParameter(68, "Field", "CrAmount");
          columnBuilder.CloseComponent();
        }));
        gridBuilder.CloseComponent();
      }));
      // Stores the rendered grid instance, which search and export use afterwards.
      builder.AddComponentReferenceCapture(69, value => UserTransactionGrid = (ScomsGridView<UserTransactionDto>)value);
      builder.CloseComponent();
    }

    builder.OpenComponent<ScomsDialog>(70);
    builder.AddComponentParameter(71, "ShowDialog", ShowCashClosingConfirmationDialog);
    builder.AddComponentParameter(72, "PrimaryButtonText", CashClosingConfirmationPrimaryBtnText);
    builder.AddComponentParameter(73, "DisablePrimaryButton", DisableCashClosingConfirmationPrimaryBtn);
    // Both confirm and cancel arrive through this callback, and the bool chooses between them in
    // HandleCashClosingAsync.
    builder.AddComponentParameter(74, "OnClose", EventCallback.Factory.Create<bool>(this, HandleCashClosingAsync));
    builder.AddAttribute(75, "Title", (RenderFragment)(titleBuilder =>
    {
      titleBuilder.AddContent(76, "Confirmation");
    }));
    builder.AddAttribute(77, "ChildContent", (RenderFragment)(contentBuilder =>
    {
      contentBuilder.AddMarkupContent(78, "<p>Are you sure you want to close the cash?</p>");
    }));
    builder.CloseComponent();
  }

}
