using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup
{
    /// <summary>
    /// Admin list of houses, built in code rather than markup. It loads the list once on init and
    /// reloads it after every successful save, keeping a copy under the "houses" local storage key.
    /// One dialog panel serves both adding and editing a house.
    /// </summary>
    public class HouseListComponent : ComponentBase
    {
        #region Properties

        /// <summary>
        /// A reference to the ScomsGridView for Houses, enabling interaction with the grid component.
        /// </summary>
        private ScomsGridView<DtoForHouse> HouseGrid;

        /// <summary>
        /// JS interop service for executing JavaScript functions from Blazor.
        /// </summary>
        [Inject]
        public JsInteropService? JsInteropService { get; set; }

        /// <summary>
        /// Service for displaying toast messages.
        /// </summary>
        [Inject]
        public IToastService? ToastService { get; set; }

        /// <summary>
        /// Client for communicating with API (CRUD operations for houses).
        /// </summary>
        [Inject]
        public IHouseClient? HouseClient { get; set; }

        /// <summary>
        /// Service for accessing and managing local storage.
        /// </summary>
        [Inject]
        public ILocalStorageService? LocalStorageService { get; set; }

        /// <summary>
        /// The ID of the submenu that determines available actions in this component.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }

        /// <summary>
        /// The URL identifier for the parent application.
        /// </summary>
        [Parameter] public string? ApplicationUrl { get; set; }

        /// <summary>
        /// The URL identifier for the menu containing this component.
        /// </summary>
        [Parameter] public string? MenuUrl { get; set; }

        /// <summary>
        /// Tenant ID used for managing multi-tenant data separation.
        /// </summary>
        [Parameter] public string? TenantId { get; set; }

        /// <summary>
        /// When enabled, displays hard-coded Refresh and Add buttons instead of dynamic submenu actions.
        /// </summary>
        [Parameter] public bool ShowStaticActions { get; set; } = false;

        
        /// <summary>
        /// Rows per grid page. When the parent leaves it null, OnInitializedAsync fills it once
        /// from JsInteropService. The render reads PageSize!.Value, so it is expected to hold a
        /// value by then.
        /// </summary>
        [Parameter] public int? PageSize { get; set; }

        /// <summary>
        /// List of all houses retrieved from the database.
        /// </summary>
        public List<DtoForHouse>? Houses { get; set; }

        /// <summary>
        /// The currently selected or being edited house entity.
        /// </summary>
        public DtoForHouse? House { get; set; }

        /// <summary>
        /// Flag indicating whether the dialog panel for create/update is visible.
        /// </summary>
        public bool ShowPanel { get; set; } = false;

        /// <summary>
        /// Title text displayed in the dialog panel (e.g., "Add House" or "Edit House").
        /// </summary>
        public string? PanelTitle { get; set; }

        /// <summary>
        /// Dynamic text for the primary action button in the dialog ("Add", "Update", etc.).
        /// </summary>
        public string? PrimaryButtonText { get; set; }

        /// <summary>
        /// Controls the enabled/disabled state of the primary button in the panel.
        /// </summary>
        public bool DisablePrimaryButton { get; set; } = false;

        /// <summary>
        /// Menu action permissions and available operations fetched from the API.
        /// </summary>
        public DtoForSubMenus? SubMenu { get; set; }

        /// <summary>
        /// Stores the original house name when editing an existing house, used to detect changes.
        /// </summary>
        public string? ExistingHouse { get; set; }

        /// <summary>
        /// Flag indicating whether the loading spinner is displayed instead of the content.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;

        #endregion

        /// <summary>
        /// Initializes the component by fetching menu permissions and loading all houses from database.
        /// Executed once when the component is first initialized.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //Show Loader
            try
            {
                // While the spinner is on, the render emits only the spinner, so the grid and its
                // HouseGrid reference do not exist until loading ends.
                ShowSpinner = true;
                //Get Sub-Menu Permissions and Operation details
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                //Get Page Size
                PageSize ??= await JsInteropService!.GetDynamicPageSize().ConfigureAwait(false);

                //Call API to Get all Houses
                await RefreshHousesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                //Handle Unexpected Errors
                HandleException.HttpRequestException(ex, ToastService!);
            }
            catch (Exception ex)
            {
                //Display Error
                ToastService!.ShowError(ex.Message);
            }
            finally
            {
                //Hide Loader
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Refreshes the house list by calling the API, updating local storage, and triggering UI re-render.
        /// </summary>
        private async Task RefreshHousesAsync()
        {
            // The spinner flag and the re-render in finally run on both success and failure.
            // Without them, a failed load would leave the spinner on screen and hide the grid for
            // good.
            try
            {
                //Show Loader
                ShowSpinner = true;
                //Call API to Get all Houses
                Houses = await HouseClient!.GetHousesAsync().ConfigureAwait(false);
                //Remove existing data in LocalStorage
                await LocalStorageService!.RemoveItemAsync("houses").ConfigureAwait(false);
                //Store New data
                await LocalStorageService.SetItemAsync("houses", Houses).ConfigureAwait(false);
                //Trigger Re-render to display data
                InvokeAsync(StateHasChanged);
            }
            catch (HttpRequestException ex)
            {
                //Handle Unexpected Errors
                HandleException.HttpRequestException(ex, ToastService!);
            }
            catch (Exception ex)
            {
                //Display Error
                ToastService!.ShowError(ex.Message);
            }
            finally
            {
                //Hide Loader
                ShowSpinner = false;
                // A second render is needed because the spinner is cleared after the success-path
                // render has already run.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Triggers search/filter action on the houses grid based on the input value.
        /// </summary>
        /// <param name="value">The search keyword used to filter houses.</param>
        public void HousesSearch(string value)
        {
            // HouseGrid is assigned only by the reference capture at grid render time. It stays
            // unset while the spinner is showing.
            HouseGrid!.Search(value);
        }

        /// <summary>
        /// Handles the click action for Add and Edit button.
        /// Shows the panel with prefilled data for editing or blank data for adding.
        /// </summary>
        /// <param name="house">The House entity selected for editing.</param>
        private async Task ShowHousePanelAsync(DtoForHouse house)
        {
            // Any house with Id zero or less opens in add mode. The static Add button relies on a
            // fresh DtoForHouse falling into this branch.
            try
            {
                //Check whether Id is 0.
                //If It's 0 then It's Add operation. Otherwise Update
                if ((house.Id ?? 0) <= 0)
                {
                    //Set Dynamic Primary button
                    PrimaryButtonText = "Add";
                    // A new object is bound to the panel, so typing never writes into the DTO that
                    // was passed in.
                    House = new();
                    PanelTitle = "Add House";
                }
                else
                {
                    //Set Dynamic Primary button
                    PrimaryButtonText = "Update";
                    //Call API to Get details based on Id
                    House = await HouseClient!.GetHouseAsync((short)house.Id).ConfigureAwait(false);
                    PanelTitle = "Edit House";
                }

                //Enable Primary button
                DisablePrimaryButton = false;
                //Display Panel
                ShowPanel = true;

                //Set ExistingHouse to display initial PrimaryButton
                ExistingHouse = House?.HouseName;
            }
            catch (HttpRequestException ex)
            {
                //Handle Unexpected Errors
                HandleException.HttpRequestException(ex, ToastService!);
            }
            catch (Exception ex)
            {
                //Display Error
                ToastService!.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Handles click action for Edit operation of a row.
        /// </summary>
        /// <param name="house">The house entity selected for editing.</param>
        private async Task HandleRowSelectAsync(DtoForHouse house)
        {
            // Row edit clicks reuse the same path as Add, and branch on the row's Id.
            await ShowHousePanelAsync(house).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles panel's submit event (triggered from dialog).
        /// Calls API for Add/Update operation and refreshes grid.
        /// </summary>
        /// <param name="status">True when the primary button was clicked; false when the dialog was closed.</param>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            //Close the dialog on Close button
            if (status == false)
            {
                // Closing does not save and does not reset House or ExistingHouse. The next open
                // overwrites both.
                ShowPanel = false;
                //Exit the method
                return;
            }

            bool keepPanelOpen = false;
            try
            {
                //Disable Primary button
                DisablePrimaryButton = true;
                //Change Primary button text
                PrimaryButtonText = House!.Id > 0 ? "Updating..." : "Adding...";

                //Trim input fields
                House!.HouseName = House?.HouseName?.Trim();

                //Call API to Save data
                Response response = await HouseClient!.SubmitHouseAsync(House).ConfigureAwait(false);

                //Check response is success or not
                //If there is an error show error toast message
                if (!response.IsSuccess)
                {
                    // The panel stays open with the typed name so the user can correct it.
                    keepPanelOpen = true;
                    DisablePrimaryButton = false;
                    PrimaryButtonText = House?.Id > 0 ? "Update" : "Add";
                    ToastService!.ShowError(response.Message);
                    return;
                }

                //Refresh Grid
                await RefreshHousesAsync().ConfigureAwait(false);

                //Display Success Message
                ToastService!.ShowSuccess(House?.Id > 0 ? "House updated successfully" : "New house added successfully");
            }
            catch (HttpRequestException ex)
            {
                //Handle Unexpected Errors
                HandleException.HttpRequestException(ex, ToastService!);
            }
            catch (Exception ex)
            {
                //Display Error
                ToastService!.ShowError(ex.Message);
            }
            finally
            {
                // Every path past the close check ends with the panel hidden, except a save the
                // API rejected.
                ShowPanel = keepPanelOpen;
            }
        }

        /// <summary>
        /// Determines whether the primary button in the dialog should be disabled,
        /// based on whether the house name has remained unchanged (on update).
        /// </summary>
        /// <returns>True if the house name hasn't changed, false if user modified it.</returns>
        private bool DisablePrimaryBtn()
        {
            // Both sides are trimmed and compared with case sensitivity. "Red " against "Red"
            // counts as unchanged and keeps the button disabled. "red" against "Red" counts as a
            // change and enables it.
            return (string.Equals(ExistingHouse?.Trim(), House?.HouseName?.Trim(), StringComparison.CurrentCulture));
        }

        /// <summary>
        /// Handles the static Add button click event when ShowStaticActions is enabled.
        /// Opens the panel for adding a new house.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await ShowHousePanelAsync(new DtoForHouse()).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the component layout: the action toolbar with search box, the houses grid
        /// and the add/edit panel.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The spinner replaces the whole card and grid. The dialog below is rendered in both
            // states.
            if (ShowSpinner)
            {
                //Loader
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                //Card with toolbar
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");

                // Static mode shows fixed Refresh and Add buttons and ignores SubMenu actions.
                // Otherwise buttons come only from the submenu.
                if (ShowStaticActions)
                {
                    //Static Refresh button
                    builder.OpenComponent<ScomsButton>(8);
                    builder.AddComponentParameter(9, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(10, "Title", "Refresh Houses");
                    // Refresh calls RefreshHousesAsync directly, which also rewrites the local
                    // storage copy.
                    builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshHousesAsync));
                    builder.AddAttribute(12, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.AddMarkupContent(13, "<i class=\"fa fa-refresh\"></i>");
                    }));
                    builder.CloseComponent();

                    //Static Add button
                    builder.OpenComponent<ScomsButton>(15);
                    builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(17, "Title", "Add House");
                    builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.AddMarkupContent(20, "<i class=\"fa fa-plus\"></i>");
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    //Dynamic Sub-Menu actions
                    foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        // Sequence numbers repeat on each loop pass, which is the usual way to
                        // render a loop with the render tree builder.
                        builder.OpenComponent<ScomsButton>(21);
                        builder.AddComponentParameter(22, "Title", action.Title);
                        builder.AddComponentParameter(23, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(24, "ButtonClass", action.ButtonClass);
                        // The click is dispatched by the action's Function value through
                        // ActionService, with this component passed as the target.
                        builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                        // Whether each button is enabled is decided by ActionService from the
                        // action's Method. It is re-evaluated on every render.
                        builder.AddComponentParameter(26, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddAttribute(27, "ChildContent", (RenderFragment)(iconBuilder =>
                        {
                            iconBuilder.OpenElement(28, "i");
                            iconBuilder.AddAttribute(29, "class", action?.Icon);
                            iconBuilder.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }

                // This empty auto-margin element pushes the search box to the far side of the
                // toolbar.
                builder.AddMarkupContent(30, "<div class=\"mx-auto\"></div>");

                //Search box
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(33);
                builder.AddComponentParameter(34, "Placeholder", "Search");
                // Each keystroke filters the grid through HousesSearch. The grid does the
                // filtering, so the Houses list is never changed by a search.
                builder.AddComponentParameter(35, "OnInput", EventCallback.Factory.Create<string>(this, HousesSearch));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //Houses grid
                builder.OpenComponent<ScomsGridView<DtoForHouse>>(36);
                builder.AddComponentParameter(37, "DataSource", (IEnumerable<DtoForHouse>?)Houses);
                // Paging and sorting are handled by the grid over the full list already loaded.
                if (PageSize.HasValue) builder.AddComponentParameter(38, "PageSize", PageSize.Value);
                builder.AddComponentParameter(39, "EnablePagination", true);
                builder.AddComponentParameter(40, "EnableSorting", true);
                builder.AddAttribute(41, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(42);
                    gridBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(44);
                        columnsBuilder.AddComponentParameter(45, "Field", "HouseName");
                        columnsBuilder.AddComponentParameter(46, "Heading", "House");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(48);
                        columnsBuilder.AddComponentParameter(49, "Heading", "Action");
                        columnsBuilder.AddAttribute(50, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            // Each row arrives as object and is cast back to DtoForHouse for the
                            // edit handler.
                            DtoForHouse? house = context as DtoForHouse;
                            //Show Edit button only when user has update permission
                            bool canUpdate = SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true;
                            if (canUpdate || ShowStaticActions)
                            {
                                templateBuilder.OpenComponent<ScomsButton>(51);
                                templateBuilder.AddComponentParameter(52, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                templateBuilder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(house!)));
                                templateBuilder.AddAttribute(54, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(55, "<i class=\"fa fa-edit\"></i>");
                                }));
                                templateBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // The grid instance is stored so HousesSearch can call Search on it.
                builder.AddComponentReferenceCapture(56, value => HouseGrid = (ScomsGridView<DtoForHouse>)value);
                builder.CloseComponent();
            }

            //Add/Edit panel
            builder.OpenComponent<ScomsDialog>(57);
            builder.AddComponentParameter(58, "ShowAsPanel", true);
            // The panel width is fixed at 300px.
            builder.AddComponentParameter(59, "Width", "300px");
            builder.AddComponentParameter(60, "PrimaryButtonText", PrimaryButtonText);
            // The button is disabled while a save is running, when the name is blank or
            // whitespace, or when it matches the stored name after trimming.
            builder.AddComponentParameter(61, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(House?.HouseName) || DisablePrimaryBtn());
            // The dialog reports true for the primary button and false for close.
            // HandlePanelSubmitAsync branches on this value.
            builder.AddComponentParameter(62, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(63, "ShowDialog", ShowPanel);
            builder.AddAttribute(64, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(65, PanelTitle);
            }));
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(panelBuilder =>
            {
                panelBuilder.OpenComponent<ScomsTextBox>(67);
                // Input is limited to letters by the text box. Trimming on submit still handles
                // edge spaces.
                panelBuilder.AddComponentParameter(68, "AlphabetsOnly", true);
                panelBuilder.AddComponentParameter(69, "Label", "House");
                panelBuilder.AddComponentParameter(70, "FloatingLabel", true);
                panelBuilder.AddComponentParameter(71, "EnableRequiredSymbol", true);
                panelBuilder.AddComponentParameter(72, "Value", House!.HouseName);
                // Typing writes straight into House, and the re-render recomputes the disabled
                // state of the primary button from the new name.
                panelBuilder.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<string>(this, value => House!.HouseName = value));
                panelBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
