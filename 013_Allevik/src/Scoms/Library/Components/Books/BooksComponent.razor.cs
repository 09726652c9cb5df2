/*
 * Drives a library books screen in Blazor. On start it loads the book list; clicking a book loads
 * its detail records into a second grid, and clicking a detail opens a dialog for its individual
 * copies. Entry panels add, edit or duplicate books and book details. Each panel first loads the
 * record and its lookup lists concurrently, then submits it and refreshes the matching grid.
 * Nested publisher and author panels feed new ids back into the open detail. Both entry panels
 * share ShowEntryPanelSpinner, and the Book, BookDetail and AuthorIds fields hold the edit state
 * between opening and submitting.
 */
using System.Net.Http;
using NepDate;
using NepDate.Extensions;
using CYRODEX.UI.Components.Interface;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Library.Components.Setup;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Components.Books;

public partial class BooksComponent
{
    [Inject]
    public IIndividualBookClient IndividualBookClient { get; set; }

    [Inject]
    public ICustomersClient CustomersClient { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IBookDetailClient BookDetailClient { get; set; }

    [Inject]
    public IAuthorClient AuthorClient { get; set; }

    [Inject]
    public IBookCategoryClient BookCategoryClient { get; set; }

    [Inject]
    public IEditorClient EditorClient { get; set; }

    [Inject]
    public ILanguageClient LanguageClient { get; set; }

    [Inject]
    public IPublisherClient PublisherClient { get; set; }

    [Inject]
    public ISectorClient SectorClient { get; set; }

    [Inject]
    public ISubSectorClient SubSectorClient { get; set; }

    [Inject]
    public IBookClient BookClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Bound to the books grid and replaced on each refresh; it stays null until the first
    /// successful load.
    /// </summary>
    public List<DtoForBook> Books { get; set; }
    public ScomsGridView<DtoForBook> BooksGridView { get; set; }
    /// <summary>
    /// Row count that the browser-side calculatePageSize function returns during initialization.
    /// </summary>
    public int PageSize { get; set; }

    public ScomsGridView<DtoForBookDetail> BookDetailsGridView { get; set; } = new();

    public DtoForSubMenus SubMenu { get; set; }

    public bool ShowSpinner { get; set; }

    /// <summary>
    /// The detail row whose individual copies the dialog shows; it is set when a detail grid row is
    /// clicked.
    /// </summary>
    public DtoForBookDetail BookDetailForIndividualBooks { get; set; }
    public bool ShowIndividualBookDialog { get; set; }

    public bool ShowBookEntryPanel { get; set; }
    public bool ShowBookDetailEntryPanel { get; set; }
    public bool DisableBookEntryPanelPrimaryBtn { get; set; }
    public bool DisableBookDetailEntryPanelPrimaryBtn { get; set; }
    public string BookEntryPanelPrimaryBtnText { get; set; }
    public string BookDetailEntryPanelPrimaryBtnText { get; set; }
    public string EntryPanelTitle { get; set; }
    public string BookDetailEntryPanelTitle { get; set; }
    public bool ShowEntryPanelSpinner { get; set; }
    public DtoForBook Book { get; set; }
    public DtoForBookDetail BookDetail { get; set; }
    public List<DtoForAuthor> Authors { get; set; }
    public IEnumerable<DtoForBookDetail> BookDetails { get; set; }
    public List<DtoForBookCategory> Categories { get; set; }
    public List<DtoForBookEditor> Editors { get; set; }
    public List<DtoForLanguage> Languages { get; set; }
    public List<DtoForSector> Sectors { get; set; }
    public List<DtoForSubSector> SubSectors { get; set; }
    public List<DtoForPublisher> Publishers { get; set; }

    /// <summary>
    /// Author ids selected in the detail panel. They are turned into DtoForAuthor objects only when
    /// the detail is submitted.
    /// </summary>
    public List<int> AuthorIds { get; set; }

    public bool ShowPublisherPanel { get; set; }
    public bool ShowAuthorPanel { get; set; }

    public List<CustomersDto> Suppliers { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // An HttpRequestException gets exactly one retry of the whole load; a second one is
        // reported and ends the loop. Any other exception shows a toast and is not retried.
        // RefreshBooksAsync catches its own HTTP errors, so those never reach this retry.
        bool hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // ConfigureAwait(false) lets the continuations here resume off the renderer's
                // context. That is why UI updates elsewhere go through
                // InvokeAsync(StateHasChanged).
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                await RefreshBooksAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException exception)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(exception, ToastService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        } while (retry);
    }

    private async Task RefreshBooksAsync()
    {
        try
        {
            ShowSpinner = true;
            Books = await BookClient.GetBooksAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Re-renders on the component's dispatcher whatever the outcome, so the spinner clears
            // after a failure too.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task RefreshBookDetailsAsync()
    {
        try
        {
            BookDetailsGridView.ShowSpinner = true;
            // The grid pulls its rows from its own data loader, so only its spinner flag is
            // managed here.
            await BookDetailsGridView.RefreshDataAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            BookDetailsGridView.ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Opens the individual book dialog for the clicked detail. Closing it refreshes the detail
    /// grid, because copies may have changed.
    /// </summary>
    private void OnGridRowClicked(DtoForBookDetail bookDetail)
    {
        BookDetailForIndividualBooks = bookDetail;
        ShowIndividualBookDialog = true;
        InvokeAsync(StateHasChanged);
    }

    private async Task OnAddBookAsync()
    {
        await OpenBookEntryPanelAsync(new DtoForBook()).ConfigureAwait(false);
    }

    /// <summary>
    /// A NameId of 0 or less means a new book: the panel gets a fresh DtoForBook and "Add" labels.
    /// Otherwise the book is re-fetched from the server, so edits apply to that copy and not to the
    /// grid row.
    /// </summary>
    private async Task OpenBookEntryPanelAsync(DtoForBook book)
    {
        try
        {
            ShowBookEntryPanel = true;
            ShowEntryPanelSpinner = true;
            DisableBookEntryPanelPrimaryBtn = false;

            //set button text
            BookEntryPanelPrimaryBtnText = book.NameId <= 0 ? "Add" : "Update";

            //set entry panel title
            EntryPanelTitle = book.NameId <= 0 ? "Add Book" : "Update Book";
            Book = book.NameId <= 0 ? new DtoForBook() : await BookClient.GetBookAsync(book.NameId).ConfigureAwait(false);

            // Fetch all book related data
            var categoryTask = BookCategoryClient.GetCategoriesAsync();

            var editorTask = EditorClient.GetEditorsAsync();

            var languageTask = LanguageClient.GetLanguagesAsync();

            var sectorTask = SectorClient.GetSectorsAsync();

            var subSectorTask = SubSectorClient.GetSubSectorsAsync();

            // Wait for all of them to complete concurrently
            await Task.WhenAll(categoryTask, editorTask, languageTask, sectorTask, subSectorTask).ConfigureAwait(false);

            // Assign the results back to your properties
            Categories = categoryTask.Result;
            Editors = editorTask.Result;
            Languages = languageTask.Result;
            Sectors = sectorTask.Result;
            SubSectors = subSectorTask.Result;
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowEntryPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// With isDuplicate the existing detail is loaded in full and then stripped of its identity, so
    /// submitting it creates a new record. Example: duplicating DetailId 42 shows "Add Book
    /// Detail", fetches record 42, then sets DetailId to 0 and clears BillNo.
    /// </summary>
    private async Task OpenBookDetailEntryPanelAsync(DtoForBookDetail bookDetail, bool isDuplicate = false)
    {
        try
        {
            ShowBookDetailEntryPanel = true;
            ShowEntryPanelSpinner = true;
            DisableBookDetailEntryPanelPrimaryBtn = false;

            BookDetailEntryPanelTitle = bookDetail.DetailId <= 0 || isDuplicate ? "Add Book Detail" : "Update Book Detail";
            BookDetailEntryPanelPrimaryBtnText = bookDetail.DetailId <= 0 || isDuplicate ? "Add" : "Update";

            // A new detail keeps the parent book's NameId and starts with today's Nepali date as a
            // string and the first configured currency symbol. That symbol is null if none are
            // configured, which keeps submit disabled unless the book is internal.
            BookDetail = bookDetail.DetailId <= 0 ? new DtoForBookDetail()
            {
                NameId = bookDetail.NameId,
                RecDate = NepaliDate.Now.ToString(),
                CurSymbol = ScomsConfig.CurrencySymbols.FirstOrDefault()

            } : await BookDetailClient.GetBookDetailAsync(bookDetail.DetailId).ConfigureAwait(false);

            var authorTask = AuthorClient.GetAuthorsAsync();

            var publisherTask = PublisherClient.GetPublishersAsync();

            var supplierTask = CustomersClient.GetCusSupListAsync();

            await Task.WhenAll(authorTask, publisherTask, supplierTask).ConfigureAwait(false);

            Authors = authorTask.Result;
            Publishers = publisherTask.Result;
            Suppliers = supplierTask.Result;

            // Authors are read from the passed-in row, not the fetched record. A null Authors
            // gives an empty list, so OnAuthorSubmitAsync can add to it.
            AuthorIds = bookDetail?.Authors?.Select(x => x.AuthorId).ToList() ?? new List<int>();

            // The duplicate reset comes after the fetch, so it overwrites the loaded values rather
            // than being replaced by them.
            if (isDuplicate)
            {
                BookDetail.DetailId = 0;
                BookDetail.BillNo = "";
                BookDetail.RecDate = NepaliDate.Now.ToString();
                BookDetail.CurSymbol = ScomsConfig.CurrencySymbols.FirstOrDefault();
            }
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowEntryPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// A false status means the panel was cancelled: it closes without saving. On a server
    /// rejection the panel stays open with the message, and finally still re-enables the button.
    /// </summary>
    private async Task SubmitBookEntryPanelAsync(bool status)
    {
        if (!status)
        {
            ShowBookEntryPanel = false;
            return;
        }

        try
        {
            //update ui
            DisableBookEntryPanelPrimaryBtn = true;
            BookEntryPanelPrimaryBtnText = "Processing...";

            var response = await BookClient.SubmitBookAsync(Book).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Book saved successfully.");
            ShowBookEntryPanel = false;
            // Reloads the book list so the saved book appears in the grid.
            await RefreshBooksAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            DisableBookEntryPanelPrimaryBtn = false;
            BookEntryPanelPrimaryBtnText = Book.NameId <= 0 ? "Add Book" : "Update Book";
        }
    }

    private async Task SubmitBookDetailEntryPanelAsync(bool status)
    {
        if (!status)
        {
            ShowBookDetailEntryPanel = false;
            return;
        }

        try
        {
            //update ui
            DisableBookDetailEntryPanelPrimaryBtn = true;
            BookDetailEntryPanelPrimaryBtnText = "Processing...";

            // Only the ids are sent; each DtoForAuthor carries nothing but AuthorId.
            BookDetail.Authors = AuthorIds.Select(x => new DtoForAuthor()
            {
                AuthorId = x
            }).ToList();

            var response = await BookDetailClient.SubmitBookDetailAsync(BookDetail).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Book detail saved successfully.");
            ShowBookDetailEntryPanel = false;
            // Reloads the detail grid from its loader so the saved detail shows.
            await RefreshBookDetailsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            DisableBookDetailEntryPanelPrimaryBtn = false;
            // Runs after a rejected submit too, so the button never stays on "Processing...".
            BookDetailEntryPanelPrimaryBtnText = BookDetail.DetailId <= 0 ? "Add Book Detail" : "Update Book Detail";
        }
    }

    private void OnAuthorsChanged(IEnumerable<int> authorIds)
    {
        AuthorIds = authorIds.ToList();
    }

    /// <summary>
    /// Submit stays disabled while the title is blank or any of the four lookup ids is 0 or less.
    /// With a null Book, the lifted comparisons are false, but IsNullOrWhiteSpace(null) is true, so
    /// it stays disabled.
    /// </summary>
    private bool DisableBookSubmitBtn() =>
        string.IsNullOrWhiteSpace(Book?.Title)
        || Book?.CategoryId <= 0
        || Book?.LanguageId <= 0
        || Book?.SectorId <= 0
        || Book?.SubSectorId <= 0;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so PublisherId is always required, while BillNo, RecDate,
    /// CurSymbol and SupplierId are required only when InternalBook is not true. A null
    /// InternalBook counts as not internal. Example: InternalBook true, PublisherId 3 and an empty
    /// BillNo leave submit enabled; the same with InternalBook false disables it.
    /// </summary>
    private bool DisableBookDetailSubmitBtn() =>
        BookDetail?.PublisherId <= 0
        || string.IsNullOrWhiteSpace(BookDetail?.BillNo) && BookDetail?.InternalBook != true
        || string.IsNullOrWhiteSpace(BookDetail?.RecDate) && BookDetail?.InternalBook != true
        || string.IsNullOrWhiteSpace(BookDetail?.CurSymbol) && BookDetail?.InternalBook != true
        || BookDetail?.SupplierId <= 0 && BookDetail?.InternalBook != true;

    /// <summary>
    /// Uses the headings of the visible columns and the visible rows. Both are null if the grid has
    /// not been bound yet; the same tuple feeds both exports.
    /// </summary>
    private (List<string> Columns, List<object> Data) PrepareExportData()
    {
        var columns = BooksGridView?.GetVisibleColumns()?.Select(x => x.Heading)?.ToList();
        var data = BooksGridView?.GetVisibleData();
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
        // The file name carries the current date converted to the Nepali calendar by the NepDate
        // extension.
        var filename = $"Books_{DateTime.Now.ToNepaliDate()}";
        await ExportService.ExportToExcelAsync(columns, data, filename).ConfigureAwait(false);
    }

    /// <summary>
    /// Enabled only when the grid's sorted data has at least one row. A null grid or null data both
    /// count as empty.
    /// </summary>
    private bool DisableExportBtn() => !(BooksGridView?.SortedDataSource?.Any() == true);

    private void AddPublisher()
    {
        ShowPublisherPanel = true;
    }

    /// <summary>
    /// After a successful save, the publisher list is reloaded so the new entry exists in the
    /// dropdown before its id is selected. Selecting the id first could leave the selection with no
    /// matching option.
    /// </summary>
    private async Task OnPublisherSubmitAsync(PublisherEntryComponent.PublisherDialogResult publisherDialog)
    {
        if (!publisherDialog.Status)
        {
            ShowPublisherPanel = false;
            return;
        }

        try
        {
            Publishers = await PublisherClient.GetPublishersAsync().ConfigureAwait(false);
            BookDetail.PublisherId = publisherDialog.PublisherId;
            ShowPublisherPanel = false;
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
    }

    private async Task OnAuthorSubmitAsync(AuthorEntryComponent.AuthorDialogResult authorDialog)
    {
        if (!authorDialog.Status)
        {
            ShowAuthorPanel = false;
            return;
        }

        try
        {
            Authors = await AuthorClient.GetAuthorsAsync().ConfigureAwait(false);
            // Adds the new author to the current selection. AuthorIds was set to a non-null list
            // when the detail panel opened.
            AuthorIds.Add(authorDialog.AuthorId);
            ShowAuthorPanel = false;
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
    }


    private void AddAuthor()
    {
        ShowAuthorPanel = true;
    }

    /// <summary>
    /// Stores the clicked book's details in BookDetails; LoadBookDetailsAsync fetches the same data
    /// for the grid's loader.
    /// </summary>
    private async Task OnBookGridRowClickedAsync(DtoForBook book)
    {
        try
        {
            BookDetailsGridView.ShowSpinner = true;
            BookDetails = await BookDetailClient.GetBookDetailsAsync(book.NameId).ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            BookDetailsGridView.ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Date picker callback. Writing RecDate here keeps the required-field check in
    /// DisableBookDetailSubmitBtn current.
    /// </summary>
    private void OnRecDateSelect(string date)
    {
        BookDetail.RecDate = date;
    }

    /// <summary>
    /// The dialog is hidden first, then the detail grid is refreshed so changes made in it show up.
    /// </summary>
    private async Task IndividualBookDialogClosedAsync()
    {
        ShowIndividualBookDialog = false;
        await RefreshBookDetailsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Any caught error yields an empty collection, so the grid shows no rows instead of failing.
    /// finally clears the spinner before either return takes effect.
    /// </summary>
    private async Task<IEnumerable<DtoForBookDetail>> LoadBookDetailsAsync(DtoForBook book)
    {
        try
        {
            BookDetailsGridView.ShowSpinner = true;
            return await BookDetailClient.GetBookDetailsAsync(book.NameId).ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            BookDetailsGridView.ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }

        return [];
    }

    /// <summary>
    /// Opens the detail panel in duplicate mode, so the saved result becomes a new detail rather
    /// than an update.
    /// </summary>
    private async Task OpenDuplicateBookDetailAsync(DtoForBookDetail bookDetail)
    {
        await OpenBookDetailEntryPanelAsync(bookDetail, true).ConfigureAwait(false);
    }
}
