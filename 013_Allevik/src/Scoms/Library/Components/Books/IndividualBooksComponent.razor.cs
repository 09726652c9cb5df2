/*
 * Code-behind for a Blazor page that lists the individual books under one detail record and lets
 * the user add or edit them in a side panel, export the grid, and print barcodes. Initialisation
 * resolves the sub-menu, reads the stored organisation login, asks JavaScript for a page size and
 * loads the books. The entry panel and the submit handler share IndividualBookSubmit, so the panel
 * must be opened before a submit. After a successful save the list is fetched again. Export and
 * barcode printing read the grid and the loaded IndividualBooks list.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Ticket;
using System.Net.Http;

namespace Allevik.Scoms.Library.Components.Books
{
    public partial class IndividualBooksComponent : ComponentBase
    {
        [Inject]
        public IPreviewer Previewer { get; set; }
        [Inject]
        public BarCodeService BarCodeService { get; set; }
        [Inject]
        public JsInteropService JsInteropService { get; set; }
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

        [Parameter]
        public int NameId { get; set; }
        [Parameter]
        public int DetailId { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// Filled by RefreshIndividualBooksAsync and stays null if the first load fails.
        /// </summary>
        public List<DtoForIndividualBook> IndividualBooks { get; set; }
        public ScomsGridView<DtoForIndividualBook> IndividualBooksGridView { get; set; }
        /// <summary>
        /// Returned by the JavaScript function calculatePageSize during initialisation.
        /// </summary>
        public int PageSize { get; set; }
        public DtoForSubMenus SubMenu { get; set; }

        // Spinner
        public bool ShowSpinner { get; set; } = false;

        // Individual Book Entry Panel
        public bool ShowIndividualBookEntryPanel { get; set; }
        /// <summary>
        /// Switches between "Save", "Update" and "Processing..." while a submit runs.
        /// </summary>
        public string IndividualBookEntryPanelPrimaryBtnText { get; set; }
        public string IndividualBookEntryPanelTitle { get; set; }
        public bool DisableIndividualBookEntryPanelPrimaryBtn { get; set; }

        /// <summary>
        /// Edit model shared by the entry panel and the submit handler; it is replaced each time
        /// the panel opens.
        /// </summary>
        public DtoForIndividualBookSubmit IndividualBookSubmit { get; set; }

        public bool ShowPanelSpinner { get; set; } = false;
        /// <summary>
        /// Read from local storage under "orgnInfo"; its staff id stamps the creating and modifying
        /// user on submit.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; } = null;
        public bool ShowBarCodeSpinner { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The spinner stays on across every step, and the finally block turns it off
                // whichever step fails.
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);
                // ConfigureAwait(false) can resume off the renderer's context, which is why the
                // re-renders here go through InvokeAsync.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                await RefreshIndividualBooksAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // Hands the re-render back to the renderer's dispatcher. It runs after an error as
                // well, so the page leaves its spinner state.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Loads every book for DetailId into IndividualBooks. Errors only raise a toast, so the
        /// list keeps its previous value or stays null.
        /// </summary>
        private async Task RefreshIndividualBooksAsync()
        {
            try
            {
                ShowSpinner = true;
                IndividualBooks = await IndividualBookClient.GetIndividualBooksByDetailIdAsync(DetailId).ConfigureAwait(false);
                // Renders as soon as the data arrives; the spinner flag is cleared only
                // afterwards, in the finally block.
                InvokeAsync(StateHasChanged);
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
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
        /// A bookId above zero opens the panel in edit mode with that book loaded; zero or less
        /// starts a new book. For example, 15 gives "Update Individual Book", 0 gives "Save
        /// Individual Book".
        /// </summary>
        private async Task OpenBookEntryPanelAsync(int bookId)
        {
            try
            {
                ShowPanelSpinner = true;
                // The panel opens before the fetch, so the panel spinner shows while the book
                // loads.
                ShowIndividualBookEntryPanel = true;
                DisableIndividualBookEntryPanelPrimaryBtn = false;
                IndividualBookEntryPanelTitle = bookId > 0 ? "Update Individual Book" : "Save Individual Book";
                IndividualBookEntryPanelPrimaryBtnText = bookId > 0 ? "Update" : "Save";
                if (bookId > 0)
                {
                    DtoForIndividualBook? book = await IndividualBookClient.GetIndividualBookAsync(bookId);
                    // When the server returns no book, IndividualBookSubmit keeps whatever model
                    // the panel held last.
                    if (book != null)
                    {
                        // Only BookId, NameId, BookStatus and Remarks are copied from the fetched
                        // book.
                        IndividualBookSubmit = new()
                        {
                            BookId = book?.BookId ?? 0,
                            NameId = book?.NameId ?? 0,
                            BookStatus = book?.BookStatus ?? 0,
                            Remarks = book?.Remarks
                        };
                    }
                }
                else
                {
                    // A new book takes its NameId and DetailId from the page parameters and starts
                    // with status VIRTUAL.
                    IndividualBookSubmit = new()
                    {
                        NameId = NameId,
                        DetailId = DetailId,
                        BookId = bookId,
                        BookStatus = BookStatus.VIRTUAL
                    };
                }
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPanelSpinner = false;
            }
        }

        /// <summary>
        /// A false status means the panel was dismissed and only closes it. A true status saves
        /// through update or create, chosen by BookId.
        /// </summary>
        private async Task SubmitIndividualBookAsync(bool status)
        {

            if (!status)
            {
                ShowIndividualBookEntryPanel = false;
                return;
            }

            try
            {
                DisableIndividualBookEntryPanelPrimaryBtn = true;
                IndividualBookEntryPanelPrimaryBtnText = "Processing...";
                // Casting to int throws when the auth response or its staff id is null. The
                // general catch below then shows that message and no request is sent.
                IndividualBookSubmit.CUserId = (int)AuthResponse?.EmployeeInfo?.StaffId;
                IndividualBookSubmit.MUserId = (int)AuthResponse?.EmployeeInfo?.StaffId;
                // A BookId above zero calls update; zero calls create, matching how the panel set
                // BookId.
                var response = IndividualBookSubmit.BookId > 0 ? await IndividualBookClient.UpdateIndividualBookAsync(IndividualBookSubmit).ConfigureAwait(false) : await IndividualBookClient.SubmitIndividualBookAsync(IndividualBookSubmit).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // On a failed response the panel stays open so the user can correct the entry;
                    // the finally block still re-enables the button.
                    return;
                }

                ToastService.ShowSuccess("Individual Book saved successfully");

                ShowIndividualBookEntryPanel = false;
                // Refreshes the list only after a success, so the grid shows the saved row.
                await RefreshIndividualBooksAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableIndividualBookEntryPanelPrimaryBtn = false;
                // Restores the button label from BookId, because "Processing..." was shown during
                // the call.
                IndividualBookEntryPanelPrimaryBtnText = IndividualBookSubmit.BookId > 0 ? "Update" : "Save";
            }
        }


        #region GridExport
        /// <summary>
        /// Takes headings and rows from the grid's visible columns and data, so an export matches
        /// what is on screen. Both parts are null when the grid is not bound.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            // Extract column names
            var columns = IndividualBooksGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();

            // Get visible data
            var data = IndividualBooksGridView?.GetVisibleData();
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
            // The file name carries the current moment converted with NepDate's ToNepaliDate.
            string fileName = $"IndividualBooks_{DateTime.Now.ToNepaliDate()}";
            await ExportService.ExportToExcelAsync(columns, data, fileName).ConfigureAwait(false);
        }

        private bool DisableExportBtn()
        {
            // Disables the button unless the grid has sorted rows. A null grid or source gives
            // !null, which is null, so ?? true disables it; an empty source gives !false, so true;
            // one row or more gives false.
            return !IndividualBooksGridView?.SortedDataSource?.Any() ?? true;
        }
        #endregion
        /// <summary>
        /// Builds one barcode image per loaded book, joins them into a PDF through JavaScript and
        /// opens it in the previewer. If IndividualBooks is null, the loop throws and the general
        /// catch shows the message.
        /// </summary>
        private async Task PrintBarCodeAsync()
        {
            try
            {
                ShowBarCodeSpinner = true;
                List<string> barCodeImageUrls = new();
                foreach (var book in IndividualBooks)
                {
                    string barCodeImageUrl = string.Empty;
                    // Prefers the stored barcode text and falls back to the book id. For example,
                    // a blank BarCode with BookId 42 encodes "42" under the caption "Book No.:
                    // 42".
                    var barCodeValue = !string.IsNullOrWhiteSpace(book.BarCode) ? book.BarCode : book.BookId.ToString();
                    try
                    {
                        barCodeImageUrl = await BarCodeService.GenerateBarCodeAsync(new BarCode
                        {
                            DisplayValue = true,
                            Value = barCodeValue,
                            Format = BarCodeFormat.CODE128,
                            CustomText = "Book No.: " + book.BookId.ToString(),
                            Height = 120
                        });
                    }
                    catch
                    {
                        barCodeImageUrl = await BarCodeService.GenerateBarCodeAsync(new BarCode
                        {
                            DisplayValue = true,
                            Value = barCodeValue,
                            Format = BarCodeFormat.CODE39,
                            CustomText = "Book No.: " + book.BookId.ToString(),
                            Height = 120
                        });
                    }
                    // Blank results are skipped, so the PDF holds only the images that were
                    // generated.
                    if (!string.IsNullOrWhiteSpace(barCodeImageUrl))
                    {
                        barCodeImageUrls.Add(barCodeImageUrl);
                    }
                }
                // Nothing opens when no image was produced.
                if (barCodeImageUrls.Any())
                {
                    var pdfUrl = await JsInteropService.ImagesToPdf(barCodeImageUrls, ScomsConfig.BarcodeWidth, ScomsConfig.BarcodeHeight, 4).ConfigureAwait(false);
                    Previewer.OpenPreviewer(pdfUrl, "BarCode");
                }
            }
            catch (JSException ex)
            {
                ToastService.ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowBarCodeSpinner = false;
            }
        }
    }
}
