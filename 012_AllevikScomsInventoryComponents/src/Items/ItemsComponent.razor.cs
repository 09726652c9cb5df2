/*
 * Lists inventory items in a paged, sortable grid that can be filtered by category, sub-category
 * and a debounced text search, and hosts an item entry panel and a rates dialog. Startup reads
 * organisation info from local storage, resolves the sub-menu, asks JavaScript for a page size,
 * then loads categories and the first page of items in parallel. Each filter, sort or page event
 * writes into the shared ItemsFilter and then refetches, so ItemsFilter is what every items query
 * is built from. The render tree is built by hand with fixed sequence numbers, and the grid
 * reference captured during render lets the refresh path toggle the grid's own spinner.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Inventory.Components.Setup;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Inventory.Components.Items;

public class ItemsComponent : ComponentBase
{
    #region [Inject]

    /// <summary>
    /// Delays the search refresh so typing does not send one request per keystroke.
    /// </summary>
    [Inject] public DebounceService DebounceService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IItemsTypeClient ItemsTypeClient { get; set; }
    [Inject] public IItemsSubCategoryClient SubCategoryClient { get; set; }
    [Inject] public IItemsCategoryClient ItemsCategoryClient { get; set; }
    [Inject] public IUnitClient UnitClient { get; set; }
    [Inject] public CYRODEX.Client.Interface.Accounting.IAccTreeClient AccTreeClient { get; set; }
    [Inject] public IItemClient ItemClient { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public IItemsRateClient ItemsRateClient { get; set; }

    #endregion

    #region [Variables]

    /// <summary>
    /// Starts as a plain instance so RefreshItemsAsync can set ShowSpinner before the first render;
    /// the reference capture in BuildRenderTree replaces it with the rendered grid.
    /// </summary>
    ScomsGridView<DtoForItems> ItemGridView { get; set; } = new();
    ItemsFilter ItemsFilter { get; set; } = new();
    /// <summary>
    /// Holds the last sort the grid reported, and is passed back as SortField and SortingMode so
    /// the grid shows the active sort after a refetch.
    /// </summary>
    ScomsGridView<DtoForItems>.GridSort GridSort { get; set; } = new();
    /// <summary>
    /// One page of results; the first row's TotalCount is used as the grid's total row count.
    /// </summary>
    IEnumerable<DtoForItems> Items { get; set; }
    /// <summary>
    /// Read by DisablePrimaryBtn to decide whether the primary button is disabled.
    /// </summary>
    private DtoForItems Item { get; set; }

    /// <summary>
    /// While true, the page-level spinner replaces the toolbar and grid; it is used for the initial
    /// load and for category changes.
    /// </summary>
    private bool ShowSpinner { get; set; }
    /// <summary>
    /// While true, ItemEntryComponent is part of the render tree.
    /// </summary>
    private bool ShowPanel { get; set; }
    private bool DisablePrimaryButton { get; set; }
    private DtoForSubMenus SubMenu { get; set; }
    private int PageSize { get; set; }
    private IEnumerable<DtoForItemsCategory> ItemsCategories { get; set; }
    private IEnumerable<DtoForItemsSubCategory> ItemsSubCategories { get; set; }
    private DtosForOrgnAuthResponse AuthResponse { get; set; }
    private bool ShowItemsRateDialog { get; set; }
    /// <summary>
    /// Shared by the entry panel and the rates dialog; 0 is passed to the panel when there is no
    /// existing item.
    /// </summary>
    private int ItemId { get; set; }

    #endregion

    #region [Initaailization]

    /// <summary>
    /// Loads everything the page needs, retrying the whole sequence once on the first
    /// HttpRequestException before showing an error.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Records that the single silent retry has been used; a second HttpRequestException is
        // reported and ends the loop.
        bool hasUnauthorizedRetry = false;
        bool retry;

        do
        {
            retry = false;

            try
            {
                ShowSpinner = true;

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);

                // Both URL parts get a leading slash before the lookup; the returned sub-menu
                // supplies the toolbar actions and the permissions that decide whether the Action
                // column is shown.
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // The page size is fetched before the first items request, so the first page
                // already uses the size the grid will show.
                ItemsFilter.PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                ItemsFilter.OfficeId = (int)ScomsConfig.OfficeId;

                // Both requests are started before either is awaited, so they run concurrently.
                var categoriesTask =
                    ItemsCategoryClient.GetCategoriesAsync();

                var itemsTask =
                    ItemClient.GetItemsAsync(ItemsFilter);

                await Task.WhenAll(categoriesTask, itemsTask)
                    .ConfigureAwait(false);

                // Reading Result does not block here because WhenAll has already completed both
                // tasks; a faulted task would have thrown at the await.
                ItemsCategories = categoriesTask.Result;
                Items = itemsTask.Result;
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    // Leaves the do loop even though retry is false anyway; the finally block
                    // still runs first.
                    break;
                }

                // Setting retry repeats the whole attempt, including the local-storage read and
                // the page-size call, not only the failed request.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Any other error is shown as a toast with no retry.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after every attempt, so the spinner is also cleared briefly between a
                // failure and its retry.
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Refetches the current page with the whole ItemsFilter; it uses the grid's spinner instead of
    /// ShowSpinner so the toolbar and filters stay on screen.
    /// </summary>
    private async Task RefreshItemsAsync()
    {
        try
        {
            ItemGridView.ShowSpinner = true;
            Items = await ItemClient
                .GetItemsAsync(ItemsFilter)
                .ConfigureAwait(false);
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
            ItemGridView.ShowSpinner = false;
            // ConfigureAwait(false) may resume off the renderer's context, so the rerender is
            // marshalled through InvokeAsync; the returned task is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    #endregion

    #region [Buttons]

    private void ShowItemPanel(DtoForItems? item)
    {
        // A null item gives 0.
        ItemId = item?.ItemsId ?? 0;
        ShowPanel = true;
    }

    private void OnAddBtnClicked()
    {
        ShowItemPanel(new DtoForItems());
    }
    /// <summary>
    /// Closes the panel either way; a true status also reloads items so saved changes appear, while
    /// false just closes without a request.
    /// </summary>
    async Task HandlePanelSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        ShowPanel = false;
        await RefreshItemsAsync().ConfigureAwait(false);
    }

    #endregion

    #region [Validation]

    private bool DisablePrimaryBtn()
    {
        // Disabled when the name is blank, the category is zero or negative, or the flag is set.
        // Example: Item null gives IsNullOrWhiteSpace(null) true, so disabled; name "A" with
        // CategoryId 0 is also disabled.
        return string.IsNullOrWhiteSpace(Item?.ItemsName) ||
               Item is { CategoryId: <= 0 } ||
               DisablePrimaryButton;
    }

    #endregion
    #region [Grid View]

    /// <summary>
    /// Stores the new category in the filter, then loads that category's sub-categories and the
    /// matching items in parallel behind the page-level spinner.
    /// </summary>
    private async Task OnCategoryChangedAsync(int categoryId)
    {
        try
        {
            ItemsFilter.CategoryId = categoryId;
            ShowSpinner = true;
            var subCategoriesTask = SubCategoryClient.GetSubCategoriesAsync(categoryId);

            var itemsTask =
                ItemClient.GetItemsAsync(ItemsFilter);

            await Task.WhenAll(subCategoriesTask, itemsTask)
                .ConfigureAwait(false);

            ItemsSubCategories = subCategoriesTask.Result;
            Items = itemsTask.Result;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Forces a rerender after the state changes made off the render context.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task OnSubCategoryChangedAsync(int subCategoryId)
    {
        // Only the sub-category changes; the refetch keeps every other filter value.
        ItemsFilter.SubCategoryId = subCategoryId;
        await RefreshItemsAsync().ConfigureAwait(false);
    }

    private async Task ItemsGlobalSearchAsync(string searchValue)
    {
        // The filter text is updated on every input, so whichever refresh the debounce service
        // finally runs reads the latest text.
        ItemsFilter.GlobalSearch = searchValue;
        await DebounceService.DebounceAsync(async () =>
        {
            await RefreshItemsAsync().ConfigureAwait(false);
        }, 500);
    }

    private async Task OnItemPageChangedAsync(int pageNumber)
    {
        // The grid's page number goes straight into the filter; page size and sort stay as they
        // were.
        ItemsFilter.PageNumber = pageNumber;
        await RefreshItemsAsync().ConfigureAwait(false);
    }

    private async Task OnItemsSortAsync(ScomsGridView<DtoForItems>.GridSort gridSort)
    {
        // Copied before the refetch so the next render passes the same sort back to the grid.
        GridSort.SortingMode = gridSort.SortingMode;
        GridSort.Field = gridSort.Field;

        // Maps the grid's field name to the server sort key; for example a click on the Stock
        // column gives ItemsSortBy.Stock. An unrecognised field keeps the previous SortBy.
        ItemsFilter.SortBy = gridSort.Field switch
        {
            nameof(DtoForItems.ItemsName) => ItemsSortBy.ItemName,
            nameof(DtoForItems.ItemsCode) => ItemsSortBy.ItemCode,
            nameof(DtoForItems.CategoryName) => ItemsSortBy.CategoryName,
            nameof(DtoForItems.PurchaseRate) => ItemsSortBy.PurchaseRate,
            nameof(DtoForItems.SalesRate) => ItemsSortBy.SalesRate,
            nameof(DtoForItems.Remarks) => ItemsSortBy.Remarks,
            nameof(DtoForItems.ReOrderLevel) => ItemsSortBy.ReOrderLevel,
            nameof(DtoForItems.MaxOrderLevel) => ItemsSortBy.MaxOrderLevel,
            nameof(DtoForItems.Stock) => ItemsSortBy.Stock,
            _ => ItemsFilter.SortBy
        };

        // Any mode other than Ascending or Descending becomes NoSorting.
        ItemsFilter.SortType = gridSort.SortingMode switch
        {
            SortingMode.Ascending => SortType.Asc,
            SortingMode.Descending => SortType.Desc,
            _ => SortType.NoSorting
        };

        await RefreshItemsAsync().ConfigureAwait(false);
    }

    private void OpenItemsRateDialog(int itemId)
    {
        // Setting ItemId before the flag lets the dialog title and ItemsRateComponent read the
        // chosen item on the next render.
        ItemId = itemId;
        ShowItemsRateDialog = true;
    }

    #endregion

    #region [Render]

    /// <summary>
    /// While ShowSpinner is true only the spinner renders; the entry panel and the rates dialog are
    /// built in both cases. Sequence numbers are fixed literals per source position, which Blazor's
    /// diffing relies on, so new frames need their own numbers.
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
            builder.AddAttribute(2, "class", "card mt-1");
            // A null palette leaves the style ending in "solid " with no colour.
            builder.AddAttribute(3, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");

            // A missing sub-menu yields an empty list, so no action buttons render.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "Title", action.Title);
                builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                // foreach gives each iteration its own action variable, so every button's lambda
                // calls its own action's function.
                builder.AddComponentParameter(12, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => ActionService.HandleActionClick(this, action?.Function)));
                // The disabled state is evaluated at render time and only changes when the
                // component rerenders.
                builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(15, "i");
                    iconBuilder.AddAttribute(16, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // An auto-margin spacer that pushes the filter controls to the right of the action
            // buttons.
            builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex align-items-center gap-1");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<int, DtoForItemsCategory>>(22);
            builder.AddComponentParameter(23, "EnableFilter", true);
            builder.AddComponentParameter(24, "FloatingLabel", true);
            builder.AddComponentParameter(25, "Label", "Category");
            builder.AddComponentParameter(26, "Clearable", true);
            // Two-way binding by hand: the filter supplies the value and a change runs
            // OnCategoryChangedAsync.
            builder.AddComponentParameter(27, "SelectedValue", ItemsFilter.CategoryId);
            builder.AddComponentParameter(28, "SelectedValueChanged",
                EventCallback.Factory.Create<int>(this, OnCategoryChangedAsync));
            builder.AddComponentParameter(29, "DataSource", ItemsCategories);
            builder.AddComponentParameter(30, "GetItemValue",
                (Func<DtoForItemsCategory, int>)(item => item.CategoryId));
            builder.AddComponentParameter(31, "GetItemText",
                (Func<DtoForItemsCategory, string>)(item => item.CategoryName));
            builder.AddComponentParameter(32, "Placeholder", "Category");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<int, DtoForItemsSubCategory>>(36);
            builder.AddComponentParameter(37, "EnableFilter", true);
            builder.AddComponentParameter(38, "FloatingLabel", true);
            builder.AddComponentParameter(39, "Label", "Sub Category");
            // Same pattern as the category list; a change runs OnSubCategoryChangedAsync, which
            // refreshes only through the grid spinner.
            builder.AddComponentParameter(40, "SelectedValue", ItemsFilter.SubCategoryId);
            builder.AddComponentParameter(41, "Clearable", true);
            builder.AddComponentParameter(42, "SelectedValueChanged",
                EventCallback.Factory.Create<int>(this, OnSubCategoryChangedAsync));
            builder.AddComponentParameter(43, "DataSource", ItemsSubCategories);
            builder.AddComponentParameter(44, "GetItemValue",
                (Func<DtoForItemsSubCategory, int>)(item => item.SubCategoryId));
            builder.AddComponentParameter(45, "GetItemText",
                (Func<DtoForItemsSubCategory, string>)(item => item.SubCategoryName));
            builder.AddComponentParameter(46, "Placeholder", "Sub Category");
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the group holding both dropdowns; the search box that follows sits directly
            // in the header row.
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(50);
            builder.AddComponentParameter(51, "FloatingLabel", true);
            builder.AddComponentParameter(52, "Label", "Search");
            builder.AddComponentParameter(53, "Placeholder", "Search");
            // Each input event starts the debounced search; ValueChanged below also writes the
            // text into the filter.
            builder.AddComponentParameter(54, "OnInput",
                EventCallback.Factory.Create<string>(this, e => ItemsGlobalSearchAsync(e)));
            builder.AddComponentParameter(55, "Value", ItemsFilter.GlobalSearch);
            builder.AddComponentParameter(56, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ItemsFilter.GlobalSearch = value));
            builder.CloseComponent();
            builder.CloseElement();

            // These three closes end the header row, the card header and the card, so the grid
            // renders after the card, not inside it.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForItems>>(58);
            builder.AddComponentParameter(59, "DataSource", Items);
            builder.AddComponentParameter(60, "EnableSorting", true);
            builder.AddComponentParameter(61, "EnableDynamicPagination", true);
            builder.AddComponentParameter(62, "PageSize", ItemsFilter.PageSize);
            builder.AddComponentParameter(63, "CurrentPage", ItemsFilter.PageNumber);
            // With a null or empty page the total is 0.
            builder.AddComponentParameter(64, "TotalRows", Items?.FirstOrDefault()?.TotalCount ?? 0);
            builder.AddComponentParameter(65, "OnSort",
                EventCallback.Factory.Create<ScomsGridView<DtoForItems>.GridSort>(this, OnItemsSortAsync));
            builder.AddComponentParameter(66, "OnPageChanged",
                EventCallback.Factory.Create<int>(this, OnItemPageChangedAsync));
            builder.AddComponentParameter(67, "SortField", GridSort.Field);
            builder.AddComponentParameter(68, "SortingMode", GridSort.SortingMode);
            builder.AddComponentParameter(69, "EnablePagination", true);
            builder.AddAttribute(70, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(71);
                gridBuilder.AddAttribute(72, "ChildContent", (RenderFragment)BuildItemColumns);
                gridBuilder.CloseComponent();
            }));
            // The grid is removed while ShowSpinner is true, so after a category change a new grid
            // instance is created and this capture swaps the reference used by RefreshItemsAsync.
            builder.AddComponentReferenceCapture(127,
                value => ItemGridView = (ScomsGridView<DtoForItems>)value);
            builder.CloseComponent();
        }

        if (ShowPanel)
        {
            // Mounted only while ShowPanel is true; its OnClose result goes to
            // HandlePanelSubmitAsync.
            builder.OpenComponent<ItemEntryComponent>(128);
            builder.AddComponentParameter(129, "ItemId", ItemId);
            builder.AddComponentParameter(130, "OnClose",
                EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.CloseComponent();
        }

        // The dialog is always in the tree; ShowDialog controls visibility and OnClose resets the
        // flag.
        builder.OpenComponent<ScomsDialog>(131);
        builder.AddComponentParameter(132, "ShowAsPanel", true);
        builder.AddComponentParameter(133, "Width", "500px");
        builder.AddComponentParameter(134, "ShowFooter", false);
        builder.AddComponentParameter(135, "OnClose",
            EventCallback.Factory.Create<bool>(this, () => ShowItemsRateDialog = false));
        builder.AddComponentParameter(136, "ShowDialog", ShowItemsRateDialog);
        builder.AddAttribute(137, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(138, "Rates of ");
            // The name is looked up in the current page only; if the item is not on it, the title
            // is just "Rates of ".
            titleBuilder.AddContent(139, Items?.FirstOrDefault(x => x.ItemsId == ItemId)?.ItemsName);
        }));
        builder.AddAttribute(140, "ChildContent", (RenderFragment)(rateBuilder =>
        {
            rateBuilder.OpenComponent<ItemsRateComponent>(141);
            rateBuilder.AddComponentParameter(142, "ItemId", ItemId);
            rateBuilder.AddComponentParameter(143, "EnableStaticActions", true);
            rateBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the grid columns; AddColumn uses three sequence numbers per call, so each column gets
    /// its own block of numbers.
    /// </summary>
    private void BuildItemColumns(RenderTreeBuilder builder)
    {
        AddColumn(builder, 73, "Item", "ItemsName");
        AddColumn(builder, 77, "Code", "ItemsCode");
        AddColumn(builder, 81, "Category", "CategoryName");
        AddColumn(builder, 85, "Reorder Level", "ReOrderLevel");
        AddColumn(builder, 89, "Max Order Level", "MaxOrderLevel");

        builder.OpenComponent<GridColumn>(93);
        builder.AddComponentParameter(94, "Heading", "Stock");
        builder.AddComponentParameter(95, "Field", "Stock");
        // The cell is left empty for Service and NonInventory items; every other type shows its
        // stock value.
        builder.AddAttribute(96, "Template", (RenderFragment<object>)(context => stockBuilder =>
        {
            // The template receives the row as object, so it is cast back to DtoForItems.
            var item = context as DtoForItems;
            if (item.Type != ItemsType.Service && item.Type != ItemsType.NonInventory)
            {
                stockBuilder.OpenElement(97, "span");
                stockBuilder.AddContent(98, item.Stock);
                stockBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();

        AddColumn(builder, 100, "Purchase Rate", "PurchaseRate");
        AddColumn(builder, 104, "Sales Rate", "SalesRate");
        AddColumn(builder, 108, "Remarks", "Remarks");

        // The Action column appears only when the sub-menu grants Update; the comparison with true
        // treats a null sub-menu or permission list as no permission.
        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true)
        {
            builder.OpenComponent<GridColumn>(111);
            builder.AddComponentParameter(112, "Heading", "Action");
            builder.AddAttribute(113, "Template", (RenderFragment<object>)(context => actionBuilder =>
            {
                var item = context as DtoForItems;
                actionBuilder.OpenElement(114, "div");
                actionBuilder.AddAttribute(115, "class", "d-flex gap-1");

                actionBuilder.OpenComponent<ScomsButton>(116);
                actionBuilder.AddComponentParameter(117, "ButtonClass", "p-0 m-0 px-1 border-0 brand-color");
                actionBuilder.AddComponentParameter(118, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowItemPanel(item)));
                actionBuilder.AddAttribute(119, "ChildContent", (RenderFragment)(iconBuilder =>
                    iconBuilder.AddMarkupContent(120, "<i class=\"fa fa-edit\"></i>")));
                actionBuilder.CloseComponent();

                actionBuilder.OpenComponent<ScomsButton>(122);
                actionBuilder.AddComponentParameter(123, "ButtonClass", "p-0 m-0 px-1 border-0 brand-color");
                actionBuilder.AddComponentParameter(124, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenItemsRateDialog(item.ItemsId)));
                actionBuilder.AddAttribute(125, "ChildContent", (RenderFragment)(iconBuilder =>
                    iconBuilder.AddMarkupContent(126, "<i class=\"fa fa-money-bill\"></i>")));
                actionBuilder.CloseComponent();

                actionBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Uses sequence, sequence+1 and sequence+2; for example 73 gives 73, 74 and 75. Callers space
    /// their starting numbers by four, so these ranges never overlap the column, stock or action
    /// frames.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.CloseComponent();
    }

    #endregion
}
