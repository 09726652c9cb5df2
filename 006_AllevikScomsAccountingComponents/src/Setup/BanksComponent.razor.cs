/*
 * Lists the bank accounts of the current office in a paged, searchable grid and lets the user add
 * or edit one in a side-panel dialog. On start it reads the sub menu, the page size, the office id
 * and the signed-in organisation info, loads the bank categories, and then loads the office's
 * banks. The category and account-type dropdowns narrow BanksList into FilteredBanksList, which is
 * the list the grid shows. The dialog form edits BankInfo in place. Closing it with the primary
 * button validates the record, stamps the editor and the time, and submits it; on success the
 * banks are reloaded, which also clears both filters. All markup is built by hand in
 * BuildRenderTree and its helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Validation;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Accounting.Components.Setup
{
    /// <summary>
    /// All state lives in public properties, which the render helpers and event callbacks read and
    /// write directly. Blazor re-renders after its own event callbacks, but changes made after an
    /// await on a non-UI context are pushed with InvokeAsync(StateHasChanged).
    /// </summary>
    public class BanksComponent : ComponentBase
    {
        #region properties

        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        public IBankClient BankClient { get; set; }


        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }
        /// <summary>
        /// Together with ApplicationUrl and MenuUrl, this identifies which sub menu's actions and
        /// permissions apply to this page.
        /// </summary>
        [Parameter]
        public Guid SubMenuId { get; set; }

        /// <summary>
        /// Stored without a leading slash; a slash is prefixed before the menu lookup, so
        /// "accounting" is looked up as "/accounting".
        /// </summary>
        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// Every bank of the current office as returned by the server, unfiltered. It is the source
        /// that every filter pass starts from.
        /// </summary>
        public List<BankInfoDto>? BanksList { get; set; }

        /// <summary>
        /// What the grid actually shows. With no filter active it is the same list instance as
        /// BanksList, not a copy.
        /// </summary>
        public List<BankInfoDto>? FilteredBanksList { get; set; }
        public List<AccountTreeDto> BankCategories { get; set; }


        /// <summary>
        /// Filled by the reference capture in RenderBanksGrid, and used by the search box to call
        /// Search on the grid.
        /// </summary>
        public ScomsGrid<BankInfoDto> BanksGrid { get; set; }

        /// <summary>
        /// The record being edited in the dialog. It is either a new object or the one fetched by
        /// id, and the form's ValueChanged callbacks write straight into it.
        /// </summary>
        public BankInfoDto BankInfo { get; set; }
        /// <summary>
        /// Read from local storage under "orgnInfo"; its employee staff id is stamped as
        /// LastUpdatedBy on every submit.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }


        /// <summary>
        /// Account-type filter; the default value means no type filter. It is also used to pre-fill
        /// the type of a newly added bank.
        /// </summary>
        public AccountTypes AccountType { get; set; }
        public short OfficeId { get; set; }

        /// <summary>
        /// Category filter; 0 means no category filter. Like AccountType, it is reset by every
        /// LoadBanksAsync and pre-fills new banks.
        /// </summary>
        public int BankCategoryId { get; set; }
        public bool ShowSpinner { get; set; } = false;
        /// <summary>
        /// Rows per grid page, computed in the browser by the JavaScript function
        /// calculatePageSize.
        /// </summary>
        public int PageSize { get; set; }

        public bool ShowFormDialog { get; set; } = false;
        public bool ShowFormDialogSpinner { get; set; } = false;
        /// <summary>
        /// Set while a submit is in flight. The dialog's primary button is disabled when this is
        /// true or when DisableSubmitBtn reports a required field is missing.
        /// </summary>
        public bool DisableFormDialogPrimaryBtn { get; set; } = false;
        public string? FormDialogPrimaryBtnText { get; set; }
        public string? FormDialogTitle { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }

        #endregion

        #region OnInitializedAsync

        /// <summary>
        /// Order matters here: OfficeId must be read from local storage before LoadBanksAsync,
        /// because the bank query is scoped to that office. The categories are loaded first so the
        /// filter and form dropdowns have data on the first full render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Both URL segments get a leading slash so they match the menu paths, for example
                // "accounting" and "banks" become "/accounting" and "/banks".
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                BankCategories = await BankClient.GetBankCategoriesListAsync().ConfigureAwait(false);

                // LoadBanksAsync clears ShowSpinner in its own finally, and this method's finally
                // clears it again. The page therefore leaves the spinner state even when loading
                // the categories throws.
                await LoadBanksAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures are routed to the shared handler; any other exception is shown raw
                // as an error toast.
                HandleException.HttpRequestException(ex, ToastService);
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

        #endregion

        #region Load banks

        /// <summary>
        /// Shared by the first load and the post-save reload. It always clears both filters before
        /// fetching, so after a save the grid shows every bank of the office, and the filter
        /// dropdowns, which bind to these fields, show their placeholders.
        /// </summary>
        private async Task LoadBanksAsync()
        {
            try
            {
                ShowSpinner = true;
                BankCategoryId = 0;
                AccountType = default;
                BanksList = await BankClient.GetBankInfoesAsync(OfficeId).ConfigureAwait(false);

                // Re-derives FilteredBanksList from the fresh list. Without this the grid would
                // keep showing rows from the previous fetch.
                FilterBankList();
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // Needed because the surrounding awaits use ConfigureAwait(false), so the spinner
                // change would otherwise not be rendered.
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region OnCategoryChanged 

        /// <summary>
        /// Bound to the category filter dropdown. Each change recomputes the grid rows immediately,
        /// combining with whatever account type is already selected.
        /// </summary>
        private void OnCategoryChanged(int categoryId)
        {
            BankCategoryId = categoryId;
            FilterBankList();
        }

        /// <summary>
        /// Bound to the account-type filter dropdown and works the same way as OnCategoryChanged.
        /// </summary>
        private void OnAccountTypeChanged(AccountTypes accountType)
        {
            AccountType = accountType;
            FilterBankList();
        }

        #endregion

        #region FilterBankList

        /// <summary>
        /// Combines the two filters with AND. For example, category 5 with no type keeps banks
        /// whose CategoryId is 5; category 5 with a type keeps only banks matching both; category 0
        /// with no type passes BanksList through unchanged.
        /// </summary>
        private void FilterBankList()
        {
            // With no banks loaded there is nothing to narrow, so FilteredBanksList is left as it
            // is.
            if (BanksList == null || !BanksList.Any())
                return;

            // Apply filtering based on BankCategoryId and AccountType
            switch (BankCategoryId)
            {
                // Case order matters: the combined case must come before the plain
                // positive-category case, or the type filter would be ignored whenever a category
                // is chosen.
                case > 0 when AccountType > 0:
                    // AcTypeId is stored as a short, so the enum is cast to short to compare
                    // against it.
                    FilteredBanksList = BanksList.Where(x => x.CategoryId == BankCategoryId && x.AcTypeId == (short)AccountType).ToList();
                    break;
                case > 0:
                    FilteredBanksList = BanksList.Where(x => x.CategoryId == BankCategoryId).ToList();
                    break;
                default:
                    FilteredBanksList = AccountType > 0 ? BanksList.Where(x => x.AcTypeId == (short)AccountType).ToList() : BanksList;
                    break;
            }
        }

        #endregion

        #region OpenEntryFormAsync

        /// <summary>
        /// An accountId of 0 or less means "add"; a positive id means "edit" and fetches that bank
        /// from the server. The dialog opens at once with its spinner so the user sees progress
        /// while the fetch runs.
        /// </summary>
        private async Task OpenEntryFormAsync(int accountId)
        {
            try
            {
                ShowFormDialog = true;
                ShowFormDialogSpinner = true;
                // Cleared in case a previous submit left the primary button disabled.
                DisableFormDialogPrimaryBtn = false;
                FormDialogPrimaryBtnText = accountId <= 0 ? "Save" : "Update";
                FormDialogTitle = accountId <= 0 ? "Add Bank" : "Edit Bank";

                // Load entry details from API
                BankInfo = accountId <= 0 ? new BankInfoDto() : await BankClient.GetBankByIdAsync(accountId).ConfigureAwait(false);

                // A new bank inherits the current filter choices and office. For example, with the
                // grid filtered to category 3, the Add form opens with category 3 pre-selected.
                if (accountId <= 0)
                {
                    // The filter holds an int while the record stores a short, hence the narrowing
                    // cast.
                    BankInfo.CategoryId = (short)BankCategoryId;
                    BankInfo.AcTypeId = (short)AccountType;
                    BankInfo.OfficeId = OfficeId;
                }
            }
            catch (HttpRequestException ex)
            {
                ShowFormDialog = false;
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ShowFormDialog = false;
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // The spinner is cleared even when the fetch fails. The dialog is then closed, so
                // the form does not render from a stale or missing bank.
                ShowFormDialogSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region HandleFormDialogPrimaryBtnAsync

        /// <summary>
        /// Receives the dialog's close result: false for dismiss, true for the primary button.
        /// Dismissing just hides the dialog and leaves BankInfo as it is, so nothing is sent.
        /// </summary>
        private async Task HandleFormDialogAsync(bool status)
        {
            // A dismiss returns before the try, so the finally that resets the button text does
            // not run for it.
            if (!status)
            {
                ShowFormDialog = false;
                return;
            }

            try
            {
                // Validate email
                if (!string.IsNullOrWhiteSpace(BankInfo?.Email) && !EmailValidation.IsEmailAddress(BankInfo?.Email))
                {
                    // The dialog stays open with the entered data so the user can correct the
                    // address.
                    ToastService.ShowError("Invalid email address", true);
                    return;
                }

                // Update entry data properties and set button state accordingly
                DisableFormDialogPrimaryBtn = true;
                // The lifted comparison is false when BankInfo is null, so a null record would
                // show "Updating...". A new record has AccountId 0 and shows "Saving...".
                FormDialogPrimaryBtnText = BankInfo?.AccountId <= 0 ? "Saving..." : "Updating...";
                BankInfo.LastUpdatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId;
                // The timestamp is taken in UTC on the client.
                BankInfo.LastUpdatedDateTime = DateTime.UtcNow;

                // Show error toast message and return on response failure
                var response = await BankClient.SubmitBankAsync(BankInfo).ConfigureAwait(false);
                // A rejected submit keeps the dialog open and the data intact. The finally
                // re-enables the button so the user can retry.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                // Show success toast message, close form dialog & reload grid
                ToastService.ShowSuccess(BankInfo?.AccountId <= 0 ? "Bank added successfully" : "Bank updated successfully");
                ShowFormDialog = false;

                // The reload refreshes the grid with the server's view, including the new record,
                // and resets both filters.
                await LoadBanksAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Runs after success, failure, validation stop and exception alike. It restores
                // the button to its idle label so it never stays on "Saving..." or "Updating...".
                DisableFormDialogPrimaryBtn = false;
                FormDialogPrimaryBtnText = BankInfo?.AccountId <= 0 ? "Save" : "Update";
            }
        }

        #endregion

        #region DisableSubmitBtn

        /// <summary>
        /// Requires the category, account type, account number, bank name and address, which are
        /// the fields that show the required symbol in the form; email and phone are optional. If
        /// BankInfo is null, the numeric checks are false but IsNullOrWhiteSpace(null) is true, so
        /// the button is still disabled.
        /// </summary>
        private bool DisableSubmitBtn()
        {
            return BankInfo?.CategoryId <= 0 || BankInfo?.AcTypeId <= 0 || string.IsNullOrWhiteSpace(BankInfo?.AccountNo) ||
                   string.IsNullOrWhiteSpace(BankInfo?.BankName) || string.IsNullOrWhiteSpace(BankInfo?.Address);
        }

        #endregion

        #region OnAddBtnClickedAsync 

        /// <summary>
        /// Passing 0 opens the form in add mode with the defaults taken from the current filters.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await OpenEntryFormAsync(0).ConfigureAwait(false);
        }

        #endregion

        #region BuildRenderTree

        /// <summary>
        /// Regions give each helper its own sequence-number scope, so every helper can start
        /// numbering at 0 without clashing with the others. The dialog is rendered outside the
        /// spinner branch, so it stays in the tree while the page spinner shows and its visibility
        /// depends only on ShowFormDialog.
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
                builder.OpenRegion(1);
                RenderHeaderCard(builder);
                builder.CloseRegion();

                builder.OpenRegion(2);
                RenderBanksGrid(builder);
                builder.CloseRegion();
            }

            builder.OpenRegion(3);
            RenderFormDialog(builder);
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the card above the grid: one button per sub-menu action, the two filter
        /// dropdowns, and the search box. Each OpenElement is matched by a CloseElement at the end,
        /// where four outer divs are closed in reverse order.
        /// </summary>
        private void RenderHeaderCard(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mt-1");
            builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 flex-column flex-md-row");

            // Action buttons of the sub menu
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-1 flex-grow-1");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex flex-grow-1 gap-1");
            if (SubMenu?.Actions != null)
            {
                // Each button in the loop reuses the same sequence numbers. That is correct for
                // Blazor, because the numbers identify the source location rather than the
                // instance.
                foreach (var action in SubMenu.Actions)
                {
                    builder.OpenComponent<ScomsButton>(11);
                    builder.AddComponentParameter(12, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(14, "Title", action?.Title);
                    // The click is handed to ActionService together with this component and the
                    // action's Function value, so the menu data decides which handler runs.
                    builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    // Whether each action button is disabled is decided by ActionService from the
                    // action's Method value, and it is re-evaluated on every render.
                    builder.AddComponentParameter(16, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(18, "i");
                        content.AddAttribute(19, "class", action?.Icon);
                        content.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Filters and search
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex gap-1 flex-grow-1 flex-column flex-md-row");
            // The filter dropdowns appear only once at least one bank has loaded; the search box
            // is always shown.
            if (BanksList?.Any() == true)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "d-flex flex-grow-1 gap-1");

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "flex-grow-1");
                builder.OpenComponent<ScomsDropdownList<int, AccountTreeDto>>(26);
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<AccountTreeDto>)BankCategories);
                // Bound to BankCategoryId, so when LoadBanksAsync resets it to 0 the dropdown
                // returns to its placeholder.
                builder.AddComponentParameter(28, "SelectedValue", BankCategoryId);
                builder.AddComponentParameter(29, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnCategoryChanged));
                builder.AddComponentParameter(30, "GetItemText", (Func<AccountTreeDto, string>)(item => item.Name));
                builder.AddComponentParameter(31, "GetItemValue", (Func<AccountTreeDto, int>)(item => item.Id));
                builder.AddComponentParameter(32, "Placeholder", "Bank Category");
                builder.AddComponentParameter(33, "EnableFilter", true);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(34, "div");
                builder.OpenComponent<ScomsDropdownList<AccountTypes, string>>(35);
                builder.AddComponentParameter(36, "EnableFilter", true);
                // The data source is the enum's member names. Each name is parsed back to the enum
                // for the value and shown through its description text.
                builder.AddComponentParameter(37, "GetItemValue", (Func<string, AccountTypes>)(item => Enum.Parse<AccountTypes>(item)));
                builder.AddComponentParameter(38, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<AccountTypes>(item))));
                builder.AddComponentParameter(39, "Placeholder", "Account Type");
                builder.AddComponentParameter(40, "SelectedValue", AccountType);
                builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<AccountTypes>(this, OnAccountTypeChanged));
                builder.AddComponentParameter(42, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(AccountTypes)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenElement(43, "div");
            builder.OpenComponent<ScomsTextBox>(44);
            builder.AddComponentParameter(45, "Placeholder", "Search");
            // Searches inside the grid component through its captured reference; it does not
            // change FilteredBanksList.
            builder.AddComponentParameter(46, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => BanksGrid.Search(text)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The grid receives FilteredBanksList, so the filters decide the rows and the grid handles
        /// paging and search within them.
        /// </summary>
        private void RenderBanksGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsGrid<BankInfoDto>>(0);
            builder.AddComponentParameter(1, "DataSource", FilteredBanksList);
            builder.AddComponentParameter(2, "ShowPagination", true);
            builder.AddComponentParameter(3, "PageSize", PageSize);
            builder.AddComponentParameter(5, "GridHeader", (RenderFragment)RenderGridHeader);
            // Wraps RenderGridRow as a per-bank fragment so the grid can render one row for each
            // item.
            builder.AddComponentParameter(6, "GridRow", (RenderFragment<BankInfoDto>)(bank => row => RenderGridRow(row, bank)));
            builder.AddComponentReferenceCapture(7, grid => BanksGrid = (ScomsGrid<BankInfoDto>)grid);
            builder.CloseComponent();
        }

        /// <summary>
        /// The header cells must stay in the same order as the cells written in RenderGridRow.
        /// </summary>
        private static void RenderGridHeader(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<th>Main Ledger</th>");
            builder.AddMarkupContent(1, "<th>Bank Name</th>");
            builder.AddMarkupContent(2, "<th>Account No</th>");
            builder.AddMarkupContent(3, "<th>Address</th>");
            builder.AddMarkupContent(4, "<th>Phone No</th>");
            builder.AddMarkupContent(5, "<th>Email</th>");
            builder.AddMarkupContent(6, "<th>Enable Online Payment</th>");
            builder.AddMarkupContent(7, "<th>Action</th>");
        }

        /// <summary>
        /// Writes one cell per header column. The action cell is always written, even when empty,
        /// so the columns stay aligned for users without edit permission.
        /// </summary>
        private void RenderGridRow(RenderTreeBuilder builder, BankInfoDto bank)
        {
            builder.OpenElement(0, "td");
            builder.AddContent(1, bank?.MainLedger);
            builder.CloseElement();

            builder.OpenElement(2, "td");
            builder.AddContent(3, bank?.BankName);
            builder.CloseElement();

            builder.OpenElement(4, "td");
            builder.AddContent(5, bank?.AccountNo);
            builder.CloseElement();

            builder.OpenElement(6, "td");
            builder.AddContent(7, bank?.Address);
            builder.CloseElement();

            builder.OpenElement(8, "td");
            builder.AddContent(9, bank?.PhoneNo);
            builder.CloseElement();

            builder.OpenElement(10, "td");
            builder.AddContent(11, bank?.Email);
            builder.CloseElement();

            builder.OpenElement(12, "td");
            // The cell stays empty for banks without online payment, so only enabled ones show a
            // check icon.
            if (bank.EnableOnlinePayment)
            {
                builder.AddMarkupContent(13, "<i class=\"fa fa-check-circle brand-color\"></i>");
            }
            builder.CloseElement();

            builder.OpenElement(14, "td");
            // The edit button appears only when the sub menu grants the Edit permission. Its click
            // opens the form in edit mode for that bank's AccountId.
            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true)
            {
                builder.OpenComponent<ScomsButton>(15);
                builder.AddComponentParameter(16, "ButtonClass", "p-0 m-0 border-0 brand-color");
                builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEntryFormAsync(bank.AccountId)));
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(19, "<i class=\"fa fa-edit\"></i>")));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The dialog is a 300px side panel whose primary button is disabled while a submit runs or
        /// while required fields are empty.
        /// </summary>
        private void RenderFormDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", ShowFormDialog);
            builder.AddComponentParameter(2, "DisablePrimaryButton", DisableFormDialogPrimaryBtn || DisableSubmitBtn());
            builder.AddComponentParameter(3, "PrimaryButtonText", FormDialogPrimaryBtnText);
            // Both close paths, dismiss and primary, go through HandleFormDialogAsync, with the
            // bool telling them apart.
            builder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<bool>(this, HandleFormDialogAsync));
            builder.AddComponentParameter(5, "ShowAsPanel", true);
            builder.AddComponentParameter(6, "Width", "300px");
            builder.AddAttribute(7, "Title", (RenderFragment)(title => title.AddContent(8, FormDialogTitle)));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderBankForm);
            builder.CloseComponent();
        }

        /// <summary>
        /// While the record is still being fetched, only a spinner is shown and the form fields are
        /// not built.
        /// </summary>
        private void RenderBankForm(RenderTreeBuilder builder)
        {
            if (ShowFormDialogSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");

            // Bank category
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mb-2");
            builder.OpenComponent<ScomsDropdownList<short, AccountTreeDto>>(4);
            // The category can be chosen only for a new bank; once AccountId is positive, the
            // dropdown is read-only.
            builder.AddComponentParameter(5, "ReadOnly", BankInfo.AccountId > 0);
            builder.AddComponentParameter(6, "DataSource", (IEnumerable<AccountTreeDto>)BankCategories);
            builder.AddComponentParameter(7, "GetItemText", (Func<AccountTreeDto, string>)(item => item.Name));
            // Category ids are narrowed to short to match the record's CategoryId type.
            builder.AddComponentParameter(8, "GetItemValue", (Func<AccountTreeDto, short>)(item => (short)item.Id));
            builder.AddComponentParameter(9, "Placeholder", "Bank Category");
            builder.AddComponentParameter(10, "FloatingLabel", true);
            builder.AddComponentParameter(11, "Label", "Bank Category");
            builder.AddComponentParameter(12, "EnableFilter", true);
            builder.AddComponentParameter(13, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(14, "SelectedValue", BankInfo.CategoryId);
            builder.AddComponentParameter(15, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => BankInfo.CategoryId = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Account type
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "mb-2");
            builder.OpenComponent<ScomsDropdownList<short, string>>(18);
            builder.AddComponentParameter(19, "EnableFilter", true);
            // Same name-to-enum parsing as the filter dropdown, but the value is narrowed to short
            // so it can be stored directly in AcTypeId.
            builder.AddComponentParameter(20, "GetItemValue", (Func<string, short>)(item => (short)Enum.Parse<AccountTypes>(item)));
            builder.AddComponentParameter(21, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<AccountTypes>(item))));
            builder.AddComponentParameter(22, "Label", "Account Type");
            builder.AddComponentParameter(23, "Placeholder", "Account Type");
            builder.AddComponentParameter(24, "FloatingLabel", true);
            builder.AddComponentParameter(25, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(26, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(AccountTypes)));
            builder.AddComponentParameter(27, "SelectedValue", BankInfo.AcTypeId);
            builder.AddComponentParameter(28, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => BankInfo.AcTypeId = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Bank name
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "mb-2");
            builder.OpenComponent<ScomsTextBox>(31);
            // The bank name box is set to AlphabetsOnly, as is the address box below.
            builder.AddComponentParameter(32, "AlphabetsOnly", true);
            builder.AddComponentParameter(33, "FloatingLabel", true);
            builder.AddComponentParameter(34, "Label", "Bank Name");
            builder.AddComponentParameter(35, "Placeholder", "Bank Name");
            builder.AddComponentParameter(36, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(37, "Value", BankInfo.BankName);
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BankInfo.BankName = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Account number
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "mb-2");
            builder.OpenComponent<ScomsTextBox>(41);
            builder.AddComponentParameter(42, "FloatingLabel", true);
            builder.AddComponentParameter(43, "Label", "Account No.");
            builder.AddComponentParameter(44, "Placeholder", "Account No.");
            builder.AddComponentParameter(45, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(46, "Value", BankInfo.AccountNo);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BankInfo.AccountNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Address
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "mb-2");
            builder.OpenComponent<ScomsTextBox>(50);
            builder.AddComponentParameter(51, "Multiline", true);
            builder.AddComponentParameter(52, "FloatingLabel", true);
            // The address box is multiline with three rows.
            builder.AddComponentParameter(53, "MultilineRow", "3");
            builder.AddComponentParameter(54, "AlphabetsOnly", true);
            builder.AddComponentParameter(55, "Label", "Address");
            builder.AddComponentParameter(56, "Placeholder", "Address");
            builder.AddComponentParameter(57, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(58, "Value", BankInfo.Address);
            builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BankInfo.Address = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Email
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "mb-2");
            builder.OpenComponent<ScomsTextBox>(62);
            builder.AddComponentParameter(63, "FloatingLabel", true);
            builder.AddComponentParameter(64, "Label", "Email");
            builder.AddComponentParameter(65, "Placeholder", "Email");
            builder.AddComponentParameter(66, "Value", BankInfo.Email);
            builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BankInfo.Email = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Phone number
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "mb-2");
            builder.OpenComponent<ScomsMaskTextBox>(70);
            // The phone box uses a ten-character mask.
            builder.AddComponentParameter(71, "Mask", "0000000000");
            builder.AddComponentParameter(72, "FloatingLabel", true);
            builder.AddComponentParameter(73, "Label", "Phone No.");
            builder.AddComponentParameter(74, "Placeholder", "Phone No.");
            builder.AddComponentParameter(75, "Value", BankInfo.PhoneNo);
            builder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BankInfo.PhoneNo = value));
            // ValueExpression is passed only for the phone box, which binds the masked box to
            // BankInfo.PhoneNo.
            builder.AddComponentParameter(77, "ValueExpression", (Expression<Func<string>>)(() => BankInfo.PhoneNo));
            builder.CloseComponent();
            builder.CloseElement();

            // Online payment
            builder.OpenElement(78, "div");
            builder.OpenComponent<ScomsCheckbox>(79);
            builder.AddComponentParameter(80, "Label", "Enable Online Payment");
            builder.AddComponentParameter(81, "Checked", BankInfo.EnableOnlinePayment);
            // The checkbox writes straight into the record, and the value appears in the grid only
            // after a successful save and reload.
            builder.AddComponentParameter(82, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => BankInfo.EnableOnlinePayment = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
