/*
 * Drives a Blazor view that lists one member's book requests and lets the user add, edit, cancel
 * and export them. Startup reads the sub menu, the organisation auth info from local storage and a
 * page size from JavaScript, then loads the list through RefreshBookRequestsAsync. Successful
 * submits and cancels call that same refresh, so the grid is reloaded after every change. The
 * entry dialog and the cancel confirmation each keep their own visibility, button text and
 * disabled flags. A debounced search fills BookDetails so that the user can pick a book for the
 * request.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Requests;

public partial class MemberBookRequestsComponent : ComponentBase
{
    [Inject] public DebounceService DebounceService { get; set; }
    [Inject] public JsInteropService JsInteropService { get; set; }
    
    [Inject] public IBookRequestClient BookRequestClient { get; set; }
    [Inject] public IBookDetailClient BookDetailClient { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }

    [Parameter] public int MemberId { get; set; }
    [Parameter] public MemberType MemberType { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }

    private IEnumerable<DtoForBookRequest>? BookRequests { get; set; }

    private DtosForOrgnAuthResponse? AuthResponse { get; set; }

    private bool ShowSpinner { get; set; }

    private int PageSize { get; set; }

    public bool ShowEntryDialog { get; set; } = false;
    public bool DisableEntryDialogPrimaryBtn { get; set; }
    public string EntryDialogPrimaryBtnText { get; set; }

    public DtoForBookRequest BookRequest { get; set; }

    public bool ShowEntryDialogSpinner { get; set; }

    public string EntryDialogTitle { get; set; }

    public IEnumerable<DtoForBookDetail> BookDetails { get; set; }

    private DtoForSubMenus? SubMenu { get; set; }

    /// <summary>
    /// Order matters here: AuthResponse must be loaded before any submit can stamp a staff id.
    /// RefreshBookRequestsAsync handles its own errors, so these catch blocks only see failures
    /// from the sub menu, storage or page size steps.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            await RefreshBookRequestsAsync().ConfigureAwait(false);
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
        }
    }

    /// <summary>
    /// The grid's spinner is shown while loading and is cleared in finally whether or not the call
    /// fails. If the call throws, BookRequests keeps its previous value.
    /// </summary>
    private async Task RefreshBookRequestsAsync()
    {
        try
        {
            BookRequestsGridView.ShowSpinner = true;
            BookRequests = (await BookRequestClient.GetBookRequestsAsync(MemberId, MemberType)
                .ConfigureAwait(false));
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
            BookRequestsGridView.ShowSpinner = false;
            // After ConfigureAwait(false) the code may resume off the renderer's context, so the
            // rerender goes through InvokeAsync.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    
    [Parameter] public string Height { get; set; }= "500px";

    [Parameter] public int ListViewPageSize { get; set; } = 3;

    /// <summary>
    /// Starts as a new instance, so the export helpers and DisableExportBtn have an object to read
    /// even before the first render.
    /// </summary>
    private ScomsGridView<DtoForBookRequest> BookRequestsGridView { get; set; } = new();

   
    /// <summary>
    /// Exports only what the grid currently shows. Headings become the column list, which is null
    /// if GetVisibleColumns returns null.
    /// </summary>
    private (List<string>? Columns, List<object>? Data) PrepareExportData()
    {
        var columns = BookRequestsGridView.GetVisibleColumns()?.Select(x => x.Heading).ToList() ;
       
        var data = BookRequestsGridView.GetVisibleData();

        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync(columns, data, "BookRequests").ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true, and so disables export, when the grid or its sorted source is null or has no
    /// rows.
    /// </summary>
    private bool DisableExportBtn() => BookRequestsGridView?.SortedDataSource?.Any() != true;

    private async Task AddBtnClickedAsync()
    {
        await OpenBookRequestEntryAsync(new DtoForBookRequest()).ConfigureAwait(false);
    }

    /// <summary>
    /// An Id above 0 means edit and reloads the request from the server. Any other Id opens an
    /// empty DTO, and the passed object itself is not kept. The dialog is shown before the fetch so
    /// its spinner covers the load.
    /// </summary>
    private async Task OpenBookRequestEntryAsync(DtoForBookRequest bookRequest)
    {
        try
        {
            ShowEntryDialog = true;
            ShowEntryDialogSpinner = true;
            DisableEntryDialogPrimaryBtn = false;
            EntryDialogPrimaryBtnText = "Request";
           
            EntryDialogTitle = bookRequest.Id > 0 ? "Edit Book Request" : "Add Book Request";

            BookRequest = bookRequest.Id > 0
                ? await BookRequestClient.GetBookRequestAsync(bookRequest.Id).ConfigureAwait(false)
                : new DtoForBookRequest();

            // Clears search results left over from the last time the dialog was open.
            BookDetails = [];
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
            ShowEntryDialogSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// A false status means the dialog was dismissed. It closes without saving.
    /// </summary>
    private async Task SubmitBookRequestAsync(bool status)
    {
        if (!status)
        {
            ShowEntryDialog = false;
            return;
        }

        try
        {
            DisableEntryDialogPrimaryBtn = true;
            EntryDialogPrimaryBtnText = "Requesting...";

            BookRequest.MemberId = MemberId;
            BookRequest.MemberType = MemberType;
            // Falls back to 0 for both audit fields when the stored auth info or its employee info
            // is missing.
            BookRequest.CreatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
            BookRequest.LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;

            var response = await BookRequestClient.SubmitBookRequestAsync(BookRequest).ConfigureAwait(false);

            // On a failed response the dialog stays open with its data, and finally resets the
            // button so the user can retry.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }

            ShowEntryDialog = false;
            ToastService.ShowSuccess("Successfully Submitted Book Request");
            await RefreshBookRequestsAsync().ConfigureAwait(false);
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
            DisableEntryDialogPrimaryBtn = false;
            EntryDialogPrimaryBtnText = "Request";
        }
    }

    public DtoForBookRequest BookRequestForCancel { get; set; }
    public bool ShowCancelConfirmation { get; set; }
    public bool DisableCancelConfirmationPrimaryBtn { get; set; }
    public string CancelConfirmationPrimaryBtnText { get; set; }

    /// <summary>
    /// Only keeps the chosen row and opens the confirmation. Nothing is sent until
    /// CancelBookRequestAsync gets a true status.
    /// </summary>
    private void CancelRequest(DtoForBookRequest bookRequest)
    {
        BookRequestForCancel = bookRequest;
        ShowCancelConfirmation = true;
        DisableCancelConfirmationPrimaryBtn = false;
        CancelConfirmationPrimaryBtnText = "Yes";
    }

    private async Task CancelBookRequestAsync(bool status)
    {
        if (!status)
        {
            ShowCancelConfirmation = false;
            return;
        }

        try
        {
            DisableCancelConfirmationPrimaryBtn = true;
            CancelConfirmationPrimaryBtnText = "Cancelling...";

            // Sends the Cancelled status together with the row's existing Remarks.
            var response = await BookRequestClient
                .UpdateBookRequestStatusAsync(new DtoForUpdateBookRequestStatus
                {
                    RequestId = BookRequestForCancel.Id,
                    RequestStatus = BookRequestStatus.Cancelled,
                    Remarks = BookRequestForCancel.Remarks
                })
                .ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }

            ShowCancelConfirmation = false;
            ToastService.ShowSuccess("Successfully Cancelled Book Request");
            await RefreshBookRequestsAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message, true);
        }
        finally
        {
            DisableCancelConfirmationPrimaryBtn = false;
            CancelConfirmationPrimaryBtnText = "Yes";
        }
    }

    public DtoForBookDetail SelectedBookDetail { get; set; }

    /// <summary>
    /// A null selection, such as a cleared search box, sets DetailId back to 0.
    /// </summary>
    private void OnBookSearchValueChanged(DtoForBookDetail bookDetail)
    {
        SelectedBookDetail = bookDetail;
        BookRequest.DetailId = bookDetail?.DetailId ?? 0;
    }

    /// <summary>
    /// Blank or whitespace input returns early and leaves BookDetails as it was. Otherwise the
    /// lookup goes through DebounceService with 500 as its delay argument.
    /// </summary>
    private async Task OnBookSearchValueInputAsync(string searchValue)
    {
        if (string.IsNullOrWhiteSpace(searchValue))
        {
            return;
        }

        try
        {
            await DebounceService.DebounceAsync(async () =>
            {
                await GetBookDetailsAsync(searchValue).ConfigureAwait(false);
            }, 500).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
    }

    /// <summary>
    /// Replaces BookDetails with the server's matches for the text. On failure the previous results
    /// stay and a toast reports the error.
    /// </summary>
    private async Task GetBookDetailsAsync(string searchValue)
    {
        try
        {
            BookDetails =
                await BookDetailClient
                    .GetBookDetailsAsync(searchValue)
                    .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
    }
}
