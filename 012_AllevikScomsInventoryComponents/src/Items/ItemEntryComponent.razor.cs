/*
 * Renders a side-panel dialog for adding or editing one inventory item, building its Blazor render
 * tree by hand. Initialization reads organization info from browser local storage. It then loads
 * units, categories and subcategories in parallel, and either fetches the item for ItemId or
 * starts a new active one. Every form field writes straight into the shared Item object through
 * its change callback, and the dialog's close callback routes to HandlePanelSubmitAsync, which
 * stamps office and staff ids, submits the item and reports back through OnClose. Rendering and
 * submit both depend on Item and AuthResponse being filled by initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Inventory.Components.Items
{
    /// <summary>
    /// Has no markup file: all UI comes from BuildRenderTree and BuildPanelContent below, and all
    /// form state lives in Item.
    /// </summary>
    public class ItemEntryComponent : ComponentBase
    {
        #region "Dependency Injection"

        [Inject]
        public DebounceService DebounceService { get; set; }

        /// <summary>
        /// Read once during initialization under the key "orgnInfo" to obtain AuthResponse.
        /// </summary>
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public IItemsTypeClient ItemsTypeClient { get; set; }

        [Inject]
        public IItemsSubCategoryClient SubCategoryClient { get; set; }

        [Inject]
        public IItemsCategoryClient ItemsCategoryClient { get; set; }

        [Inject]
        public IUnitClient UnitClient { get; set; }

        [Inject]
        public IAccTreeClient AccTreeClient { get; set; }

        [Inject]
        public IItemClient ItemClient { get; set; }

        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        #endregion

        #region "HTML Parameters"

        /// <summary>
        /// Invoked with false when the panel is dismissed without saving, and with true only after
        /// the server accepts the item.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnClose { get; set; }

        /// <summary>
        /// A positive value means edit mode: it selects the button text and title, and the item is
        /// fetched by this id; zero or negative means a new item.
        /// </summary>
        [Parameter]
        public int ItemId { get; set; }

        [Parameter]
        public IItemsRateClient? ItemsRateClient { get; set; }

        #endregion

        #region "Variable Declaration"

        /// <summary>
        /// Stays null until initialization reaches its last step, and also if loading throws before
        /// then; BuildPanelContent then renders no form.
        /// </summary>
        private DtoForItems? Item { get; set; }
        private string PanelTitle { get; set; }
        /// <summary>
        /// Changed to a progress label while a submit is running and restored in the submit's
        /// finally block.
        /// </summary>
        private string PrimaryButtonText { get; set; }
        /// <summary>
        /// Set only for the duration of a submit; DisablePrimaryBtn combines it with the
        /// required-field checks.
        /// </summary>
        private bool DisablePrimaryButton { get; set; }
        /// <summary>
        /// While true, the panel body shows a spinner instead of the form.
        /// </summary>
        private bool ShowPanelSpinner { get; set; }

        private IEnumerable<DtoForItemsCategory> ItemsCategories { get; set; }
        private IEnumerable<DtoForItemsSubCategory> ItemsSubCategories { get; set; }
        private List<DtoForUnitTable>? Units { get; set; }
        /// <summary>
        /// Supplies the staff id for the audit fields on submit and the organization type that
        /// decides whether the Taxable checkbox is shown.
        /// </summary>
        private DtosForOrgnAuthResponse AuthResponse { get; set; }

        #endregion

        #region "Component Lifecycle events"

        /// <summary>
        /// For UI component initialization
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set before the first await so the render that happens while data loads shows the
                // spinner rather than an empty form.
                ShowPanelSpinner = true;
                DisablePrimaryButton = false;

                // For example, ItemId 5 gives "Update" and "Edit Item", while ItemId 0 gives "Add"
                // and "Add Item".
                PrimaryButtonText = ItemId > 0 ? "Update" : "Add";
                PanelTitle = ItemId > 0 ? "Edit Item" : "Add Item";

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>(
                    "orgnInfo"
                );

                // All three requests start before anything is awaited so they overlap; if any
                // fails, WhenAll rethrows and the catch blocks below handle it.
                var unitsTask = UnitClient.GetUnitsAsync();
                var itemsCategoriesTask = ItemsCategoryClient.GetCategoriesAsync();
                var itemsSubCategoriesTask = SubCategoryClient.GetSubCategoriesAsync();
                await Task.WhenAll(unitsTask, itemsCategoriesTask, itemsSubCategoriesTask);

                // Reading Result does not block here because WhenAll has already completed every
                // task.
                Units = unitsTask.Result;
                ItemsCategories = itemsCategoriesTask.Result;
                ItemsSubCategories = itemsSubCategoriesTask.Result;
                // The item fetch runs only after the lookup lists arrive; a new item starts with
                // IsActive true, so the Active checkbox begins checked.
                Item = ItemId > 0 ? await ItemClient.GetItemAsync(ItemId) : new() { IsActive = true };
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared helper with the toast service, while any other
                // exception shows its message as an error toast. In either case Item may stay
                // null, leaving the form empty.
                Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the spinner never stays up; StateHasChanged
                // requests a render with whatever data was loaded.
                ShowPanelSpinner = false;
                StateHasChanged();
            }
        }

        #endregion

        #region "Component Event Handler"

        /// <summary>
        /// Called by the dialog's close callback: status false means the panel was dismissed, true
        /// means the primary button was pressed.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                // Dismissal skips saving entirely and passes false straight through to the parent.
                await OnClose.InvokeAsync(status);
                return;
            }

            try
            {
                // Blocks a second click and shows progress text until the finally block restores
                // both values.
                DisablePrimaryButton = true;
                PrimaryButtonText = Item.ItemsId > 0 ? "Updating..." : "Adding...";
                Item.OfficeId = ScomsConfig.OfficeId;
                // If AuthResponse, its employee info or the staff id is null, .Value throws
                // InvalidOperationException, which the general catch shows as an error toast, and
                // nothing is submitted.
                Item.LastUpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
                // Only new items (ItemsId zero or less) get CreatedBy, so editing an existing item
                // leaves its creator as it was.
                if (Item.ItemsId <= 0) Item.CreatedBy = Item.LastUpdatedBy;

                var response = await ItemClient.SubmitItemAsync(Item);

                // A rejected submit shows the server message and returns without calling OnClose,
                // so the panel stays open; the finally block still re-enables the button.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess(
                    Item.ItemsId > 0 ? "Item updated successfully" : "New item added successfully"
                );

                // Only this path reports true to the parent.
                await OnClose.InvokeAsync(true);
            }
            catch (HttpRequestException ex)
            {
                Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Restores the mode-specific label whether the submit succeeded, was rejected or
                // threw.
                PrimaryButtonText = Item.ItemsId > 0 ? "Update" : "Add";
                DisablePrimaryButton = false;
            }
        }

        #endregion

        /// <summary>
        /// The primary button is disabled when the name is blank, no category is chosen, or a
        /// submit is running. For example, a name of "  " gives true and so does CategoryId 0. When
        /// Item is null, IsNullOrWhiteSpace(null) is true, so the button is disabled; the lifted
        /// comparison null &lt;= 0 evaluates to false and changes nothing.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return string.IsNullOrWhiteSpace(Item?.ItemsName)
                || Item?.CategoryId <= 0
                || DisablePrimaryButton;
        }

        #region "Rendering"

        /// <summary>
        /// Sequence numbers are fixed literals per call site so the renderer can match frames
        /// between renders; each must stay unique and in source order, including across the title
        /// fragment and BuildPanelContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowAsPanel", true);
            builder.AddComponentParameter(2, "Width", "300px");
            builder.AddComponentParameter(3, "PrimaryButtonText", PrimaryButtonText);
            // Evaluated on every render, so the button state follows each field edit.
            builder.AddComponentParameter(4, "DisablePrimaryButton", DisablePrimaryBtn());
            // The dialog's close callback serves as both cancel and submit; the boolean it passes
            // decides which, as handled in HandlePanelSubmitAsync.
            builder.AddComponentParameter(
                5,
                "OnClose",
                EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync)
            );
            // Always true here; this component never hides the dialog itself and only signals the
            // parent through OnClose.
            builder.AddComponentParameter(6, "ShowDialog", true);
            builder.AddComponentParameter(
                7,
                "Title",
                (RenderFragment)(titleBuilder => titleBuilder.AddContent(8, PanelTitle))
            );
            // Passing the method group as a RenderFragment lets the panel body re-render from
            // current state each time the dialog renders its content.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)BuildPanelContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the spinner while loading, renders nothing if no item was loaded, and otherwise
        /// builds the form fields in order.
        /// </summary>
        private void BuildPanelContent(RenderTreeBuilder builder)
        {
            if (ShowPanelSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(10);
                builder.CloseComponent();
                return;
            }

            if (Item is null)
            {
                return;
            }

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mb-1");
            builder.OpenComponent<ScomsTextBox>(13);
            builder.AddComponentParameter(14, "Label", "Item Name");
            builder.AddComponentParameter(15, "Placeholder", "Item Name");
            builder.AddComponentParameter(16, "FloatingLabel", true);
            builder.AddComponentParameter(17, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(18, "Value", Item.ItemsName);
            // Each change callback writes directly into Item. Because the callback is created with
            // this component as receiver, the component re-renders after every change, which
            // re-evaluates DisablePrimaryBtn.
            builder.AddComponentParameter(
                19,
                "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Item.ItemsName = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "mb-1");
            builder.OpenComponent<ScomsTextBox>(22);
            builder.AddComponentParameter(23, "Label", "Item Code");
            builder.AddComponentParameter(24, "Placeholder", "Item Code");
            builder.AddComponentParameter(25, "FloatingLabel", true);
            builder.AddComponentParameter(26, "Value", Item.ItemsCode);
            builder.AddComponentParameter(
                27,
                "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Item.ItemsCode = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "mb-1");
            builder.OpenComponent<ScomsTextBox>(30);
            builder.AddComponentParameter(31, "Label", "Barcode");
            builder.AddComponentParameter(32, "Placeholder", "Barcode");
            builder.AddComponentParameter(33, "FloatingLabel", true);
            builder.AddComponentParameter(34, "Value", Item.BarCode);
            builder.AddComponentParameter(
                35,
                "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Item.BarCode = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "mb-1");
            builder.OpenComponent<ScomsTextBox>(38);
            builder.AddComponentParameter(39, "Label", "HS Code");
            builder.AddComponentParameter(40, "Placeholder", "HS Code");
            builder.AddComponentParameter(41, "FloatingLabel", true);
            builder.AddComponentParameter(42, "Value", Item.HsCode);
            builder.AddComponentParameter(
                43,
                "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Item.HsCode = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "mb-1");
            // The dropdown is keyed by int: GetItemValue picks the id stored in Item and
            // GetItemText picks the displayed name.
            builder.OpenComponent<ScomsDropdownList<int, DtoForItemsCategory>>(46);
            builder.AddComponentParameter(47, "EnableFilter", true);
            builder.AddComponentParameter(48, "FloatingLabel", true);
            builder.AddComponentParameter(49, "Label", "Category");
            builder.AddComponentParameter(50, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(51, "DataSource", ItemsCategories);
            builder.AddComponentParameter(
                52,
                "GetItemValue",
                new Func<DtoForItemsCategory, int>(item => item.CategoryId)
            );
            builder.AddComponentParameter(
                53,
                "GetItemText",
                new Func<DtoForItemsCategory, string>(item => item.CategoryName)
            );
            builder.AddComponentParameter(54, "Placeholder", "Category");
            builder.AddComponentParameter(55, "SelectedValue", Item.CategoryId);
            builder.AddComponentParameter(
                56,
                "SelectedValueChanged",
                EventCallback.Factory.Create<int>(this, value => Item.CategoryId = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "mb-1");
            // Subcategory is optional: DisablePrimaryBtn does not check it, and the full
            // subcategory list is offered whatever category is chosen.
            builder.OpenComponent<ScomsDropdownList<int, DtoForItemsSubCategory>>(59);
            builder.AddComponentParameter(60, "EnableFilter", true);
            builder.AddComponentParameter(61, "FloatingLabel", true);
            builder.AddComponentParameter(62, "Label", "Sub Category");
            builder.AddComponentParameter(63, "DataSource", ItemsSubCategories);
            builder.AddComponentParameter(
                64,
                "GetItemValue",
                new Func<DtoForItemsSubCategory, int>(item => item.SubCategoryId)
            );
            builder.AddComponentParameter(
                65,
                "GetItemText",
                new Func<DtoForItemsSubCategory, string>(item => item.SubCategoryName)
            );
            builder.AddComponentParameter(66, "Placeholder", "Sub Category");
            builder.AddComponentParameter(67, "SelectedValue", Item.SubCategoryId);
            builder.AddComponentParameter(
                68,
                "SelectedValueChanged",
                EventCallback.Factory.Create<int>(this, value => Item.SubCategoryId = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "mb-1");
            // Loaded from the same parallel initialization as categories; if that load failed,
            // Units is null and Item is null too, so this code is not reached.
            builder.OpenComponent<ScomsDropdownList<int, DtoForUnitTable>>(71);
            builder.AddComponentParameter(72, "EnableFilter", true);
            builder.AddComponentParameter(73, "FloatingLabel", true);
            builder.AddComponentParameter(74, "Label", "Unit");
            builder.AddComponentParameter(75, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(76, "DataSource", (IEnumerable<DtoForUnitTable>)Units);
            builder.AddComponentParameter(
                77,
                "GetItemValue",
                new Func<DtoForUnitTable, int>(item => item.UnitId)
            );
            builder.AddComponentParameter(
                78,
                "GetItemText",
                new Func<DtoForUnitTable, string>(item => item.UnitName)
            );
            builder.AddComponentParameter(79, "Placeholder", "Units");
            builder.AddComponentParameter(80, "SelectedValue", Item.UnitId);
            builder.AddComponentParameter(
                81,
                "SelectedValueChanged",
                EventCallback.Factory.Create<int>(this, value => Item.UnitId = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "mb-1");
            // Integer input bound to ReOrderLevel; the shown code does not compare it with
            // MaxOrderLevel below.
            builder.OpenComponent<ScomsNumericTextBox<int>>(84);
            builder.AddComponentParameter(85, "Label", "Reorder Level");
            builder.AddComponentParameter(86, "Placeholder", "Reorder Level");
            builder.AddComponentParameter(87, "FloatingLabel", true);
            builder.AddComponentParameter(88, "Value", Item.ReOrderLevel);
            builder.AddComponentParameter(
                89,
                "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => Item.ReOrderLevel = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "mb-1");
            builder.OpenComponent<ScomsNumericTextBox<int>>(92);
            builder.AddComponentParameter(93, "Label", "Max Order Level");
            builder.AddComponentParameter(94, "Placeholder", "Max Order Level");
            builder.AddComponentParameter(95, "FloatingLabel", true);
            builder.AddComponentParameter(96, "Value", Item.MaxOrderLevel);
            builder.AddComponentParameter(
                97,
                "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => Item.MaxOrderLevel = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            // Purchase and sales rates are offered only when adding a new item; in edit mode these
            // fields are not rendered, so the loaded item's rate values are sent back unchanged.
            if (!(Item.ItemsId > 0))
            {
                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "mb-1");
                // Rates are typed as float to match the numeric box's generic argument and the
                // item's rate properties.
                builder.OpenComponent<ScomsNumericTextBox<float>>(100);
                builder.AddComponentParameter(101, "Label", "Purchase Rate");
                builder.AddComponentParameter(102, "Placeholder", "Purchase Rate");
                builder.AddComponentParameter(103, "FloatingLabel", true);
                builder.AddComponentParameter(104, "Value", Item.PurchaseRate);
                builder.AddComponentParameter(
                    105,
                    "ValueChanged",
                    EventCallback.Factory.Create<float>(this, value => Item.PurchaseRate = value)
                );
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(106, "div");
                builder.AddAttribute(107, "class", "mb-1");
                builder.OpenComponent<ScomsNumericTextBox<float>>(108);
                builder.AddComponentParameter(109, "Label", "Sales Rate");
                builder.AddComponentParameter(110, "Placeholder", "Sales Rate");
                builder.AddComponentParameter(111, "FloatingLabel", true);
                builder.AddComponentParameter(112, "Value", Item.SalesRate);
                builder.AddComponentParameter(
                    113,
                    "ValueChanged",
                    EventCallback.Factory.Create<float>(this, value => Item.SalesRate = value)
                );
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "mb-1");
            builder.OpenComponent<ScomsTextBox>(116);
            builder.AddComponentParameter(117, "Label", "Remarks");
            builder.AddComponentParameter(118, "Multiline", true);
            builder.AddComponentParameter(119, "MultilineRow", "3");
            builder.AddComponentParameter(120, "Placeholder", "Remarks");
            builder.AddComponentParameter(121, "FloatingLabel", true);
            builder.AddComponentParameter(122, "Value", Item.Remarks);
            builder.AddComponentParameter(
                123,
                "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Item.Remarks = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            // New items start checked here because initialization sets IsActive to true.
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "mb-1");
            builder.OpenComponent<ScomsCheckbox>(126);
            builder.AddComponentParameter(127, "Label", "Active");
            builder.AddComponentParameter(128, "Checked", Item.IsActive);
            builder.AddComponentParameter(
                129,
                "CheckedChanged",
                EventCallback.Factory.Create<bool>(this, value => Item.IsActive = value)
            );
            builder.CloseComponent();
            builder.CloseElement();

            // The Taxable checkbox is hidden only when the organization type is Pan. If
            // AuthResponse or its profile is null, null != Pan is true, so the checkbox is shown.
            if (AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.Pan)
            {
                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", "mb-1");
                builder.OpenComponent<ScomsCheckbox>(132);
                builder.AddComponentParameter(133, "Label", "Taxable");
                builder.AddComponentParameter(134, "Checked", Item.IsTaxable);
                builder.AddComponentParameter(
                    135,
                    "CheckedChanged",
                    EventCallback.Factory.Create<bool>(this, value => Item.IsTaxable = value)
                );
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        #endregion
    }
}
