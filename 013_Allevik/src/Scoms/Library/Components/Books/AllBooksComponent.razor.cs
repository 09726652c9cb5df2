/*
 * Loads a paged, filtered list of individual books together with the publisher, author and
 * category lookups, and reloads that list whenever the status, search text, page, sort or a lookup
 * filter changes. Every handler edits the one shared IndividualBookFilter and then calls
 * RefreshIndividualBooksAsync, which fetches again with that filter. The status, search and lookup
 * handlers reset the page number, while the page and sort handlers keep it. Exports go through
 * PrepareExportDataAsync, which builds column titles and flat rows for the export service.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Helper;
using System.Linq;
using static Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Scoms.Library.DtoForIndividualBook>;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using CYRODEX.Shared.Dtos.Response;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http;
namespace Allevik.Scoms.Library.Components.Books
{
    public partial class AllBooksComponent : ComponentBase
    {


        [Inject]
        public IPublisherClient PublisherClient { get; set; }
        [Inject]
        public IAuthorClient AuthorClient { get; set; }
        [Inject]
        public IBookCategoryClient BookCategoryClient { get; set; }

        [Inject]
        public DebounceService DebounceService { get; set; }
        [Inject]
        public IExportService ExportService { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public IIndividualBookClient IndividualBookClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public IJSRuntime JsRuntime { get; set; }


        /// <summary>
        /// The single mutable filter that every handler changes and every list fetch sends; its
        /// page size is set once during initialization from the browser.
        /// </summary>
        public IndividualBookFilter IndividualBookFilter { get; set; } = new IndividualBookFilter();
        /// <summary>
        /// Holds the last sort field and mode copied from the grid; OnBookSortAsync is the only
        /// code shown that writes it.
        /// </summary>
        private GridSort GridSort { get; set; } = new GridSort();
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }

        public IEnumerable<DtoForIndividualBook>? IndividualBookList { get; set; }
        /// <summary>
        /// Its ShowSpinner flag is turned on and off around each refresh, and DisableExportBtn
        /// reads its SortedDataSource.
        /// </summary>
        public ScomsGridView<DtoForIndividualBook> IndividualBooksGridView { get; set; } = new ScomsGridView<DtoForIndividualBook>();
        public DtoForSubMenus SubMenu { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public bool ShowExportSpinner { get; set; }
        public List<DtoForPublisher>? Publishers { get; set; }
        public List<DtoForBookCategory> Categories { get; set; }
        public List<DtoForAuthor> Authors { get; set; }
        public bool ShowSpinner { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // Reads the organisation info stored under the "orgnInfo" key in browser local
                // storage.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                // Must run before the books request is started below, because that request is
                // built from this filter and uses its page size.
                IndividualBookFilter.PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                // The four requests are started without awaiting each one, so they run at the same
                // time and are then awaited together.
                var publishersTask = PublisherClient.GetPublishersAsync();
                var authorsTask = AuthorClient.GetAuthorsAsync();
                var categoriesTask = BookCategoryClient.GetCategoriesAsync();
                var individualBooksTask = IndividualBookClient.GetIndividualBooksAsync(IndividualBookFilter);

                // If any request fails, WhenAll throws and none of the four assignments below run,
                // so all four lists stay null, including those whose requests succeeded.
                await Task.WhenAll(publishersTask, authorsTask, categoriesTask, individualBooksTask).ConfigureAwait(false);

                Publishers = publishersTask.Result;
                Authors = authorsTask.Result;
                Categories = categoriesTask.Result;
                IndividualBookList = individualBooksTask.Result;
            }
            catch (HttpRequestException ex)
            {
                // HttpRequestException is caught before the general Exception so the shared helper
                // handles it instead of the plain message toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs in finally so the page spinner is cleared on failure as well as on success.
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// Replaces the book list with the result for the current filter; on failure the previous
        /// list is kept and a toast is shown.
        /// </summary>
        private async Task RefreshIndividualBooksAsync()
        {
            try
            {
                IndividualBooksGridView.ShowSpinner = true;
                IndividualBookList = await IndividualBookClient.GetIndividualBooksAsync(IndividualBookFilter).ConfigureAwait(false);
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
                IndividualBooksGridView.ShowSpinner = false;
                // InvokeAsync hands the re-render to the component's dispatcher, because after
                // ConfigureAwait(false) the code may no longer be running on the renderer's
                // context.
                InvokeAsync(StateHasChanged);
            }
        }
        private async Task<(List<string> columns, List<object> data)> PrepareExportDataAsync()
        {
            try
            {
                ShowExportSpinner = true;
                IEnumerable<DtoForIndividualBook>? dataList = null;

                // Both sides are nullable, so a null or empty list makes the comparison false and
                // takes the fetch branch. Example: TotalCount 25 with 25 rows loaded reuses the
                // page; TotalCount 120 with 20 rows loaded fetches again.
                if (IndividualBookList?.FirstOrDefault()?.TotalCount <= IndividualBookList?.Count())
                {
                    dataList = IndividualBookList?.ToList();
                }
                else
                {
                    // Copies the current criteria into a new filter with PageSize set to the total
                    // count and the default page number, so one page holds every matching row; the
                    // shared filter is not changed, so the grid keeps its page.
                    var filter = new IndividualBookFilter()
                    {
                        PageSize = IndividualBookList?.FirstOrDefault()?.TotalCount ?? 0,
                        PageNumber = new IndividualBookFilter().PageNumber,
                        BookStatus = IndividualBookFilter.BookStatus,
                        GlobalSearch = IndividualBookFilter.GlobalSearch,
                        SortBy = IndividualBookFilter.SortBy,
                        SortType = IndividualBookFilter.SortType,
                        CategoryId = IndividualBookFilter.CategoryId,
                        PublisherId = IndividualBookFilter.PublisherId,
                        AuthorId = IndividualBookFilter.AuthorId

                    };
                    dataList = await IndividualBookClient.GetIndividualBooksAsync(filter).ConfigureAwait(false);
                }

                // Define columns
                var columns = new List<string> { "Date", "Book No.", "Bill No.", "Barcode", "Book Title", "Authors", "Location", "Book Status", "Edition", "Published Year", "Price", "Publisher", "Supplier", "Volume" };

                // Prepare data
                var data = dataList?.Select(x => new {
                    Date = x.SaveDate,
                    BookID = x.BookId,
                    BillNo = x.BillNo,
                    Barcode = x.BarCode,
                    UserID = x.BookTitle,
                    Authors = string.Join(", ", x.Authors.Select(a => a.AuthorName)),
                    Location = x.Location,
                    BookStatus = x.BookStatus.ToString(),
                    Edition = x.Edition,
                    PublishedYear = x.PublishedYear,
                    Price = x.Price,
                    Publisher = x.PublisherName,
                    Supplier = x.SupplierName,
                    Volume = x.BookVolume
                }).Cast<object>().ToList();

                return (columns, data);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and execution falls through to the empty result at
                // the end.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }

            // Reached only after an exception: returns empty columns and rows instead of throwing
            // to the caller.
            return (new List<string>(), new List<object>());
        }
        /// <summary>
        /// Builds the export data first, then hands it to the PDF export; an error from either step
        /// ends in a toast.
        /// </summary>
        private async Task ExportToPdfAsync()
        {
            try
            {
                ShowExportSpinner = true;
                var (columns, data) = await PrepareExportDataAsync(); // Make sure to await
                                                                      // Call the export method
                await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Same flow as the PDF export, with "IndividualBooks" passed as the third argument to the
        /// Excel export.
        /// </summary>
        private async Task ExportToExcelAsync()
        {
            try
            {
                ShowExportSpinner = true;
                var (columns, data) = await PrepareExportDataAsync(); // Make sure to await
                                                                      // Call the export method
                await ExportService.ExportToExcelAsync(columns, data, "IndividualBooks").ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// The ! is applied to the nullable result of Any() before the comparison. An empty source
        /// gives !false, which is true, so the button is disabled. A non-empty source gives false.
        /// A null source gives null, which is not true, so the button stays enabled.
        /// </summary>
        private bool DisableExportBtn()
        {
            return !IndividualBooksGridView?.SortedDataSource?.Any() == true;
        }
        private async Task OnStatusChangedAsync(BookStatus bookStatus)
        {
            IndividualBookFilter.BookStatus = bookStatus;
            // A fresh filter supplies the default page number, so a new status starts from the
            // first page rather than a page that may no longer exist.
            IndividualBookFilter.PageNumber = new IndividualBookFilter().PageNumber;

            await RefreshIndividualBooksAsync().ConfigureAwait(false);
        }
        private async Task BookGlobalSearchAsync(string searchValue)
        {
            // The filter is updated at once on each call; only the refresh is passed to
            // DebounceService with 500, so the fetch that does run reads the latest search value.
            IndividualBookFilter.GlobalSearch = searchValue;
            IndividualBookFilter.PageNumber = new IndividualBookFilter().PageNumber;

            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshIndividualBooksAsync().ConfigureAwait(false);
            }, 500);
        }
        private async Task OnBookPageChangedAsync(int pageNumber)
        {
            // Only the page number changes; all other criteria stay as they are.
            IndividualBookFilter.PageNumber = pageNumber;

            await RefreshIndividualBooksAsync().ConfigureAwait(false);
        }
        private async Task OnBookSortAsync(GridSort gridSort)
        {

            // Copies the values rather than keeping the grid's object.
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;

            // Maps the grid's field name to the server sort key. Example: "Price" gives
            // IndividualBookSortBy.Price. A field not listed here keeps the previous SortBy while
            // SortType below is still updated.
            IndividualBookFilter.SortBy = gridSort.Field switch
            {
                nameof(DtoForIndividualBook.BookId) => IndividualBookSortBy.BookId,
                nameof(DtoForIndividualBook.BarCode) => IndividualBookSortBy.BarCode,
                nameof(DtoForIndividualBook.BookTitle) => IndividualBookSortBy.BookTitle,
                nameof(DtoForIndividualBook.Location) => IndividualBookSortBy.Location,
                nameof(DtoForIndividualBook.BookStatus) => IndividualBookSortBy.BookStatus,
                nameof(DtoForIndividualBook.Edition) => IndividualBookSortBy.Edition,
                nameof(DtoForIndividualBook.PublishedYear) => IndividualBookSortBy.PublishedYear,
                nameof(DtoForIndividualBook.BookVolume) => IndividualBookSortBy.BookVolume,
                nameof(DtoForIndividualBook.SaveDate) => IndividualBookSortBy.SaveDate,
                nameof(DtoForIndividualBook.BillNo) => IndividualBookSortBy.BillNo,
                nameof(DtoForIndividualBook.Price) => IndividualBookSortBy.Price,
                nameof(DtoForIndividualBook.PublisherName) => IndividualBookSortBy.PublisherName,
                nameof(DtoForIndividualBook.SupplierName) => IndividualBookSortBy.SupplierName,
                nameof(DtoForIndividualBook.SectorName) => IndividualBookSortBy.SectorName,
                nameof(DtoForIndividualBook.SubSectorName) => IndividualBookSortBy.SubSectorName,
                _ => IndividualBookFilter.SortBy,
            };

            // Any mode other than ascending or descending clears sorting with NoSort.
            IndividualBookFilter.SortType = gridSort.SortingMode switch
            {
                SortingMode.Ascending => SortType.Asc,
                SortingMode.Descending => SortType.Desc,
                _ => SortType.NoSort
            };

            // The page number is not reset here, so the new order is fetched for the current page.
            await RefreshIndividualBooksAsync().ConfigureAwait(false);
        }
        private async Task PublisherChangedAsync(int publisherId)
        {
            // Like the author and category handlers, this sets one id and resets the page to the
            // default before refreshing, since the narrower filter may have fewer pages.
            IndividualBookFilter.PublisherId = publisherId;
            IndividualBookFilter.PageNumber = new IndividualBookFilter().PageNumber;
            await RefreshIndividualBooksAsync().ConfigureAwait(false);
        }
        private async Task AuthorChangedAsync(int authorId)
        {
            // Resets to the default page for the same reason as the publisher filter.
            IndividualBookFilter.AuthorId = authorId;
            IndividualBookFilter.PageNumber = new IndividualBookFilter().PageNumber;
            await RefreshIndividualBooksAsync().ConfigureAwait(false);
        }
        private async Task CategoryChangedAsync(int categoryId)
        {
            // Resets to the default page for the same reason as the publisher filter.
            IndividualBookFilter.CategoryId = categoryId;
            IndividualBookFilter.PageNumber = new IndividualBookFilter().PageNumber;
            await RefreshIndividualBooksAsync().ConfigureAwait(false);
        }


    }
}
