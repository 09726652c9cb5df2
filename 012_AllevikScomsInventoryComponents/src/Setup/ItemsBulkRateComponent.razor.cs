/*
 * Loads the bulk item rates for the configured office into a grid, lets the user type new purchase
 * and sales rates into editable cells, and after a confirmation dialog sends only the rows that
 * have a positive new rate. OnInitializedAsync resolves the sub-menu, reads the organisation info
 * from local storage and then calls RefreshItemsRatesAsync. The numeric cells write straight into
 * the objects held in BulkItemsRates, so the grid and the submit step share one list of rows. The
 * dialog's OnClose callback passes true or false to SubmitBulkItemsRatesAsync, which submits,
 * shows a toast, closes the dialog and reloads the rates.
 */
namespace Allevik.Scoms.Inventory.Components.Setup
{
    using Blazored.LocalStorage;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using CYRODEX.Shared.Dtos.Auth;
    using CYRODEX.Shared.ScomsInventory;
    using Allevik.Scoms.Shared.Components.Button;
    using Allevik.Scoms.Shared.Components.Dialog;
    using Allevik.Scoms.Shared.Components.Grid;
    using Allevik.Scoms.Shared.Components.Spinner;
    using Allevik.Scoms.Shared.Components.TextBox;
    using Allevik.Scoms.Shared.Components.NumericTextBox;
    using CYRODEX.UI.Components.Interface;
    using CYRODEX.Shared.Dtos.Response;
    using Allevik.Scoms.Shared;
    using Allevik.Scoms.Shared.Enums;
    using Allevik.Scoms.Shared.Helper;
    using Allevik.Scoms.Shared.Interface.Pos;
    using Allevik.Scoms.Shared.Services;

    public class ItemsBulkRateComponent : ComponentBase
    {
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;


        [Inject]
        public IItemsRateClient ItemsRateClient { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; } = default!;

        [Parameter]
        public string MenuUrl { get; set; } = default!;

        [Parameter]
        public int ItemId { get; set; }

        /// <summary>
        /// Stays null until the first fetch succeeds. The grid templates edit these row objects in
        /// place, so the user's new rates live here until they are submitted or the list is
        /// reloaded.
        /// </summary>
        private List<DtoForBulkItemsRate> BulkItemsRates { get; set; } = default!;

        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so the search box can only reach
        /// the grid after the grid has rendered once.
        /// </summary>
        private ScomsGridView<DtoForBulkItemsRate> BulkItemsRatesGridView { get; set; } = default!;

        /// <summary>
        /// While true, the whole card and grid are replaced by a spinner. The dialog is still
        /// rendered.
        /// </summary>
        private bool ShowSpinner { get; set; } = false;
        private bool ShowConfirmation { get; set; } = false;
        /// <summary>
        /// The dialog's primary button label and its disabled state, changed while a submit is in
        /// flight and reset afterwards.
        /// </summary>
        private string ConfirmationBtnText { get; set; } = "Submit";
        private bool DisableConfirmationBtn { get; set; } = false;


        private DtoForSubMenus SubMenu { get; set; } = new();

        /// <summary>
        /// Read from local storage under "orgnInfo". Its staff id is stamped on every row that is
        /// submitted.
        /// </summary>
        private DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;


        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Adds a leading slash to each route segment, so an ApplicationUrl of "inventory"
                // is passed as "/inventory". The returned sub-menu's Actions become the header
                // buttons.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                               .ConfigureAwait(false);

                // RefreshItemsRatesAsync sets and clears ShowSpinner on its own. The finally below
                // clears it again if an earlier step threw.
                await RefreshItemsRatesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler. Any other exception is shown as a toast
                // with its raw message.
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

        private async Task RefreshItemsRatesAsync()
        {
            try
            {
                ShowSpinner = true;
                // The office id is cast to int. The result is copied into a list so that the rows
                // edited in the grid are the same objects that are later filtered and submitted.
                BulkItemsRates = (await ItemsRateClient.GetBulkRatesAsync((int)ScomsConfig.VOfficeId)
                                        .ConfigureAwait(false))
                    .ToList();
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
                // InvokeAsync sends the re-render to the renderer's dispatcher, because after
                // ConfigureAwait(false) this code may be running off the component's
                // synchronization context.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Open the confirmation dialog
        /// </summary>
        private void OpenConfirmationDialog()
        {
            // Resets the label and enable state so the dialog always opens ready to submit.
            ShowConfirmation = true;
            ConfirmationBtnText = "Submit";
            DisableConfirmationBtn = false;
            InvokeAsync(StateHasChanged);
        }
        
        private bool DisableConfirmationSubmitBtn()
        {
            // Returns true when there is no list or when no row has a positive new rate. A row
            // with purchase 5 and sales 0 counts as a change; zero or negative values do not. It
            // uses the same test as the submit filter.
            return BulkItemsRates is null || !BulkItemsRates.Any(x => x.NewPurchaseRate > 0 ||  x.NewSalesRate>0);
        }
        
        /// <summary>
        /// Submit bulk items rates
        /// </summary>
        private async Task SubmitBulkItemsRatesAsync(bool status)
        {
            // False means the dialog was closed without confirming, so it is only hidden and
            // nothing is sent. The finally is not reached on this path.
            if (!status)
            {
                ShowConfirmation = false;
                return;
            }

            try
            {
                // The button stays disabled until the finally runs, so it cannot be pressed again
                // while the request is running.
                ConfirmationBtnText = "Submitting...";
                DisableConfirmationBtn = true;
                // A row is included if either rate is positive, so its other new rate may be sent
                // as 0.
                var bulkItemsRatesToSubmit = BulkItemsRates.Where(x => x.NewPurchaseRate > 0 ||
                                                                       x.NewSalesRate > 0)
                    .ToList();
                bulkItemsRatesToSubmit.ForEach(x =>
                {
                    // Sets both audit fields to the signed-in staff id. If AuthResponse,
                    // EmployeeInfo or StaffId is null, the cast from the null nullable value
                    // throws InvalidOperationException, which the general catch shows as a toast.
                    x.CreatedBy = x.LastUpdatedBy = (int)(AuthResponse?.EmployeeInfo?.StaffId);
                });
                
                Response result = await ItemsRateClient.SubmitBulkRateAsync(bulkItemsRatesToSubmit)
                    .ConfigureAwait(false);
                // On failure the dialog stays open with its rows unchanged, and the finally
                // re-enables the button so the user can try again.
                if (!result.IsSuccess)
                {
                    ToastService.ShowError(result.Message);
                    return;
                }

                ToastService.ShowSuccess("Items rates submitted successfully");
                // Closes the dialog and then reloads, so the grid shows the rates returned by the
                // server rather than the values that were typed.
                ShowConfirmation = false;
                await RefreshItemsRatesAsync().ConfigureAwait(false);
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
                // Runs on success, on a failed result and on any exception, so the button never
                // stays stuck on "Submitting...".
                ConfirmationBtnText = "Submit";
                DisableConfirmationBtn = false;
            }
        }

        /// <summary>
        /// Built by hand with fixed sequence numbers. Blazor's diffing matches frames by these
        /// constants, so each number must stay the same on every render and must not be computed at
        /// run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card");
                builder.AddAttribute(3, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");

                // Adds one button per sub-menu action; a null sub-menu or a null action list gives
                // no buttons. ActionService handles both the click, using the action's Function,
                // and the disabled state, using its Method.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(8);
                    builder.AddComponentParameter(9, "Title", action.Title);
                    builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenElement(15, "i");
                        buttonBuilder.AddAttribute(16, "class", action?.Icon);
                        buttonBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                // An empty flex child with auto margins pushes the search box to the far end of
                // the header row.
                builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(20);
                builder.AddComponentParameter(21, "Placeholder", "Search");
                // Each input event runs the grid's own Search with the current text, through the
                // captured grid reference.
                builder.AddComponentParameter(22, "OnInput",
                    EventCallback.Factory.Create<string>(this, (string e) => BulkItemsRatesGridView.Search(e)));
                builder.CloseComponent();
                builder.CloseElement();

                // Closes the flex row, the card header and then the card itself, so the grid below
                // is rendered after the card and not inside it.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForBulkItemsRate>>(24);
                // Passes the same list object, so edits made in the cell templates change
                // BulkItemsRates directly.
                builder.AddComponentParameter(25, "DataSource", (IEnumerable<DtoForBulkItemsRate>)BulkItemsRates);
                builder.AddComponentParameter(26, "EnableSorting", true);
                builder.AddComponentParameter(27, "MaxHeight", "65vh");
                builder.AddAttribute(28, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(29);
                    gridBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(31);
                        columnsBuilder.AddComponentParameter(32, "Heading", "Items");
                        columnsBuilder.AddComponentParameter(33, "Field", "ItemsName");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(35);
                        columnsBuilder.AddComponentParameter(36, "Heading", "Items Code");
                        columnsBuilder.AddComponentParameter(37, "Field", "ItemsCode");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(39);
                        columnsBuilder.AddComponentParameter(40, "Heading", "Category");
                        columnsBuilder.AddComponentParameter(41, "Field", "CategoryName");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(43);
                        columnsBuilder.AddComponentParameter(44, "Heading", "Applicable Date");
                        columnsBuilder.AddComponentParameter(45, "Field", "ApplicableDate");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(47);
                        columnsBuilder.AddComponentParameter(48, "Heading", "Current Purchase Rate");
                        columnsBuilder.AddComponentParameter(49, "Field", "PurchaseRate");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(51);
                        columnsBuilder.AddComponentParameter(52, "Heading", "Current Sales Rate");
                        columnsBuilder.AddComponentParameter(53, "Field", "SalesRate");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(55);
                        columnsBuilder.AddComponentParameter(56, "Heading", "New Purchase Rate");
                        columnsBuilder.AddComponentParameter(57, "Field", "NewPurchaseRate");
                        // The grid supplies each row as an object, which is cast back to the DTO.
                        // ValueChanged writes the typed float straight into that row's
                        // NewPurchaseRate, with no server call until submit.
                        columnsBuilder.AddAttribute(58, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var item = (DtoForBulkItemsRate)context;
                            templateBuilder.OpenComponent<ScomsNumericTextBox<float>>(59);
                            templateBuilder.AddComponentParameter(60, "Value", item.NewPurchaseRate);
                            templateBuilder.AddComponentParameter(61, "ValueChanged",
                                EventCallback.Factory.Create<float>(this, (float value) => item.NewPurchaseRate = value));
                            templateBuilder.CloseComponent();
                        }));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(63);
                        columnsBuilder.AddComponentParameter(64, "Heading", "New Sales Rate");
                        columnsBuilder.AddComponentParameter(65, "Field", "NewSalesRate");
                        // Works like the purchase-rate cell, but reads and writes NewSalesRate.
                        columnsBuilder.AddAttribute(66, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var item = (DtoForBulkItemsRate)context;
                            templateBuilder.OpenComponent<ScomsNumericTextBox<float>>(67);
                            templateBuilder.AddComponentParameter(68, "Value", item.NewSalesRate);
                            templateBuilder.AddComponentParameter(69, "ValueChanged",
                                EventCallback.Factory.Create<float>(this, (float value) => item.NewSalesRate = value));
                            templateBuilder.CloseComponent();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the rendered grid instance so the search callback can call Search on it.
                builder.AddComponentReferenceCapture(70, value =>
                {
                    BulkItemsRatesGridView = (ScomsGridView<DtoForBulkItemsRate>)value;
                });
                builder.CloseComponent();
            }

            // Always rendered, even while the spinner shows. Its visibility follows
            // ShowConfirmation, and closing it calls SubmitBulkItemsRatesAsync with true on
            // confirm and false otherwise.
            builder.OpenComponent<ScomsDialog>(71);
            builder.AddComponentParameter(72, "ShowDialog", ShowConfirmation);
            builder.AddComponentParameter(73, "PrimaryButtonText", ConfirmationBtnText);
            builder.AddComponentParameter(74, "DisablePrimaryButton", DisableConfirmationBtn);
            builder.AddComponentParameter(75, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBulkItemsRatesAsync));
            builder.AddAttribute(76, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(77, "Confirmation");
            }));
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddMarkupContent(79, "<p>Are you sure you want to update item rates?</p>");
            }));
            builder.CloseComponent();
        }
    }
}
