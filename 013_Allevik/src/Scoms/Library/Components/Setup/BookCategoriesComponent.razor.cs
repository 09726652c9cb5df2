/*
 * Renders a Blazor page that lists book categories in a sortable, paged grid and lets the user add
 * or rename a category in a side panel. On initialization it looks up the sub-menu for the current
 * URLs, asks JavaScript for a page size and loads the list through the category client. A row's
 * edit button opens the panel through ShowCategoryPanelAsync, which picks add or edit mode from
 * CategoryId. Closing the panel calls HandlePanelSubmitAsync, which saves the category and reloads
 * the list. BuildRenderTree builds the markup by hand from the flags and data these methods set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Library.Components.Setup
{
    public class BookCategoriesComponent: ComponentBase
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        [Inject]
        public IBookCategoryClient BookCategoryClient { get; set; }

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// Rows bound to the grid; replaced as a whole on each reload, and null until the first
        /// load succeeds.
        /// </summary>
        public List<DtoForBookCategory> Categories { get; set; }

        /// <summary>
        /// Working copy edited by the panel's text box; in edit mode it is fetched fresh from the
        /// server, so typing never touches the grid's row object.
        /// </summary>
        public DtoForBookCategory Category { get; set; }

        /// <summary>
        /// Set by the reference capture on the grid, and used by the search box to filter rows.
        /// </summary>
        public ScomsGridView<DtoForBookCategory> CategoryGridView { get; set; }

        public bool ShowPanel { get; set; }

        public string PanelTitle { get; set; }

        public string PrimaryButtonText { get; set; }

        public bool DisablePrimaryButton { get; set; }

        public bool ShowSpinner { get; set; } = false;

        public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus SubMenu { get; set; }

        /// <summary>
        /// Name the category had when the panel opened, kept so DisablePrimaryBtn can tell whether
        /// the user changed it.
        /// </summary>
        public string ExistingCategoryName { get; set; }

        public int PageSize { get; set; }

        public bool ShowPanelSpinner { get; set; } = false;

        #region Life Cycle Hooks

        /// <summary>
        /// The spinner covers the page while the sub-menu, page size and categories load. Any
        /// failure shows a toast instead of letting the exception escape.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // SubMenu supplies both the toolbar actions and the permissions that decide
                // whether the grid gets an Action column.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Fetched before the first data load, so the grid is built with a page size from
                // the start.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                 
                await RefreshCategoriesAsync().ConfigureAwait(false);
            }
            catch(System.Net.Http.HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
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

        #endregion

        #region Methods

        /// <summary>
        /// Reloads the full list and then forces a re-render. The spinner is cleared in finally, so
        /// a failed request still brings the page back.
        /// </summary>
        private async Task RefreshCategoriesAsync()
        {
            try
            {
                ShowSpinner = true;

                Categories = await BookCategoryClient.GetCategoriesAsync().ConfigureAwait(false);
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // After ConfigureAwait(false) the code may resume off the renderer's
                // synchronization context, so the re-render is posted back through InvokeAsync.
                ShowSpinner = false; InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// A CategoryId above zero means an existing record and selects edit mode; zero or below
        /// means add mode with an empty DTO.
        /// </summary>
        private async Task ShowCategoryPanelAsync(DtoForBookCategory bookCategory)
        {
            try
            {
                // The panel opens at once with its own spinner, and the spinner is replaced by the
                // text box once the category is ready.
                ShowPanel = true;
                ShowPanelSpinner = true;
                // Clears the lock left by a previous submit, so the button can be used again.
                DisablePrimaryButton = false;

                PrimaryButtonText = bookCategory.CategoryId > 0 ? "Update" : "Add";
                PanelTitle = bookCategory.CategoryId > 0 ? "Edit Category" : "Add Category";

                // Edit mode reloads the record by id, not from the grid row, so the panel shows
                // the server's current value.
                Category = bookCategory.CategoryId > 0 ? await BookCategoryClient.GetCategoryAsync(bookCategory.CategoryId).ConfigureAwait(false) : new DtoForBookCategory();

                // Taken from the row that was passed in, not from the fetched copy. It is the
                // baseline that the unchanged-name check compares against.
                ExistingCategoryName = bookCategory?.BookCategory;
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPanelSpinner = false; InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnAddBtnClickedAsync()
        {
            await ShowCategoryPanelAsync(new()).ConfigureAwait(false);
        }

        /// <summary>
        /// Callback for the dialog's close. False means the user dismissed it, so the panel just
        /// hides without saving.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (status == false)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                // Locks the button and relabels it while the request runs, so a second click
                // cannot submit twice.
                DisablePrimaryButton = true;
                PrimaryButtonText = Category.CategoryId > 0 ? "Updating..." : "Adding...";

                var response = await BookCategoryClient.SubmitCategoryAsync(Category).ConfigureAwait(false);

                // On a rejected save the server's message is shown and the list is not reloaded;
                // finally still hides the panel.
                if (response.IsSuccess == false)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
               
                await RefreshCategoriesAsync().ConfigureAwait(false);

                // CategoryId is read from the object that was submitted, so a new category (id 0)
                // gets the "added" message and an edited one (for example id 7) gets the "updated"
                // message.
                ToastService.ShowSuccess(Category.CategoryId > 0 ? "Category updated successfully" : "New category added successfully");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the panel always closes after
                // a submit attempt.
                ShowPanel = false;
            }
        }

        /// <summary>
        /// True when the trimmed current name equals the trimmed original. For example, an original
        /// "History" and a typed "History " compare equal, which blocks a save that changes
        /// nothing.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return string.Equals(this.ExistingCategoryName?.Trim(), this.Category?.BookCategory?.Trim(), StringComparison.CurrentCulture);
        }

        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The spinner replaces only the toolbar and grid. The dialog below is rendered in both
            // branches, so the panel stays mounted while the page reloads.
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

                // One toolbar button per sub-menu action. Clicks and the disabled state are handed
                // to ActionService, with this component and the action's Function or Method name.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(8);
                    builder.AddComponentParameter(9, "Title", action.Title);
                    builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                    builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.OpenElement(15, "i");
                        iconBuilder.AddAttribute(16, "class", action?.Icon);
                        iconBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(20);
                builder.AddComponentParameter(21, "Placeholder", "Search");
                // Search text goes straight to the captured grid, which filters its own rows;
                // Categories itself is left unchanged.
                builder.AddComponentParameter(22, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(searchText => CategoryGridView.Search(searchText))));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Sequence numbers are fixed per source location so the Blazor diff can match the
                // elements between renders.
                builder.OpenComponent<ScomsGridView<DtoForBookCategory>>(24);
                builder.AddComponentParameter(25, "DataSource", (IEnumerable<DtoForBookCategory>)Categories);
                builder.AddComponentParameter(26, "PageSize", PageSize);
                builder.AddComponentParameter(27, "EnableSorting", true);
                builder.AddComponentParameter(28, "EnablePagination", true);
                builder.AddAttribute(29, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(30);
                    gridBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(32);
                        columnsBuilder.AddComponentParameter(33, "Heading", "Category Name");
                        columnsBuilder.AddComponentParameter(34, "Field", "BookCategory");
                        columnsBuilder.CloseComponent();

                        // The Action column exists only when the sub-menu grants Update
                        // permission; without it, rows cannot be opened for editing.
                        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) ?? false)
                        {
                            columnsBuilder.OpenComponent<GridColumn>(35);
                            columnsBuilder.AddComponentParameter(36, "Heading", "Action");
                            columnsBuilder.AddAttribute(37, "Template", (RenderFragment<object>)(context => templateBuilder =>
                            {
                                // Grid templates receive the row as object, so it is cast back
                                // before the edit button captures it.
                                var category = context as DtoForBookCategory;

                                templateBuilder.OpenComponent<ScomsButton>(38);
                                templateBuilder.AddComponentParameter(39, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                templateBuilder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ShowCategoryPanelAsync(category))));
                                templateBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(buttonBuilder =>
                                {
                                    buttonBuilder.AddMarkupContent(42, "<i class=\"fa fa-edit\"></i>");
                                }));
                                templateBuilder.CloseComponent();
                            }));
                            columnsBuilder.CloseComponent();
                        }
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Assigns CategoryGridView once the grid component is created, which the search
                // callback depends on.
                builder.AddComponentReferenceCapture(43, gridView => CategoryGridView = (ScomsGridView<DtoForBookCategory>)gridView);
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsDialog>(44);
            builder.AddComponentParameter(45, "ShowAsPanel", true);
            builder.AddComponentParameter(46, "Width", "300px");
            builder.AddComponentParameter(47, "PrimaryButtonText", PrimaryButtonText);
            // Disabled in three cases: a submit is in flight, the name is blank or whitespace, or
            // the name matches the one loaded when the panel opened.
            builder.AddComponentParameter(48, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(Category?.BookCategory) || DisablePrimaryBtn());
            builder.AddComponentParameter(49, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(HandlePanelSubmitAsync)));
            builder.AddComponentParameter(50, "ShowDialog", ShowPanel);
            builder.AddAttribute(51, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(52, PanelTitle);
            }));
            builder.AddAttribute(53, "ChildContent", (RenderFragment)(panelBuilder =>
            {
                if (ShowPanelSpinner)
                {
                    panelBuilder.OpenComponent<ScomsSpinner>(54);
                    panelBuilder.CloseComponent();
                }
                else
                {
                    panelBuilder.OpenComponent<ScomsTextBox>(55);
                    panelBuilder.AddComponentParameter(56, "AlphabetsOnly", true);
                    panelBuilder.AddComponentParameter(57, "Label", "Category");
                    panelBuilder.AddComponentParameter(58, "Placeholder", "Category");
                    panelBuilder.AddComponentParameter(59, "FloatingLabel", true);
                    panelBuilder.AddComponentParameter(60, "EnableRequiredSymbol", true);
                    panelBuilder.AddComponentParameter(61, "Value", Category?.BookCategory);
                    // Each edit writes straight into Category.BookCategory, so the next render
                    // recalculates the disabled state of the primary button.
                    panelBuilder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => Category.BookCategory = value)));
                    panelBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        #endregion
    }
}
