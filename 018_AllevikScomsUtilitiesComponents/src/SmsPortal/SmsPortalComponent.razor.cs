/*
 * Shows an SMS dashboard: a header with the available credit and the total number of messages
 * sent, a search box, and a paged, sortable grid of sent messages whose Message column is
 * shortened. On initialization it resolves the sub-menu, then loads the report page and the credit
 * detail at the same time, and it repeats that whole step once after an HttpRequestException.
 * ShowSpinner is shared by the loaders and decides whether the spinner or the card and grid are
 * rendered. CurrentPage carries the grid's page into GetSmsReportAsync, and the captured grid
 * reference SmsGridView receives the search text typed in the header.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Students;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.SmsPortal;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Utilities.Components.SmsPortal
{
    public class SmsPortalComponent : ComponentBase
    {
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public IStudentInfoesClient StudentInfoesClient { get; set; }
        [Inject]
        public IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject]
        public ISmsService SmsService { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }

        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// Filled during initialization from the application URL, the menu URL and SubMenuId.
        /// </summary>
        public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus? SubMenu { get; set; }
        public bool ShowSpinner { get; set; } = false;
        /// <summary>
        /// Null until SmsCreditCheckAsync succeeds; the header badges show 0 while it is null.
        /// </summary>
        public CreditDetailDto? CreditDetail { get; set; }
        /// <summary>
        /// Page number passed to SmsService.GetSmsReportAsync, starting at 1; the grid's page
        /// change callback updates it before each reload.
        /// </summary>
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Holds one page of the report; while it is null the grid gets no data and zero pages.
        /// </summary>
        public SmsReportDto? SmsReport { get; set; }
        
        /// <summary>
        /// Captured during render and used by the search box, which exists only in the same render
        /// branch as the grid.
        /// </summary>
        public ScomsGridView<SmsDto> SmsGridView { get; set; }
        #region Lifecycle
        protected override async Task OnInitializedAsync()
        {
            // Limits the loop to one retry: the first HttpRequestException sets both flags and
            // loops again, and a second one shows the error and stops.
            var hasUnauthorizedRetry = false;
            // Reset at the start of each pass, so only the HttpRequestException branch repeats the
            // loop; any other exception shows a toast and ends it.
            var retry = false;
            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;
                    // The URL parameters are prefixed with "/" before the sub-menu lookup.
                    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                    // Both loaders start together and are awaited with WhenAll; each catches and
                    // reports its own errors, so one failing does not stop the other from filling
                    // its field.
                    var tasks = new Task[]
                    {
                        GetSmsReportAsync(),
                        SmsCreditCheckAsync()
                    };
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    break;
                }
                catch (HttpRequestException httpExceptionEx)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(httpExceptionEx, ToastService);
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
                    // Runs after every pass, including one that loops again; that pass sets the
                    // flag back to true at its start.
                    ShowSpinner = false;
                }
            }
            while (retry);
        }
        /// <summary>
        /// Loads the page held in CurrentPage into SmsReport; on failure it shows a toast and
        /// leaves SmsReport unchanged.
        /// </summary>
        private async Task GetSmsReportAsync()
        {
            try
            {
                ShowSpinner = true;
                SmsReport = await SmsService.GetSmsReportAsync(CurrentPage).ConfigureAwait(false);
                return;
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
                return;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
                return;
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// Loads the credit summary into CreditDetail; errors are shown as toasts here and not
        /// rethrown, so callers never receive them.
        /// </summary>
        private async Task SmsCreditCheckAsync()
        {
            try
            {
                ShowSpinner = true;
                CreditDetail = await SmsService.SmsCreditCheckAsync().ConfigureAwait(false);
                return;
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
                return;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
                return;
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        #endregion
        #region Methods.ButtonClick
        /// <summary>
        /// CurrentPage is set first because GetSmsReportAsync reads it; e.g. moving to page 3
        /// stores 3 and then fetches page 3.
        /// </summary>
        private async Task OnGridPageChangedAsync(int page)
        {
            CurrentPage = page;
            await GetSmsReportAsync().ConfigureAwait(false);
        }
        #endregion
        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While a load runs, only the spinner is rendered, so the card, the search box and the
            // grid stay out of the tree until the load finishes.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex align-items-sm-center gap-1 justify-content-between flex-column flex-sm-row");

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1");
                builder.OpenElement(10, "div");
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, "class", "badge bg-primary");
                builder.AddContent(13, "Available Credits: ");
                // A null CreditDetail shows 0 instead of an empty badge.
                builder.AddContent(14, CreditDetail?.AvailableCredit ?? 0);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(16, "div");
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", "badge bg-success");
                builder.AddContent(19, "Total SMS Sent: ");
                builder.AddContent(20, CreditDetail?.TotalSmsSent ?? 0);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(22, "div");
                builder.OpenComponent<ScomsTextBox>(23);
                // Each input event sends the search text straight to the grid's Search method
                // through the captured SmsGridView.
                builder.AddComponentParameter(24, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(searchText => SmsGridView.Search(searchText))));
                builder.AddComponentParameter(25, "Placeholder", "Search...");
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<SmsDto>>(26);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<SmsDto>?)SmsReport?.Data);
                builder.AddComponentParameter(28, "EnableSorting", true);
                // With no report loaded, TotalPages is 0.
                builder.AddComponentParameter(29, "TotalPages", (int?)(SmsReport?.TotalPage ?? 0));
                // The page size is the number of rows in the loaded page, so a short final page
                // reports fewer rows than the pages before it.
                builder.AddComponentParameter(30, "PageSize", SmsReport?.Data?.Count ?? 0);
                builder.AddComponentParameter(31, "EnablePagination", true);
                builder.AddComponentParameter(32, "EnableDynamicPagination", true);
                builder.AddComponentParameter(33, "CurrentPage", CurrentPage);
                // Page changes reload through OnGridPageChangedAsync, and the EventCallback
                // re-renders this component afterwards.
                builder.AddComponentParameter(34, "OnPageChanged", EventCallback.Factory.Create<int>(this, new Func<int, Task>(OnGridPageChangedAsync)));
                builder.AddComponentParameter(35, "EnableHover", true);
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(37);
                    gridBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        // Each Field string names an SmsDto member; the Credit column shows
                        // ApiCredit and the Send On column shows DeliveryAt.
                        columnsBuilder.OpenComponent<GridColumn>(39);
                        columnsBuilder.AddComponentParameter(40, "Heading", "Receiver");
                        columnsBuilder.AddComponentParameter(41, "Field", "Receiver");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(43);
                        columnsBuilder.AddComponentParameter(44, "Heading", "Message");
                        columnsBuilder.AddComponentParameter(45, "Field", "Message");
                        // The Message column renders its cells with RenderMessageCell, casting
                        // each row to SmsDto; a row that is not an SmsDto becomes null and gives
                        // an empty cell.
                        columnsBuilder.AddAttribute(46, "Template", (RenderFragment<object>)(context => cellBuilder => RenderMessageCell(cellBuilder, context as SmsDto)));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(52);
                        columnsBuilder.AddComponentParameter(53, "Heading", "Network");
                        columnsBuilder.AddComponentParameter(54, "Field", "Network");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(56);
                        columnsBuilder.AddComponentParameter(57, "Heading", "Credit");
                        columnsBuilder.AddComponentParameter(58, "Field", "ApiCredit");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(60);
                        columnsBuilder.AddComponentParameter(61, "Heading", "Send On");
                        columnsBuilder.AddComponentParameter(62, "Field", "DeliveryAt");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(63, reference => SmsGridView = (ScomsGridView<SmsDto>)reference);
                builder.CloseComponent();
            }
            // Added after either branch, so the style block is present while the spinner shows as
            // well.
            builder.AddMarkupContent(64,
                "<style>\n" +
                "    .dashboard_icon {\n" +
                "        font-size: 40px;\n" +
                "        padding: 30px;\n" +
                "        border-radius: 50%;\n" +
                "        width: 70px;\n" +
                "        height: 70px;\n" +
                "        display: flex;\n" +
                "        align-items: center;\n" +
                "        justify-content: center;\n" +
                "    }\n\n" +
                "    .dashboard_card_title {\n" +
                "        font-size: 15px;\n" +
                "    }\n\n" +
                "    .dashboard_card_count {\n" +
                "        font-size: 30px;\n" +
                "        font-weight: bold;\n" +
                "    }\n" +
                "</style>");
        }
        /// <summary>
        /// The full text goes into the title attribute, so it appears on hover even when the cell
        /// shows less of it.
        /// </summary>
        private static void RenderMessageCell(RenderTreeBuilder builder, SmsDto? sms)
        {
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "title", sms?.Message);
            // A null message makes this comparison false and falls through to the else branch,
            // which adds null content. Example: a 25-character message is shown whole, while a
            // 45-character message is passed with 30 to CustomTextLingth and the result is shown.
            if (sms?.Message?.Length <= 30)
            {
                builder.AddContent(49, sms?.Message);
            }
            else
            {
                var message = sms?.Message;
                builder.AddContent(50, message is null ? null : CYRODEX.Shared.StringHelper.StringHelper.CustomTextLingth(message, 30));
            }
            builder.CloseElement();
        }
        #endregion
    }
}
