/*
 * Lists sub sectors in a grid and lets the user add or rename them in a side panel, building its
 * markup by hand in BuildRenderTree instead of from a Razor template. On initialization it
 * resolves the submenu for the current URLs, asks JavaScript for a page size and loads the list
 * through ISubSectorClient. The toolbar buttons come from the submenu's actions, and an edit
 * column appears only with Update permission. Clicking edit or add fills the working SubSector
 * copy and opens the panel, and closing it with a true status submits that copy and reloads the
 * grid. The ShowSpinner, ShowPanel and ShowPanelSpinner flags decide what each render pass draws.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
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

namespace Allevik.Scoms.Library.Components.Setup
{
    public class SubSectorsComponent : ComponentBase
    {
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public ISubSectorClient SubSectorClient { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }

        /// <summary>
        /// Stays null until the first load succeeds, and is handed to the grid as its data source.
        /// </summary>
        public List<DtoForSubSector> SubSectors { get; set; }
        /// <summary>
        /// Working copy edited by the panel's text box and sent on submit; it is either a fresh
        /// server copy or a new empty object.
        /// </summary>
        public DtoForSubSector SubSector { get; set; }
        /// <summary>
        /// Set by the reference capture in RenderGrid, so it is null until the grid has rendered
        /// once; the toolbar search depends on it.
        /// </summary>
        public ScomsGridView<DtoForSubSector>? SubSectorGridView { get; set; }

        public bool ShowPanel { get; set; }
        public string PanelTitle { get; set; }
        public string PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; }

        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// Name the panel opened with, compared against the edited name to tell whether anything
        /// changed.
        /// </summary>
        public string? ExistingSubSectorName { get; set; }
        public int PageSize { get; set; }
        public bool ShowPanelSpinner { get; set; }
        public bool ShowSpinner { get; set; } = false;

        #region Initialization

        /// <summary>
        /// Both URL parameters get a leading slash before the lookup, so ApplicationUrl "library"
        /// and MenuUrl "setup" become "/library" and "/setup". The page size comes from a
        /// JavaScript function named calculatePageSize, which must exist on the page or the general
        /// catch shows its error.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                // RefreshSubSectorsAsync sets and clears ShowSpinner itself, and the finally below
                // clears it once more if an earlier step threw.
                await RefreshSubSectorsAsync().ConfigureAwait(false);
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
            }
        }

        #endregion

        #region HTTP Operations

        /// <summary>
        /// Errors are shown as toasts instead of rethrown, so on failure SubSectors keeps its
        /// previous value, which is null on first load.
        /// </summary>
        private async Task RefreshSubSectorsAsync()
        {
            try
            {
                ShowSpinner = true;
                SubSectors = await SubSectorClient.GetSubSectorsAsync().ConfigureAwait(false);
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
                // Requests a rerender so the spinner gives way to the grid even when this runs
                // outside a UI event.
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region Panel

        /// <summary>
        /// A SubSectorId above zero means edit mode: button text, title and a fresh server copy are
        /// all chosen from that one test, while zero or less opens an empty object for adding.
        /// </summary>
        private async Task ShowSubSectorPanelAsync(DtoForSubSector subSector)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                DisablePrimaryButton = false;
                PrimaryButtonText = subSector.SubSectorId > 0 ? "Update" : "Add";
                PanelTitle = subSector.SubSectorId > 0 ? "Edit Sub Sector" : "Add Sub Sector";

                SubSector = subSector.SubSectorId > 0 ? await SubSectorClient.GetSubSectorAsync(subSector.SubSectorId).ConfigureAwait(false) : new DtoForSubSector();
                // Recorded from the passed row rather than the fetched copy, so DisablePrimaryBtn
                // compares edits against the name shown in the grid.
                ExistingSubSectorName = subSector?.SubSectorName;
            }
            catch (HttpRequestException ex)
            {
                // Hides the panel on any load failure so no half-filled form is left open.
                ShowPanel = false;
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ShowPanel = false;
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPanelSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region User Action

        /// <summary>
        /// Opens the panel in add mode, since a new object has no positive SubSectorId.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await ShowSubSectorPanelAsync(new DtoForSubSector()).ConfigureAwait(false);
        }

        /// <summary>
        /// The dialog passes false on cancel, which just hides the panel; true starts a submit.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status) { ShowPanel = false; return; }
            try
            {
                // Disabling the button and showing "Updating..." or "Adding..." blocks a second
                // click while the request runs.
                DisablePrimaryButton = true;
                PrimaryButtonText = SubSector.SubSectorId > 0 ? "Updating..." : "Adding...";
                Response response = await SubSectorClient.SubmitSubSectorAsync(SubSector).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // The finally block still runs after this return, so the panel closes on a
                    // rejected submit too, with the error toast left behind.
                    return;
                }
                await RefreshSubSectorsAsync().ConfigureAwait(false);
                // The message is picked from the SubSectorId of the object that was sent, so an
                // edit reports "updated" and an add reports "added".
                ToastService.ShowSuccess(SubSector.SubSectorId > 0 ? "Sub sector updated successfully" : "New sub sector added successfully");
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
                ShowPanel = false;
            }
        }

        /// <summary>
        /// Returns true when the trimmed names match under the current culture, so an edit from
        /// "Retail" to "Retail " counts as unchanged; two null names also count as equal.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return string.Equals(ExistingSubSectorName?.Trim(), SubSector?.SubSectorName?.Trim(), StringComparison.CurrentCulture);
        }

        #endregion

        #region Rendering

        /// <summary>
        /// The panel is rendered outside the spinner branch so the dialog stays in the tree at all
        /// times, with its visibility driven by ShowPanel.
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
                RenderToolbar(builder);
                RenderGrid(builder);
            }
            RenderPanel(builder);
        }

        /// <summary>
        /// Uses sequence numbers 100 to 118, kept apart from the grid's 200s and the panel's 300s
        /// so the diff stays stable between renders.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "card mt-1");
            builder.AddAttribute(102, "style", "border-top: 3px solid #002a5c");

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "card-header py-1 px-2");

            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "d-flex gap-1 align-items-md-center");

            // Handles a null SubMenu or a null action list by drawing no buttons. Each pass
            // through the loop reuses the same sequence numbers 107 to 113.
            foreach (DtoForActions action in SubMenu?.Actions ?? System.Linq.Enumerable.Empty<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(107);
                builder.AddComponentParameter(108, "Title", action.Title);
                builder.AddComponentParameter(109, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(110, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(111, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(112, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(113, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(0, "i");
                    iconBuilder.AddAttribute(1, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // In Bootstrap's flex layout this empty auto-margin div pushes the search box to the
            // far end of the toolbar.
            builder.AddMarkupContent(114, "<div class=\"mx-auto\"></div>");

            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(117);
            builder.AddComponentParameter(118, "Placeholder", "Search");
            builder.AddComponentParameter(119, "OnInput",
                EventCallback.Factory.Create<string>(this, searchText => SubSectorGridView.Search(searchText)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsGridView<DtoForSubSector>>(200);
            // Cast to IEnumerable so the parameter type matches the one the grid expects.
            builder.AddComponentParameter(201, "DataSource", (IEnumerable<DtoForSubSector>)SubSectors);
            builder.AddComponentParameter(202, "PageSize", PageSize);
            builder.AddComponentParameter(203, "EnableSorting", true);
            builder.AddComponentParameter(204, "EnablePagination", true);
            builder.AddAttribute(205, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(0);
                gridBuilder.AddAttribute(1, "ChildContent", (RenderFragment)RenderGridColumns);
                gridBuilder.CloseComponent();
            }));
            // Keeps a handle to the grid instance after each render, which the toolbar search
            // uses.
            builder.AddComponentReferenceCapture(206, reference => SubSectorGridView = (ScomsGridView<DtoForSubSector>)reference);
            builder.CloseComponent();
        }

        private void RenderGridColumns(RenderTreeBuilder columnsBuilder)
        {
            columnsBuilder.OpenComponent<GridColumn>(0);
            columnsBuilder.AddComponentParameter(1, "Heading", "Sub Sector");
            columnsBuilder.AddComponentParameter(2, "Field", "SubSectorName");
            columnsBuilder.CloseComponent();

            // The action column is added only when the submenu grants Update; a null submenu or
            // permission list counts as no permission.
            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) ?? false)
            {
                columnsBuilder.OpenComponent<GridColumn>(3);
                columnsBuilder.AddComponentParameter(4, "Heading", "Action");
                columnsBuilder.AddAttribute(5, "Template", (RenderFragment<object>)(context => cellBuilder =>
                {
                    // The grid passes each row as object; if the cast fails the button gets a null
                    // row, and ShowSubSectorPanelAsync will fail on it.
                    DtoForSubSector? subSector = context as DtoForSubSector;
                    cellBuilder.OpenComponent<ScomsButton>(0);
                    cellBuilder.AddComponentParameter(1, "ButtonClass", "p-0 m-0 border-0 brand-color");
                    cellBuilder.AddComponentParameter(2, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowSubSectorPanelAsync(subSector)));
                    cellBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.AddMarkupContent(0, "<i class=\"fa fa-edit\"></i>");
                    }));
                    cellBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
            }
        }

        private void RenderPanel(RenderTreeBuilder builder)
        {
            // The primary button is disabled while a submit runs, when the name is blank or
            // whitespace, or when it equals the name the panel opened with. Opening "Retail" for
            // edit disables it until the text differs from "Retail" after trimming.
            bool disablePrimary = DisablePrimaryButton
                || string.IsNullOrWhiteSpace(SubSector?.SubSectorName)
                || DisablePrimaryBtn();

            builder.OpenComponent<ScomsDialog>(300);
            builder.AddComponentParameter(301, "ShowAsPanel", true);
            builder.AddComponentParameter(302, "Width", "300px");
            builder.AddComponentParameter(303, "PrimaryButtonText", PrimaryButtonText);
            builder.AddComponentParameter(304, "DisablePrimaryButton", disablePrimary);
            // The same callback handles both cancel and confirm, told apart by its bool argument.
            builder.AddComponentParameter(305, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(306, "ShowDialog", ShowPanel);
            builder.AddAttribute(307, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, PanelTitle)));
            builder.AddAttribute(308, "ChildContent", (RenderFragment)(bodyBuilder =>
            {
                // The body shows a spinner while ShowSubSectorPanelAsync is loading, so the text
                // box never binds to a SubSector that is not ready.
                if (ShowPanelSpinner)
                {
                    bodyBuilder.OpenComponent<ScomsSpinner>(0);
                    bodyBuilder.CloseComponent();
                }
                else
                {
                    bodyBuilder.OpenComponent<ScomsTextBox>(1);
                    bodyBuilder.AddComponentParameter(2, "AlphabetsOnly", true);
                    bodyBuilder.AddComponentParameter(3, "Label", "Sub Sector");
                    bodyBuilder.AddComponentParameter(4, "Placeholder", "Sub Sector");
                    bodyBuilder.AddComponentParameter(5, "FloatingLabel", true);
                    bodyBuilder.AddComponentParameter(6, "EnableRequiredSymbol", true);
                    bodyBuilder.AddComponentParameter(7, "Value", SubSector.SubSectorName);
                    bodyBuilder.AddComponentParameter(8, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => SubSector.SubSectorName = value));
                    bodyBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        #endregion
    }
}
