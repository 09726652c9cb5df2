/*
 * Runs a library dashboard page that lists book issues and returns for a chosen Nepali-calendar
 * date range and lets staff issue and return books through dialogs. On init it resolves the
 * sub-menu, asks the browser for a page size and loads the list. Toolbar buttons, the date range,
 * the status dropdown and the search box all feed into RefreshBookIssueListAsync or the grid. The
 * issue dialog builds IssueBook from a member lookup, a book lookup and a due date, and the return
 * dialog builds ReturnBookId from a book lookup. Both lookups, and the Issue and Return buttons,
 * depend on ids that the lookups set to a positive value on success and reset to 0 on failure.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using System.Linq.Expressions;
using System.Net;
using Extensions = NepDate.Extensions.Extensions;

namespace Allevik.Scoms.Library.Components.BookIssue;

/// <summary>
/// Renders entirely in code through BuildRenderTree, so all wiring is done with sequence-numbered
/// render tree calls. Each call site has a fixed number, and helpers take a base and add offsets.
/// Bases are spaced so one helper's offsets end before the next base: AddGridColumn uses +0 to +2,
/// so its columns sit at 70, 73, 76; OpenMemberCard uses +0 to +9, so 262 is followed by 272.
/// </summary>
public class BookIssueDashboardComponent : ComponentBase
{
    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IIndividualBookClient IndividualBookClient { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; }

    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; }

    [Inject]
    public IBookFlowClient BookFlowClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Rows for the main grid, replaced on each refresh. For the returned view it is already cut
    /// down to rows that have a return date.
    /// </summary>
    public List<DtoForBookFlowDashboard> BookIssueList { get; set; }

    /// <summary>
    /// Set by a component reference capture when the grid renders, and null until then. Export and
    /// the export-disable check therefore go through null-conditional access.
    /// </summary>
    public ScomsGridView<DtoForBookFlowDashboard> BookIssueListGridView { get; set; }

    /// <summary>
    /// Resolved once on init. Its Actions become the toolbar buttons, and a null SubMenu yields no
    /// buttons.
    /// </summary>
    public DtoForSubMenus SubMenu { get; set; }

    public bool ShowSpinner { get; set; }

    /// <summary>
    /// Rows per grid page, asked of the browser once on init through the calculatePageSize
    /// JavaScript function.
    /// </summary>
    public int PageSize { get; set; }

    // BookIssue Dialog
    public bool ShowBookIssueDialog { get; set; }

    /// <summary>
    /// Forces the Issue button off while a submit runs. The dialog also turns the button off
    /// whenever the member id or the book id is not positive.
    /// </summary>
    public bool DisableBookIssueDialogPrimaryBtn { get; set; }

    public string BookIssueDialogPrimaryBtnText { get; set; }

    // BookReturn Dialog
    public bool ShowBookReturnDialog { get; set; }

    public bool DisableBookReturnDialogPrimaryBtn { get; set; }

    public string BookReturnDialogPrimaryBtnText { get; set; }

    // Book Issue
    public DtoForBookFlow IssueBook { get; set; }

    // Book Details (Return Book)
    public DtoForBookFlow BookFlow { get; set; }

    // BookReturn Key
    public int ReturnBookId { get; set; }

    // Student
    public DtoForStudentMain Student { get; set; }

    // Staff
    public StaffMainDto Staff { get; set; }

    public bool ShowDetailsSpinner { get; set; }

    public bool ShowBookDetailsSpinner { get; set; }

    // Individual Book
    public DtoForIndividualBook IndividualBook { get; set; }

    public bool ShowBookDetails { get; set; }

    public bool ShowMemberDetails { get; set; }

    public bool ShowReturnBookDetails { get; set; }

    // ReIssueConfirmation Dialog
    public bool ShowReIssueConfirmationDialog { get; set; }

    /// <summary>
    /// Both the issue and the return book number boxes capture into this one property. Focus calls
    /// after a scan go to whichever box captured last.
    /// </summary>
    public ScomsMaskTextBox BookNoTextBox { get; set; }

    // Filter
    public string FromDate { get; set; } = Extensions.ToNepaliDate(DateTime.Now).ToString();

    /// <summary>
    /// Together with FromDate, starts the filter at today to today in the Nepali calendar. Both are
    /// strings passed straight to the book flow client and copied into export notes.
    /// </summary>
    public string ToDate { get; set; } = Extensions.ToNepaliDate(DateTime.Now).ToString();

    /// <summary>
    /// Picks which endpoint the refresh calls, whether the Return Date column is shown and which
    /// export note is written.
    /// </summary>
    public BookFlowType BookFlowType { get; set; }

    /// <summary>
    /// Text of the book number box, shared by the issue and return dialogs. Each dialog's open
    /// handler clears it, so text typed in one dialog does not carry into the other.
    /// </summary>
    public string BookIdentifier { get; set; }

    /// <summary>
    /// Due date string for the date picker. BookDueDateChanged and DaysLeftChanged keep it in step
    /// with IssueBook.DaysLeft in both directions.
    /// </summary>
    public string BookDueDate { get; set; }

    /// <summary>
    /// Issue history of the member looked up in the issue dialog, bound to the small history grid
    /// there.
    /// </summary>
    public List<DtoForBookFlowDashboard> BookFlows { get; set; }

    /// <summary>
    /// Resolves the menu, gets the page size and does the first load. If an HttpRequestException
    /// escapes, the whole sequence runs once more; a second one is reported and ends the loop.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Survives across iterations to record that the single retry has been spent, while retry
        // itself is reset at the top of each pass.
        var hasUnauthorizedRetry = false;
        var retry = false;

        do
        {
            // Cleared each pass so the loop ends unless the HTTP catch sets it again.
            retry = false;
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                // Fetched before the first load. The grid is hidden behind the spinner until the
                // refresh finishes, so it first renders with the right page size.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                await RefreshBookIssueListAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Trace: the first HttpRequestException sets both flags, and continue goes to the
                // while test, which sees retry true and runs the body again. A second one finds
                // hasUnauthorizedRetry already true, reports through HandleException and breaks.
                // The finally block runs on both continue and break.
                if (hasUnauthorizedRetry) 
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
                continue;
            }
            catch (Exception ex)
            {
                // Any other exception is shown once, with no retry because retry is still false.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Loads the grid rows for the current flow type and date range. Errors become toasts and leave
    /// BookIssueList as it was, and the view is always redrawn. Every filter change, and a
    /// successful issue or return, ends here.
    /// </summary>
    private async Task RefreshBookIssueListAsync()
    {
        try
        {
            ShowSpinner = true;
            // BookIssued calls GetAllBooksIssuedAsync. Every other type calls GetBookFlowsAsync
            // with the same FromDate and ToDate strings.
            BookIssueList = BookFlowType == BookFlowType.BookIssued
                ? await BookFlowClient.GetAllBooksIssuedAsync(FromDate, ToDate).ConfigureAwait(false) :
                await BookFlowClient.GetBookFlowsAsync(FromDate, ToDate).ConfigureAwait(false);

            // The returned view reuses the full flow list and keeps only rows whose ReturnedDate
            // is set. Any other non-issued type shows that list unfiltered.
            if (BookFlowType == BookFlowType.BookReturned)
            {
                BookIssueList = BookIssueList.Where(x => x.ReturnedDate != null).ToList();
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
            // With ConfigureAwait(false), this code may resume off the renderer's synchronization
            // context, so the redraw is dispatched through InvokeAsync. The returned task is not
            // awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Resets the issue dialog to a blank state before showing it, so nothing from the last issue
    /// remains.
    /// </summary>
    private void OnIssueBookBtnClicked()
    {
        ShowBookIssueDialog = true;
        DisableBookIssueDialogPrimaryBtn = false;
        BookIssueDialogPrimaryBtnText = "Issue";
        BookIdentifier = string.Empty;
        // Student matches the radio group's first option. The new object drops the member, book
        // and due days of any earlier issue.
        IssueBook = new DtoForBookFlow { MemberType = MemberType.Student };
        // The due date starts at today, matching a fresh IssueBook whose days-left count has not
        // been set.
        BookDueDate = NepaliDate.Now.ToString();
        ShowMemberDetails = false;
        ShowBookDetails = false;
    }

    /// <summary>
    /// OnClose handler of the issue dialog: false means it was dismissed and just hides it; true
    /// submits IssueBook. On success the dialog stays open and the re-issue question is asked
    /// instead of closing.
    /// </summary>
    private async Task SubmitBookIssueAsync(bool status)
    {
        if (!status)
        {
            ShowBookIssueDialog = false;
            return;
        }

        try
        {
            DisableBookIssueDialogPrimaryBtn = true;
            BookIssueDialogPrimaryBtnText = "Issuing...";

            var response = await BookFlowClient.IssueBookAsync(IssueBook).ConfigureAwait(false);

            // On a failed response the dialog stays open with its inputs, so the user can correct
            // and resubmit. The finally block still re-enables the button.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Book issued successfully.");
            // The grid is refreshed before the confirmation appears, so the new issue is already
            // listed behind it.
            await RefreshBookIssueListAsync().ConfigureAwait(false);

            // HandleReIssueBookAsync receives the answer to this question.
            ShowReIssueConfirmationDialog = true;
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
            // Runs on every path, including the early return on a failed response, so the button
            // never stays stuck on "Issuing...".
            DisableBookIssueDialogPrimaryBtn = false;
            BookIssueDialogPrimaryBtnText = "Issue";
        }
    }

    /// <summary>
    /// Answer to the re-issue question. No closes both dialogs. Yes keeps the dialog and the
    /// member, clears only the book, and puts the cursor back in the book number box for the next
    /// scan.
    /// </summary>
    private async Task HandleReIssueBookAsync(bool status)
    {
        if (!status)
        {
            ShowBookIssueDialog = false;
            ShowReIssueConfirmationDialog = false;
            return;
        }

        // A zero BookId turns the Issue button off until another book lookup succeeds. MemberId,
        // the member panel and the due days are kept for the same member.
        IssueBook.BookId = 0;
        ShowBookDetails = false;
        ShowReIssueConfirmationDialog = false;
        // A short pause after the confirmation closes, then focus goes to the book number box so a
        // scanner types straight into it.
        await Task.Delay(30).ConfigureAwait(false);
        await BookNoTextBox.FocusAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the return dialog before showing it.
    /// </summary>
    private void OnReturnBookBtnClicked()
    {
        ShowBookReturnDialog = true;
        DisableBookReturnDialogPrimaryBtn = false;
        BookReturnDialogPrimaryBtnText = "Return";
        // Zero keeps the Return button off until OnReturnBookNoChangedAsync finds an issued book.
        ReturnBookId = 0;
        ShowReturnBookDetails = false;
        BookIdentifier = string.Empty;
    }

    /// <summary>
    /// OnClose handler of the return dialog. Unlike issuing, a successful return closes the dialog
    /// before refreshing the grid; a failed response leaves it open.
    /// </summary>
    private async Task SubmitBookReturnAsync(bool status)
    {
        if (!status)
        {
            ShowBookReturnDialog = false;
            return;
        }

        try
        {
            DisableBookReturnDialogPrimaryBtn = true;
            BookReturnDialogPrimaryBtnText = "Returning...";

            // Sends the BookId taken from the lookup result, not the typed identifier.
            var response = await BookFlowClient.ReturnBookAsync(ReturnBookId).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Book returned successfully.");
            ShowBookReturnDialog = false;
            await RefreshBookIssueListAsync().ConfigureAwait(false);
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
            DisableBookReturnDialogPrimaryBtn = false;
            BookReturnDialogPrimaryBtnText = "Return";
        }
    }

    /// <summary>
    /// Fetches the member and that member's issued books for the issue dialog. On any failure it
    /// clears MemberId and hides the member panel, which also turns the Issue button off.
    /// </summary>
    private async Task LoadMemberDetailsAsync(int memberId, MemberType memberType)
    {
        try
        {
            ShowDetailsSpinner = true;
            switch (memberType)
            {
                case MemberType.Student:
                    // Both requests are started before awaiting, so they run at the same time. If
                    // either faults, WhenAll throws and control lands in one of the catch blocks.
                    var studentTask = StudentInfoesClient.GetStudentInfoAsync(memberId);
                    var bookFlowTask = BookFlowClient.GetBookIssuesByMemberIdAsync(memberId, MemberType.Student);
                    await Task.WhenAll(studentTask, bookFlowTask).ConfigureAwait(false);
                    // Result does not block here because WhenAll has already completed both tasks.
                    Student = studentTask.Result;
                    // The client answers a student not found with an empty one (no id): a failure like the not found it stands for.
                    if (Student.StudentID == 0) throw new HttpRequestException(null, null, HttpStatusCode.NotFound);
                    BookFlows = bookFlowTask.Result;
                    break;
                case MemberType.Staff:
                    var staffTask = EmployeeInfoClient.EmployeeInfoAsync(memberId);
                    var staffBookFlowTask = BookFlowClient.GetBookIssuesByMemberIdAsync(memberId, MemberType.Staff);
                    await Task.WhenAll(staffTask, staffBookFlowTask).ConfigureAwait(false);
                    // Staff results are stored as returned, with no id check like the student
                    // branch has.
                    Staff = staffTask.Result;
                    BookFlows = staffBookFlowTask.Result;
                    break;
            }
        }
        catch (HttpRequestException ex)
        {
            // Clearing the id is what marks the lookup as failed for the rest of the dialog.
            IssueBook.MemberId = 0;
            ShowMemberDetails = false;
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            IssueBook.MemberId = 0;
            ShowMemberDetails = false;
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowDetailsSpinner = false;
        }
    }

    /// <summary>
    /// Looks up a physical copy by barcode or book number and copies its BookId into IssueBook. On
    /// failure the book id goes back to 0 and the book panel hides.
    /// </summary>
    private async Task LoadIndividualBookAsync(string identifier)
    {
        try
        {
            ShowBookDetailsSpinner = true;
            IndividualBook = await IndividualBookClient.GetIndividualBookAsync(identifier).ConfigureAwait(false);
            // Together with a positive MemberId, this positive BookId turns the Issue button on.
            IssueBook.BookId = IndividualBook.BookId;
        }
        catch (HttpRequestException ex)
        {
            IssueBook.BookId = 0;
            ShowBookDetails = false;

            // A 404 gets its own message, and the return skips the general handler; the finally
            // block still clears the spinner.
            if (ex.StatusCode == HttpStatusCode.NotFound)
            {
                ToastService.ShowError("Book not found.");
                return;
            }

            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            IssueBook.BookId = 0;
            ShowBookDetails = false;
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowBookDetailsSpinner = false;
        }
    }

    /// <summary>
    /// Shows the panel first so its spinner appears during the load. The id comes from
    /// IssueBook.MemberId, which the numeric box's ValueChanged binding keeps current.
    /// </summary>
    private async Task OnMemberCodeInputAsync()
    {
        ShowMemberDetails = true;
        await LoadMemberDetailsAsync(IssueBook.MemberId, IssueBook.MemberType).ConfigureAwait(false);
    }

    /// <summary>
    /// Resetting MemberId stops a code typed for one member type from being submitted under the
    /// other. The panel then renders the Student or Staff object for the new type, which may come
    /// from an earlier lookup or be null.
    /// </summary>
    private void OnMemberTypeSelected(MemberType memberType)
    {
        IssueBook.MemberType = memberType;
        IssueBook.MemberId = 0;
    }

    /// <summary>
    /// Shows the book panel so its spinner can appear, then looks up the current BookIdentifier.
    /// </summary>
    private async Task OnBookNoChangedAsync()
    {
        ShowBookDetails = true;
        await LoadIndividualBookAsync(BookIdentifier).ConfigureAwait(false);
    }

    /// <summary>
    /// Looks up the current issue of the typed book for the return dialog. A 404 is reported as the
    /// book not being issued, and any failure clears ReturnBookId. It shares ShowDetailsSpinner
    /// with the member lookup.
    /// </summary>
    private async Task OnReturnBookNoChangedAsync()
    {
        try
        {
            ShowReturnBookDetails = true;
            ShowDetailsSpinner = true;
            BookFlow = await BookFlowClient.GetBookIssueByBookIdentifierAsync(BookIdentifier).ConfigureAwait(false);
            // This id is what enables the Return button and what SubmitBookReturnAsync sends.
            ReturnBookId = BookFlow.BookId;
        }
        catch (HttpRequestException ex)
        {
            ReturnBookId = 0;
            ShowReturnBookDetails = false;

            if (ex.StatusCode == HttpStatusCode.NotFound)
            {
                ToastService.ShowError("Book is not issued.");
                return;
            }

            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ReturnBookId = 0;
            ShowReturnBookDetails = false;
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowDetailsSpinner = false;
        }
    }

    /// <summary>
    /// Builds rows from the grid's SortedDataSource, so exports follow the order currently shown in
    /// the grid. If the grid has not rendered, data is null.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var data = BookIssueListGridView?.SortedDataSource
            ?.Select(x => new
            {
                x.BookId,
                x.BookTitle,
                x.Edition,
                x.Location,
                x.MemberType,
                x.MemberId,
                MemberName = $"{x.MemberFirstName} {x.MemberLastName}",
                x.DateOfFlow,
                x.DueDate,
            })
            .ToList<object>();

        // Nine headings for the nine properties projected above, in the same order: MemberName,
        // for example, falls under "Member Name".
        List<string> columns = new() { "Book No.", "Book Title", "Edition", "Location", "Member Type", "Member No.", "Member Name", "Date of Flow", "Due Date" };
        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        // The note names the current view and date range.
        await ExportService.ExportToPdfAsync<object>(columns, data, note: GenerateNote()).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The file name carries today's Nepali date after a fixed prefix.
        await ExportService.ExportToExcelAsync<object>(columns, data, 
            $"BookFlows_{NepDate.Extensions.Extensions.ToNepaliDate(DateTime.Now)}", note:GenerateNote()).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the export caption from the flow type and range: BookIssued gives "Book Issue List
    /// (FromDate - ToDate)", BookReturned gives "Book Return List (…)", and any other type gives
    /// "Book Flows (…)".
    /// </summary>
    private string GenerateNote()
    {
        return BookFlowType switch
        {
            BookFlowType.BookIssued => $"Book Issue List " +
                                       $"({FromDate} - {ToDate})",
            BookFlowType.BookReturned => $"Book Return List " +
                                        $"({FromDate} - {ToDate})",
            _ => $"Book Flows " +
                 $"({FromDate} - {ToDate})"
        };
    }

    /// <summary>
    /// Comparing with true treats a missing grid, a null source and an empty source alike as
    /// nothing to export.
    /// </summary>
    private bool DisableExportBtn() => BookIssueListGridView?.SortedDataSource?.Any() != true;

    /// <summary>
    /// Stores the picker's range and reloads. The picker gets FromDate and ToDate back on the next
    /// render.
    /// </summary>
    private async Task OnDateRangeChangedAsync(Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;

        await RefreshBookIssueListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// OnChanged handler of both book number boxes. It splits the work with OnIssueBookNoInputAsync
    /// and OnReturnBookNoInputAsync: those react on input once the text reaches
    /// ScomsConfig.BarcodeLength, while this one reacts only to shorter values. A given value is
    /// therefore looked up along one of the two paths.
    /// </summary>
    private async Task BookIdentifierChangedAsync(InputChanged arg)
    {
        BookIdentifier = arg.Value;

        if (BookIdentifier.Length < ScomsConfig.BarcodeLength)
        {
            // The open dialog decides the lookup: the issue dialog does a copy lookup, and
            // otherwise the current issue is looked up for a return.
            if (ShowBookIssueDialog)
            {
                await OnBookNoChangedAsync().ConfigureAwait(false);
                return;
            }

            await OnReturnBookNoChangedAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Date picker handler. A date before today is refused with a toast and leaves both BookDueDate
    /// and DaysLeft unchanged; otherwise DaysLeft becomes the whole days from now to that date.
    /// </summary>
    private void BookDueDateChanged(string date)
    {
        NepaliDate current = NepaliDate.Parse(date);
        if (current < NepaliDate.Now)
        {
            ToastService.ShowError("Due date cannot be before today.");
            return;
        }

        BookDueDate = date;
        // Example: picking the date seven days after today stores 7, which then shows in the Due
        // Days box.
        IssueBook.DaysLeft = current.Subtract(NepaliDate.Now).Days;
    }

    /// <summary>
    /// Due Days box handler. It stores the count and moves the due date to today plus that many
    /// days: 14 gives the date two weeks ahead, and 0 gives today.
    /// </summary>
    private void DaysLeftChanged(int days)
    {
        IssueBook.DaysLeft = days;
        NepaliDate dueDate = NepaliDate.Now;
        dueDate = dueDate.AddDays(days);
        BookDueDate = dueDate.ToString();
    }

    /// <summary>
    /// Input handler of the issue box. Once the text reaches the barcode length it looks the copy
    /// up, then selects the box text so the next scan replaces it.
    /// </summary>
    private async Task OnIssueBookNoInputAsync(string bookNo)
    {
        if (bookNo.Length >= ScomsConfig.BarcodeLength)
        {
            await OnBookNoChangedAsync().ConfigureAwait(false);
            await BookNoTextBox.FocusAndSelectAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The same pattern for the return box, running the issued-book lookup instead.
    /// </summary>
    private async Task OnReturnBookNoInputAsync(string bookNo)
    {
        if (bookNo.Length >= ScomsConfig.BarcodeLength)
        {
            await OnReturnBookNoChangedAsync().ConfigureAwait(false);
            await BookNoTextBox.FocusAndSelectAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Dropdown handler. It changes the flow type and reloads; the grid's Return Date column
    /// follows on the next render.
    /// </summary>
    private async Task BookFlowTypeChanged(BookFlowType bookFlowType)
    {
        BookFlowType = bookFlowType;
        await RefreshBookIssueListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// While loading, the spinner takes the place of the toolbar and grid. The three dialogs are
    /// added in both cases, so their ShowDialog values, not the spinner, decide whether they
    /// appear.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Loading Book Issues List");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }
        else
        {
            RenderToolbar(builder);
            RenderBookIssueGrid(builder);
        }

        RenderBookIssueDialog(builder);
        RenderBookReturnDialog(builder);
        RenderReIssueConfirmationDialog(builder);
    }

    /// <summary>
    /// Builds the card header: a button per menu action, the date range picker, a spacer, the
    /// status dropdown and the search box, nested three divs deep and closed at the end.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card");
        builder.AddAttribute(12, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "card-header py-1 px-2");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "d-flex gap-1 align-items-center");

        // Each click passes this component and the action's Function to
        // ActionService.HandleActionClick. Whether the button is disabled comes from
        // ActionService.DisableBtn with the action's Method.
        foreach (var action in SubMenu?.Actions ?? [])
        {
            // The lambda captures the foreach variable, which is a fresh variable per iteration in
            // C#, so each button keeps its own icon class.
            RenderFragment icon = iconBuilder =>
            {
                iconBuilder.OpenElement(26, "i");
                iconBuilder.AddAttribute(27, "class", action?.Icon);
                iconBuilder.CloseElement();
            };

            builder.OpenComponent<ScomsButton>(20);
            builder.AddComponentParameter(21, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(22, "Title", action?.Title);
            builder.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(24, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(25, "ChildContent", icon);
            builder.CloseComponent();
        }

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "d-flex gap-1");
        builder.OpenComponent<CYRODEXDateRangePicker>(32);
        builder.AddComponentParameter(33, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
        builder.AddComponentParameter(34, "Width", "400px");
        builder.AddComponentParameter(35, "MobileWidth", "100%");
        builder.AddComponentParameter(36, "FromDate", FromDate);
        builder.AddComponentParameter(37, "ToDate", ToDate);
        builder.CloseComponent();
        builder.CloseElement();

        // An auto-margin div that pushes the dropdown and search box to the far end of the flex
        // row.
        builder.AddMarkupContent(38, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(39, "div");
        builder.OpenComponent<ScomsDropdownList<BookFlowType, string>>(40);
        builder.AddComponentParameter(41, "EnableFilter", true);
        builder.AddComponentParameter(42, "SelectedValue", BookFlowType);
        builder.AddComponentParameter(43, "SelectedValueChanged", EventCallback.Factory.Create<BookFlowType>(this, BookFlowTypeChanged));
        // Items are the enum's member names. GetItemValue parses a name back into the enum, and
        // GetItemText shows EnumHelper.GetDescription of that value.
        builder.AddComponentParameter(44, "DataSource", (IEnumerable<string>)System.Enum.GetNames(typeof(BookFlowType)));
        builder.AddComponentParameter(45, "GetItemValue", new Func<string, BookFlowType>(item => System.Enum.Parse<BookFlowType>(item)));
        builder.AddComponentParameter(46, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(System.Enum.Parse<BookFlowType>(item))));
        builder.AddComponentParameter(47, "Placeholder", "Status");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(48, "div");
        builder.OpenComponent<ScomsTextBox>(49);
        builder.AddComponentParameter(50, "Placeholder", "Search");
        builder.AddComponentParameter(51, "IsClearable", true);
        // Each input is passed to the rendered grid's Search; no request to the book flow client
        // is made here.
        builder.AddComponentParameter(52, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => BookIssueListGridView.Search(text)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Declares the main grid with its columns and pagination, and captures its reference into
    /// BookIssueListGridView for search and export.
    /// </summary>
    private void RenderBookIssueGrid(RenderTreeBuilder builder)
    {
        // The grid hands each row to the template as object, so it is cast back. A row of another
        // type would render empty text rather than throw.
        RenderFragment<object> memberNameTemplate = context => templateBuilder =>
        {
            var item = context as DtoForBookFlowDashboard;
            templateBuilder.OpenElement(92, "span");
            templateBuilder.AddContent(93, item?.MemberFirstName);
            templateBuilder.AddContent(94, " ");
            templateBuilder.AddContent(95, item?.MemberLastName);
            templateBuilder.CloseElement();
        };

        RenderFragment columns = columnsBuilder =>
        {
            AddGridColumn(columnsBuilder, 70, "Book No.", "BookId");
            AddGridColumn(columnsBuilder, 73, "Title", "BookTitle");
            AddGridColumn(columnsBuilder, 76, "Edition", "Edition");
            AddGridColumn(columnsBuilder, 79, "Location", "Location");
            AddGridColumn(columnsBuilder, 82, "Member Type", "MemberType");
            AddGridColumn(columnsBuilder, 85, "Member No.", "MemberId");

            // The column is keyed on MemberFirstName, while the template shows first and last name
            // together.
            columnsBuilder.OpenComponent<GridColumn>(88);
            columnsBuilder.AddComponentParameter(89, "Heading", "Member Name");
            columnsBuilder.AddComponentParameter(90, "Field", "MemberFirstName");
            columnsBuilder.AddAttribute(91, "Template", memberNameTemplate);
            columnsBuilder.CloseComponent();

            AddGridColumn(columnsBuilder, 96, "Issue Date", "DateOfFlow");
            AddGridColumn(columnsBuilder, 99, "Due Date", "DueDate");

            // The Return Date column is left out in the issued view, whose rows come from the
            // issued-books endpoint.
            if (BookFlowType != BookFlowType.BookIssued)
            {
                AddGridColumn(columnsBuilder, 102, "Return Date", "ReturnedDate");
            }
        };

        builder.OpenComponent<ScomsGridView<DtoForBookFlowDashboard>>(60);
        builder.AddComponentParameter(61, "DataSource", (IEnumerable<DtoForBookFlowDashboard>)BookIssueList);
        builder.AddComponentParameter(62, "EnableSorting", true);
        builder.AddComponentParameter(63, "PageSize", PageSize);
        builder.AddComponentParameter(64, "EnablePagination", true);
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(66);
            gridBuilder.AddAttribute(67, "ChildContent", columns);
            gridBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(105, reference => BookIssueListGridView = (ScomsGridView<DtoForBookFlowDashboard>)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// Issue dialog shell. Its OnClose goes to SubmitBookIssueAsync, and its body is
    /// RenderBookIssueDialogContent.
    /// </summary>
    private void RenderBookIssueDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(120);
        builder.AddComponentParameter(121, "ShowDialog", ShowBookIssueDialog);
        builder.AddComponentParameter(122, "PrimaryButtonText", BookIssueDialogPrimaryBtnText);
        // The lifted comparisons give false when IssueBook is null, so before the first open only
        // the explicit flag can disable the button.
        builder.AddComponentParameter(123, "DisablePrimaryButton", DisableBookIssueDialogPrimaryBtn || IssueBook?.MemberId <= 0 || IssueBook?.BookId <= 0);
        builder.AddComponentParameter(124, "Width", "300px");
        builder.AddComponentParameter(125, "ShowAsPanel", true);
        builder.AddComponentParameter(126, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBookIssueAsync));
        builder.AddAttribute(127, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(128, "Issue Book")));
        builder.AddAttribute(129, "ChildContent", (RenderFragment)RenderBookIssueDialogContent);
        builder.CloseComponent();
    }

    private void RenderBookReturnDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(130);
        builder.AddComponentParameter(131, "ShowDialog", ShowBookReturnDialog);
        builder.AddComponentParameter(132, "PrimaryButtonText", BookReturnDialogPrimaryBtnText);
        // The Return button stays off until a lookup has set a positive ReturnBookId.
        builder.AddComponentParameter(133, "DisablePrimaryButton", DisableBookReturnDialogPrimaryBtn || ReturnBookId <= 0);
        builder.AddComponentParameter(134, "ShowAsPanel", true);
        builder.AddComponentParameter(135, "Width", "300px");
        builder.AddComponentParameter(136, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBookReturnAsync));
        builder.AddAttribute(137, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(138, "Return Book")));
        builder.AddAttribute(139, "ChildContent", (RenderFragment)RenderBookReturnDialogContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Yes/No dialog shown after a successful issue; OnClose goes to HandleReIssueBookAsync.
    /// </summary>
    private void RenderReIssueConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(140);
        builder.AddComponentParameter(141, "ShowDialog", ShowReIssueConfirmationDialog);
        builder.AddComponentParameter(142, "PrimaryButtonText", "Yes");
        builder.AddComponentParameter(143, "SecondaryButtonText", "No");
        builder.AddComponentParameter(144, "OnClose", EventCallback.Factory.Create<bool>(this, HandleReIssueBookAsync));
        builder.AddAttribute(145, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(146, "Confirmation")));
        builder.AddAttribute(147, "ChildContent", (RenderFragment)(contentBuilder =>
            contentBuilder.AddMarkupContent(148, "<p>Do you want to issue another book to same member?</p>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Body of the issue dialog. It contains the member type radios, the member code, the book
    /// number, due days, the due date, then the member panel and the book panel, each shown only
    /// once its lookup has been started.
    /// </summary>
    private void RenderBookIssueDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "mb-1");
        builder.OpenComponent<ScomsRadioGroup<MemberType>>(202);
        builder.AddComponentParameter(203, "SelectedOption", IssueBook.MemberType);
        builder.AddComponentParameter(204, "SelectedOptionChanged", EventCallback.Factory.Create<MemberType>(this, OnMemberTypeSelected));
        builder.AddAttribute(205, "ChildContent", (RenderFragment)(radioBuilder =>
        {
            AddMemberTypeRadio(radioBuilder, 206, MemberType.Student, "Student");
            AddMemberTypeRadio(radioBuilder, 210, MemberType.Staff, "Staff");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(220, "div");
        builder.AddAttribute(221, "class", "mb-1");
        builder.OpenComponent<ScomsNumericTextBox<int>>(222);
        builder.AddComponentParameter(223, "Placeholder", "Member Code");
        builder.AddComponentParameter(224, "Label", "Member Code");
        builder.AddComponentParameter(225, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(226, "FloatingLabel", true);
        // OnMemberCodeInputAsync reads IssueBook.MemberId, so it relies on the ValueChanged
        // binding below having already stored the typed value.
        builder.AddComponentParameter(227, "OnChanged", EventCallback.Factory.Create<int>(this, OnMemberCodeInputAsync));
        builder.AddComponentParameter(228, "Value", IssueBook.MemberId);
        builder.AddComponentParameter(229, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => IssueBook.MemberId = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(230, "div");
        builder.AddAttribute(231, "class", "mb-1");
        AddBookNoTextBox(builder, 232, OnIssueBookNoInputAsync);
        builder.CloseElement();

        builder.OpenElement(245, "div");
        builder.AddAttribute(246, "class", "mb-1");
        builder.OpenComponent<ScomsNumericTextBox<int>>(247);
        builder.AddComponentParameter(248, "Placeholder", "Due Days");
        builder.AddComponentParameter(249, "Label", "Due Days");
        builder.AddComponentParameter(250, "FloatingLabel", true);
        // There is no OnChanged here; DaysLeftChanged recomputes the due date on every value
        // change.
        builder.AddComponentParameter(251, "ValueChanged", EventCallback.Factory.Create<int>(this, DaysLeftChanged));
        builder.AddComponentParameter(252, "Value", IssueBook.DaysLeft);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(253, "div");
        builder.AddAttribute(254, "class", "mb-1");
        builder.AddMarkupContent(255, "<label class=\"scoms-label\">Due Date</label>");
        builder.OpenComponent<DatePickerComponent>(256);
        builder.AddComponentParameter(257, "OnSelect", EventCallback.Factory.Create<string>(this, BookDueDateChanged));
        builder.AddComponentParameter(258, "SelectedDate", BookDueDate);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(260, "div");
        // The panel appears once a member lookup starts. While loading it shows only a spinner,
        // and then the member card plus the history grid.
        if (ShowMemberDetails)
        {
            if (ShowDetailsSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(261);
                builder.CloseComponent();
            }
            else
            {
                RenderMemberDetails(builder);
                RenderBooksIssuedHistory(builder);
            }
        }
        builder.CloseElement();

        builder.OpenElement(340, "div");
        builder.AddAttribute(341, "class", "mt-2");
        if (ShowBookDetails)
        {
            if (ShowBookDetailsSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(342);
                builder.CloseComponent();
            }
            else
            {
                // Lines for a failed lookup never show, because the failure path hides this panel.
                RenderBookInfo(builder, 343,
                    ("Title: ", IndividualBook?.BookTitle),
                    ("Volume: ", IndividualBook?.BookVolume),
                    ("Edition: ", IndividualBook?.Edition));
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Draws the card for whichever member type is selected. A null member renders nothing, and the
    /// break comes before OpenMemberCard, so there is no unmatched close.
    /// </summary>
    private void RenderMemberDetails(RenderTreeBuilder builder)
    {
        switch (IssueBook.MemberType)
        {
            case MemberType.Student:
                if (Student == null)
                {
                    break;
                }

                OpenMemberCard(builder, 262, ScomsConfig.StudentProfilePictureBaseUrl, Student.Photo, Student.FirstName, Student.LastName);
                AddDetailRow(builder, 272, "ID:", Student.StudentID);
                AddDetailRow(builder, 278, "Name:", $"{Student.FirstName} {Student.LastName}");

                // Only the first detail record is checked; an IsActive of "D" adds the dropped-out
                // warning inside the card.
                if (Student.StudentDetails?.FirstOrDefault()?.IsActive == "D")
                {
                    builder.AddMarkupContent(284, "<p class=\"text-danger\">*Student is dropped out</p>");
                }

                // Closes the card div that OpenMemberCard left open.
                builder.CloseElement();
                break;
            case MemberType.Staff:
                if (Staff == null)
                {
                    break;
                }

                OpenMemberCard(builder, 285, ScomsConfig.EmployeeProfilePictureBaseUrl, Staff.Photo, Staff.FirstName, Staff.LastName);
                AddDetailRow(builder, 295, "Name:", $"{Staff.FirstName} {Staff.LastName}");
                builder.CloseElement();
                break;
        }
    }

    /// <summary>
    /// A header card and then a sortable grid of the member's issued books, limited to 180px in
    /// height so long histories scroll.
    /// </summary>
    private void RenderBooksIssuedHistory(RenderTreeBuilder builder)
    {
        builder.OpenElement(310, "div");
        builder.AddAttribute(311, "class", "mt-1");
        builder.AddMarkupContent(312, "<div class=\"card\"><div class=\"card-header p-1\"><div class=\"d-flex gap-1\"><span><i class=\"fa fa-book\"></i></span><span>Books Issued History</span></div></div></div>");
        builder.OpenComponent<ScomsGridView<DtoForBookFlowDashboard>>(313);
        builder.AddComponentParameter(314, "DataSource", (IEnumerable<DtoForBookFlowDashboard>)BookFlows);
        builder.AddComponentParameter(315, "TextWrap", true);
        builder.AddComponentParameter(316, "MaxHeight", "180px");
        builder.AddComponentParameter(317, "EnableSorting", true);
        builder.AddAttribute(318, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(319);
            gridBuilder.AddAttribute(320, "ChildContent", (RenderFragment)(columnsBuilder =>
            {
                AddGridColumn(columnsBuilder, 321, "Book No", "BookId");
                AddGridColumn(columnsBuilder, 324, "Title", "BookTitle");
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Body of the return dialog: the book number box and, after a lookup, the member card and book
    /// info taken from the BookFlow result.
    /// </summary>
    private void RenderBookReturnDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(400, "div");
        builder.AddAttribute(401, "class", "mb-1");
        AddBookNoTextBox(builder, 402, OnReturnBookNoInputAsync);
        builder.CloseElement();

        builder.OpenElement(420, "div");
        builder.AddAttribute(421, "class", "mt-2");
        if (ShowReturnBookDetails)
        {
            if (ShowDetailsSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(422);
                builder.CloseComponent();
            }
            else
            {
                // Student members use the student picture base, and any other member type uses the
                // employee one.
                var pictureBaseUrl = BookFlow?.MemberType == MemberType.Student
                    ? ScomsConfig.StudentProfilePictureBaseUrl
                    : ScomsConfig.EmployeeProfilePictureBaseUrl;

                OpenMemberCard(builder, 423, pictureBaseUrl, BookFlow?.ProfilePictureUrl, BookFlow?.MemberFirstName, BookFlow?.MemberLastName);
                AddDetailRow(builder, 433, "ID:", BookFlow?.MemberId);
                AddDetailRow(builder, 439, "Name:", $"{BookFlow?.MemberFirstName} {BookFlow?.MemberLastName}");
                // Closes the card div that OpenMemberCard left open.
                builder.CloseElement();

                RenderBookInfo(builder, 445,
                    ("Title: ", BookFlow?.BookTitle),
                    ("Volume: ", BookFlow?.Volume),
                    ("Edition: ", BookFlow?.Edition),
                    ("Category: ", BookFlow?.CategoryName));
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Adds the masked book number box used by both dialogs, at offsets +0 to +11 from sequence.
    /// The caller's onInput handles full-length scans, and BookIdentifierChangedAsync handles
    /// shorter typed values.
    /// </summary>
    private void AddBookNoTextBox(RenderTreeBuilder builder, int sequence, Func<string, Task> onInput)
    {
        builder.OpenComponent<ScomsMaskTextBox>(sequence);
        builder.AddComponentParameter(sequence + 1, "Placeholder", "Barcode/Book No.");
        builder.AddComponentParameter(sequence + 2, "Label", "Barcode/Book No.");
        builder.AddComponentParameter(sequence + 3, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(sequence + 4, "FloatingLabel", true);
        builder.AddComponentParameter(sequence + 5, "Mask", "0000000000000000");
        builder.AddComponentParameter(sequence + 6, "OnInput", EventCallback.Factory.Create<string>(this, onInput));
        builder.AddComponentParameter(sequence + 7, "OnChanged", EventCallback.Factory.Create<InputChanged>(this, BookIdentifierChangedAsync));
        builder.AddComponentParameter(sequence + 8, "Value", BookIdentifier);
        builder.AddComponentParameter(sequence + 9, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BookIdentifier = value));
        // The expression points at BookIdentifier, so both dialogs bind the same field.
        builder.AddComponentParameter(sequence + 10, "ValueExpression", (Expression<Func<string>>)(() => BookIdentifier));
        builder.AddComponentReferenceCapture(sequence + 11, reference => BookNoTextBox = (ScomsMaskTextBox)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// One radio option, using offsets +0 to +3, with the option's text as its content.
    /// </summary>
    private static void AddMemberTypeRadio(RenderTreeBuilder builder, int sequence, MemberType value, string text)
    {
        builder.OpenComponent<ScomsRadio<MemberType>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(sequence + 3, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// One plain grid column bound by field name, using offsets +0 to +2.
    /// </summary>
    private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.CloseComponent();
    }

    // Leaves the card element open; the caller adds the detail rows and closes it.
    private static void OpenMemberCard(RenderTreeBuilder builder, int sequence, string pictureBaseUrl, string photo, string firstName, string lastName)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "mb-1 p-2 d-flex align-items-center flex-column");
        builder.AddAttribute(sequence + 2, "style", "border: 1px solid lightgray; border-radius: 20px");
        builder.OpenElement(sequence + 3, "div");
        builder.AddAttribute(sequence + 4, "class", "d-flex align-items-center my-1");
        builder.OpenComponent<ScomsPersona>(sequence + 5);
        builder.AddComponentParameter(sequence + 6, "Size", "180px");
        // Without a photo no image URL is set and the initials are drawn larger. With one, the URL
        // is the base followed by the photo value.
        if (string.IsNullOrWhiteSpace(photo))
        {
            builder.AddComponentParameter(sequence + 7, "FontSize", "80px");
        }
        else
        {
            builder.AddComponentParameter(sequence + 8, "ImageUrl", pictureBaseUrl + photo);
        }
        builder.AddComponentParameter(sequence + 9, "Initials", GetInitials(firstName, lastName));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// A label and value row using offsets +0 to +5. The label goes in as markup, while the value
    /// is added as content and rendered as text.
    /// </summary>
    private static void AddDetailRow(RenderTreeBuilder builder, int sequence, string label, object value)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "d-flex justify-content-between");
        builder.AddMarkupContent(sequence + 2, $"<span>{label}</span>");
        builder.OpenElement(sequence + 3, "span");
        builder.AddAttribute(sequence + 4, "class", "ms-1");
        builder.AddContent(sequence + 5, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A bordered "Book Info" block with one paragraph per label and value pair, using offsets +0
    /// to +7.
    /// </summary>
    private static void RenderBookInfo(RenderTreeBuilder builder, int sequence, params (string Label, string Value)[] lines)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "style", "border: 1px solid lightgray; border-radius: 20px");
        builder.AddAttribute(sequence + 2, "class", "p-2");
        builder.AddMarkupContent(sequence + 3, "<h6 class=\"mb-1 fw-bold\">Book Info:</h6>");
        builder.OpenElement(sequence + 4, "div");
        // Every line reuses the same sequence numbers, as render tree loops do, so the count of
        // lines can vary between renders.
        foreach (var (label, value) in lines)
        {
            builder.OpenElement(sequence + 5, "p");
            builder.AddContent(sequence + 6, label);
            builder.AddContent(sequence + 7, value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Takes the first character of each name: "Alpha" and "Beta" give "AB". A null name adds
    /// nothing, so (null, "Beta") gives "B".
    /// </summary>
    private static string GetInitials(string firstName, string lastName)
        => string.Concat(firstName?.Substring(0, 1), lastName?.Substring(0, 1));
}
