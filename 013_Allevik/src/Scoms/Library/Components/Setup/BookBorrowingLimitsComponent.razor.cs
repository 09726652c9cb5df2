/*
 * Shows an editable grid of borrowing limits per member type, and sends the whole edited list back
 * after a confirmation dialog. On initialization it looks up the submenu whose actions become
 * header buttons, reads a page size through JS interop and the stored organisation auth info, then
 * loads the limits. The grid's numeric cells write straight into the loaded DTOs, so edits exist
 * only in BookBorrowingLimits until SubmitBookBorrowingsAsync posts them. The dialog's close
 * callback drives submission, and a successful submit is followed by a reload. Rendering is built
 * by hand with RenderTreeBuilder, and the spinner flag replaces the whole card while it is true.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Components.Setup
{
    public class BookBorrowingLimitsComponent : ComponentBase
    {
        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IBorrowingLimitsClient BorrowingLimitsClient { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// While true, BuildRenderTree draws only the spinner and the dialog; the card and grid are
        /// not in the tree.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public IEnumerable<DtoForBookBorrowingLimits> BookBorrowingLimits { get; set; }
        /// <summary>
        /// Set by the reference capture in BuildRenderTree; the search box calls Search on it, so
        /// it is null until the grid has rendered once.
        /// </summary>
        public ScomsGridView<DtoForBookBorrowingLimits> BookBorrowingLimitsGridView { get; set; }
        /// <summary>
        /// Bound to the dialog's ShowDialog parameter; together with ConfirmationBtnText and
        /// DisablePrimaryBtn it is changed by SubmitBookBorrowingsAsync while a submit runs.
        /// </summary>
        public bool ShowConfirmation { get; set; }
        public string ConfirmationBtnText { get; set; }
        public bool DisablePrimaryBtn { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// Read from local storage under "orgnInfo"; its staff id stamps CreatedBy and
        /// LastUpdatedBy on submit.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both URLs get a leading slash added, e.g. ApplicationUrl "library" is passed as
                // "/library". A null SubMenu simply renders no header buttons.
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // Any failure in this block leaves BookBorrowingLimits unset; HTTP failures go to
                // HandleException, anything else is toasted by its message.
                await RefreshBorrowingLimitsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // RefreshBorrowingLimitsAsync already clears the flag; this covers an earlier step
                // throwing before the refresh ran.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Reloads the full list from the client and replaces the collection, so any unsaved edits
        /// made in the grid are discarded.
        /// </summary>
        private async Task RefreshBorrowingLimitsAsync()
        {
            try
            {
                ShowSpinner = true;
                BookBorrowingLimits = await BorrowingLimitsClient.GetBorrowingLimitsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // InvokeAsync queues the re-render on the component's dispatcher, which matters
                // because ConfigureAwait(false) may resume this code off that context.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Puts the dialog in its idle state with an enabled Submit button.
        /// </summary>
        private void OpenSubmitConfirmation()
        {
            ShowConfirmation = true;
            ConfirmationBtnText = "Submit";
            DisablePrimaryBtn = false;
        }

        /// <summary>
        /// Handles the dialog closing: status false means cancel and only hides the dialog; true
        /// submits every row, not only the edited ones.
        /// </summary>
        private async Task SubmitBookBorrowingsAsync(bool status)
        {
            if (!status)
            {
                ShowConfirmation = false;
                return;
            }
            try
            {
                // Disabling and relabelling the primary button blocks a second submit while the
                // request is pending; the finally block restores both whatever the outcome.
                DisablePrimaryBtn = true;
                ConfirmationBtnText = "Submitting...";
                BookBorrowingLimits.ToList().ForEach(x =>
                {
                    // Both audit fields get the same staff id. If AuthResponse, EmployeeInfo or
                    // StaffId is null, casting the null result to int throws, the general catch
                    // shows it as a toast, and nothing is sent.
                    x.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                    x.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                });
                var response = await BorrowingLimitsClient.SubmitBorrowingLimitsAsync(BookBorrowingLimits.ToList()).ConfigureAwait(false);
                // A rejected response shows the server message and leaves the dialog open, so the
                // user can retry or cancel.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ShowConfirmation = false;
                ToastService.ShowSuccess("Borrowing limits submitted successfully");
                // Reloading after success replaces the local DTOs with the values the client now
                // returns.
                await RefreshBorrowingLimitsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisablePrimaryBtn = false;
                ConfirmationBtnText = "Submit";
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dialog further down sits outside this branch, so it stays in the tree even while
            // the spinner shows.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");
                // One button per submenu action; each pass reuses sequence numbers 8 to 16, which
                // is valid because the numbers mark source positions, not instances.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(8);
                    builder.AddComponentParameter(9, "Title", action.Title);
                    builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    // Click handling and disabled state are delegated to ActionService, passing
                    // this component and the action's Function or Method value.
                    builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.OpenElement(15, "i");
                        iconBuilder.AddAttribute(16, "class", action?.Icon);
                        iconBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                // An empty auto-margin spacer in the flex row pushes the search box to the right
                // of the buttons.
                builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(20);
                builder.AddComponentParameter(21, "Placeholder", "Search");
                // Each input event forwards the text to the captured grid reference.
                builder.AddComponentParameter(22, "OnInput", EventCallback.Factory.Create<string>(this, searchText => BookBorrowingLimitsGridView.Search(searchText)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Paging uses the size read through JS interop at start-up.
                builder.OpenComponent<ScomsGridView<DtoForBookBorrowingLimits>>(24);
                builder.AddComponentParameter(25, "DataSource", BookBorrowingLimits);
                builder.AddComponentParameter(26, "PageSize", PageSize);
                builder.AddComponentParameter(27, "EnableSorting", true);
                builder.AddComponentParameter(28, "EnablePagination", true);
                builder.AddAttribute(29, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(30);
                    gridBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(32);
                        columnsBuilder.AddComponentParameter(33, "Heading", "Member Type");
                        columnsBuilder.AddComponentParameter(34, "Field", "MemberType");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(36);
                        columnsBuilder.AddComponentParameter(37, "Heading", "Max Borrow Limit");
                        columnsBuilder.AddComponentParameter(38, "Field", "MaxBorrowLimit");
                        // The limit column renders a numeric box instead of plain text, and each
                        // cell's lambda closes over its own row object.
                        columnsBuilder.AddAttribute(39, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var borrowingLimit = context as DtoForBookBorrowingLimits;
                            templateBuilder.OpenComponent<ScomsNumericTextBox<int>>(40);
                            templateBuilder.AddComponentParameter(41, "Width", "200px");
                            templateBuilder.AddComponentParameter(42, "Value", borrowingLimit.MaxBorrowLimit);
                            // The new value is written into the row object itself, which is what
                            // SubmitBookBorrowingsAsync later sends; nothing is saved before then.
                            templateBuilder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => borrowingLimit.MaxBorrowLimit = value));
                            templateBuilder.CloseComponent();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // The grid is removed while the spinner shows and created anew afterwards, so this
                // capture runs again and replaces the stored reference.
                builder.AddComponentReferenceCapture(44, gridView =>
                {
                    BookBorrowingLimitsGridView = (ScomsGridView<DtoForBookBorrowingLimits>)gridView;
                });
                builder.CloseComponent();
            }
            builder.OpenComponent<ScomsDialog>(45);
            builder.AddComponentParameter(46, "Width", "500px");
            builder.AddComponentParameter(47, "PrimaryButtonText", ConfirmationBtnText);
            builder.AddComponentParameter(48, "DisablePrimaryButton", DisablePrimaryBtn);
            // The dialog reports its close as a bool, which is passed to SubmitBookBorrowingsAsync
            // as the confirm or cancel flag.
            builder.AddComponentParameter(49, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBookBorrowingsAsync));
            builder.AddComponentParameter(50, "ShowDialog", ShowConfirmation);
            builder.AddAttribute(51, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(52, "Confirmation");
            }));
            builder.AddAttribute(53, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddMarkupContent(54, "<p>Are you sure you want to save changes?</p>");
            }));
            builder.CloseComponent();
        }
    }
}
