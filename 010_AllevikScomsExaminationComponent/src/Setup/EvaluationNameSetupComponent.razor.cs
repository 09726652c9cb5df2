/*
 * Shows evaluation subjects in a sortable, paged grid with a search box, and adds or renames them
 * in a side panel dialog. On initialisation it resolves the sub-menu, reads "orgnInfo" from local
 * storage, settles the page size and loads the list. The toolbar shows either a fixed refresh and
 * add pair or buttons built from the sub-menu's actions. The add button or a row's edit button
 * calls ShowEvaluationPanelAsync, which fills Evaluation and ExistingEvaluationName. Closing the
 * dialog calls HandlePanelSubmitAsync, which saves Evaluation and reloads the list. Evaluation is
 * the shared object that the panel's text box writes into and that the submit sends.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Examinations;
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
    /// The markup is built by hand in BuildRenderTree, so all state changes reach the screen only
    /// through re-renders of this component.
    /// </summary>
    public class EvaluationNameSetupComponent : ComponentBase
    {
        #region Dependency Injection
        [Inject]
        public JsInteropService                 JsInteropService    { get; set; }
        [Inject]
        public ILocalStorageService             LocalStorageService { get; set; }
        [Inject]
        public IJSRuntime                       JsRuntime           { get; set; }
        [Inject]
        public IToastService                    ToastService        { get; set; }
        [Inject]
        public IEvaluationSubjectService        EvaluationClient    { get; set; }
        #endregion

        #region Parameters
        [Parameter]
        public Guid                             SubMenuId           { get; set; }
        [Parameter]
        public string                           ApplicationUrl      { get; set; }
        [Parameter]
        public string                           MenuUrl             { get; set; }
        [Parameter]
        public string                           TenantId            { get; set; }
        [Parameter]
        public bool                             ShowStaticActions   { get; set; }
        [Parameter]
        public int?                             PageSize            { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Stays null until the first load succeeds, and the grid is handed null as its data source
        /// until then; a failed reload keeps the previous list.
        /// </summary>
        public List<DtoForEvaluationSubject>    Evaluations         { get; set; }   = null;
        /// <summary>
        /// The record open in the panel; the panel's text box writes its name straight into this
        /// object, and HandlePanelSubmitAsync submits it as is.
        /// </summary>
        public DtoForEvaluationSubject          Evaluation          { get; set; }   = null;
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree once the grid has rendered; the
        /// search box reaches the grid only through it.
        /// </summary>
        public ScomsGridView<DtoForEvaluationSubject> EvaluationGridView  { get; set; }
        public bool                             ShowPanel                   { get; set; }
        public string                           PanelTitle                  { get; set; }
        public string                           PrimaryButtonText           { get; set; }
        public bool                             DisablePrimaryButton        { get; set; }   
        public bool                             ShowSpinner                 { get; set; }
        public DtoForSubMenus                   SubMenu                     { get; set; }
        /// <summary>
        /// Name as it was when the panel opened, kept as the baseline that DisablePrimaryBtn
        /// compares the typed name against.
        /// </summary>
        public string                           ExistingEvaluationName      { get; set; }
        public bool                             ShowPanelSpinner            { get; set; }
        public DtosForOrgnAuthResponse          AuthResponse                { get; set; }
        #endregion

        #region OnInitialized
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // While this is true the render shows only the spinner in place of the card,
                // though the dialog is still rendered.
                ShowSpinner         = true;
                // The sub-menu found here supplies the toolbar actions and the Edit permission
                // that decides whether rows get an edit button.
                SubMenu             = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                AuthResponse        = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // A PageSize passed in as a parameter wins; only when it is null is a size asked
                // for from the page. The grid is given PageSize only when it has a value, and
                // otherwise keeps its own default.
                PageSize            = PageSize ?? await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                // RefreshEvaluationsAsync catches and reports its own errors, so a failed list
                // load does not reach the catches below.
                await RefreshEvaluationsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared helper; any other exception is shown as a toast
                // with its message.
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

        #region Private Methods
        /// <summary>
        /// Reloads the whole list and replaces Evaluations; the grid picks up the new list as its
        /// data source on the next render. Called on initialisation, from the refresh button and
        /// after a successful save.
        /// </summary>
        private async Task RefreshEvaluationsAsync()
        {
            try
            {
                ShowSpinner     = true;
                Evaluations     = await EvaluationClient.GetEvaluationsSubjectsAsync().ConfigureAwait(false);
			}
			catch (HttpRequestException ex)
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
                // The awaits use ConfigureAwait(false), so the re-render is dispatched through
                // InvokeAsync to run on the renderer's context.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Opens the panel for add or edit, chosen by EvaluationId: a row with id 7 gives title
        /// "Edit Evaluation", button "Update" and a fetch of record 7, while id 0 gives "Add
        /// Evaluation", "Add" and a fresh empty object with no fetch.
        /// </summary>
        private async Task ShowEvaluationPanelAsync(DtoForEvaluationSubject evaluation)
        {
            try
            {
                ShowPanel                   = true;
                ShowPanelSpinner            = true;
                // Clears a disabled state that an earlier submit may have left behind.
                DisablePrimaryButton        = false;
                PrimaryButtonText           = evaluation.EvaluationId > 0 ? "Update" : "Add";
                PanelTitle                  = evaluation.EvaluationId > 0 ? "Edit Evaluation" : "Add Evaluation";
                // For an edit, the panel works on the object returned by the service rather than
                // the grid row that was passed in; the id is cast to short for that call.
                Evaluation                  = evaluation.EvaluationId > 0 ? await EvaluationClient.GetEvaluationSubjectAsync((short) evaluation.EvaluationId).ConfigureAwait(false) : new DtoForEvaluationSubject();
                // An empty string is the baseline when there is no name, so DisablePrimaryBtn
                // never compares against null here.
                ExistingEvaluationName      = Evaluation?.EvaluationName ?? string.Empty;
			}
			catch (HttpRequestException ex)
			{
				HandleException.HttpRequestException(ex, ToastService, null);
			}
			catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPanelSpinner = false;
                if (Evaluation == null)
                {
                    ShowPanel = false;
                }
                // The panel opens at once with a spinner and is redrawn here after the fetch,
                // and is closed again when no evaluation could be loaded.
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// The empty object has no id set, so ShowEvaluationPanelAsync takes the add branch and
        /// skips the fetch.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
        {
            await ShowEvaluationPanelAsync(new()).ConfigureAwait(false);
        }
        /// <summary>
        /// Receives the dialog's close result: false hides the panel without saving; true submits
        /// Evaluation.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            // Starts false so that the finally block closes the panel after a success or any
            // exception; only a rejected response sets it.
            bool keepPanelOpen = false;
            try
            {
                // Setting DisablePrimaryButton and the in-progress text blocks a second submit
                // while the request runs; both are reset when the API rejects the save or the
                // next time the panel opens.
                DisablePrimaryButton    = true;
                // EvaluationId picks the wording, so an object with id greater than 0 shows
                // "Updating..." and one with 0 shows "Adding...".
                PrimaryButtonText       = Evaluation.EvaluationId > 0 ? "Updating..." : "Adding...";
                var response            = await EvaluationClient.SubmitEvaluationSubjectAsync(Evaluation).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // A rejected save keeps the panel open with the typed name for another try.
                    keepPanelOpen = true;
                    DisablePrimaryButton = false;
                    PrimaryButtonText = Evaluation.EvaluationId > 0 ? "Update" : "Add";
                    return;
                }

                // The list is reloaded before the success toast, so the grid shows the saved name;
                // the reload turns on the list spinner while it runs.
                await RefreshEvaluationsAsync().ConfigureAwait(false);
                ToastService.ShowSuccess(Evaluation.EvaluationId > 0 ? "Evaluation updated successfully" : "New evaluation added successfully");

			}
			catch (HttpRequestException ex)
			{
				HandleException.HttpRequestException(ex, ToastService, null);
			}
			catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after the early return above as well, so a rejected save leaves the panel
                // open and every other outcome closes it.
                ShowPanel = keepPanelOpen;
            }
        }
        /// <summary>
        /// Returns true when the typed name matches the loaded one after trimming, using a
        /// culture-sensitive comparison. With "Midterm" loaded, typing "Midterm " gives true and
        /// keeps the button disabled, while typing "Final" gives false.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            var originClassName = ExistingEvaluationName?.Trim();
            var className       = Evaluation?.EvaluationName?.Trim();

            return string.Equals(originClassName, className, StringComparison.CurrentCulture);
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Sequence numbers are fixed constants per call site, as the render-tree diff expects; the
        /// dialog sits outside the spinner branch so it exists whether or not the list is loading.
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
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center");
                // ShowStaticActions selects the fixed refresh and add buttons; otherwise one
                // button is built for each action of the sub-menu.
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(8);
                    builder.AddComponentParameter(9,  "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(10, "Title",           "Refresh Evaluations");
                    // The handler ignores the click arguments and reloads the list.
                    builder.AddComponentParameter(11, "OnClick",         EventCallback.Factory.Create<MouseEventArgs>(this, RefreshEvaluationsAsync));
                    builder.AddAttribute(12, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.AddMarkupContent(13, "<i class=\"fa fa-refresh\"></i>");
                    }));
                    builder.CloseComponent();
                    builder.AddMarkupContent(14, "\n                    ");
                    builder.OpenComponent<ScomsButton>(15);
                    builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(17, "Title",           "Add Evaluation");
                    builder.AddComponentParameter(18, "OnClick",         EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.AddMarkupContent(20, "<i class=\"fa fa-plus\"></i>");
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    // With no sub-menu found, an empty list is used and the toolbar shows no
                    // action buttons.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        builder.OpenComponent<ScomsButton>(21);
                        builder.AddComponentParameter(22, "Title",           action.Title);
                        builder.AddComponentParameter(23, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(24, "ButtonClass",     action.ButtonClass);
                        // Each button captures its own action from the loop and hands this
                        // component and the action's Function to ActionService; IsDisabled is
                        // worked out from the action's Method on every render.
                        builder.AddComponentParameter(25, "OnClick",         EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                        builder.AddComponentParameter(26, "IsDisabled",      ActionService.DisableBtn(this, action?.Method));
                        builder.AddAttribute(27, "ChildContent", (RenderFragment)(childBuilder =>
                        {
                            childBuilder.OpenElement(28, "i");
                            childBuilder.AddAttribute(29, "class", action?.Icon);
                            childBuilder.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
                // The auto-margin spacer pushes the search box to the right end of the header row.
                builder.AddMarkupContent(30, "<div class=\"mx-auto\"></div>\n                ");
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(33);
                builder.AddComponentParameter(34, "Placeholder", "Search");
                // Each keystroke's text is passed to the grid's own Search through the captured
                // reference.
                builder.AddComponentParameter(35, "OnInput",     EventCallback.Factory.Create<string>(this, (string searchText) => EvaluationGridView.Search(searchText)));
                builder.CloseComponent();
                // These four closes end, in order, the search wrapper, the flex row, the card
                // header and the card.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n    ");
                builder.OpenComponent<ScomsGridView<DtoForEvaluationSubject>>(37);
                // The cast makes the value match the grid's enumerable data source parameter.
                builder.AddComponentParameter(38, "DataSource",       (IEnumerable<DtoForEvaluationSubject>) Evaluations);
                if (PageSize.HasValue)
                {
                    builder.AddComponentParameter(39, "PageSize",         PageSize.Value);
                }
                builder.AddComponentParameter(40, "EnableSorting",    true);
                builder.AddComponentParameter(41, "EnablePagination", true);
                // Column definitions come from RenderGridColumns, wrapped in a GridColumns
                // component.
                builder.AddAttribute(42, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(43);
                    gridBuilder.AddAttribute(44, "ChildContent", (RenderFragment) RenderGridColumns);
                    gridBuilder.CloseComponent();
                }));
                // Stores the grid instance on each render so the search handler can call it.
                builder.AddComponentReferenceCapture(56, gridView => EvaluationGridView = (ScomsGridView<DtoForEvaluationSubject>) gridView);
                builder.CloseComponent();
            }

            // The dialog is always in the tree; ShowPanel alone decides whether it is shown.
            builder.OpenComponent<ScomsDialog>(57);
            builder.AddComponentParameter(58, "ShowAsPanel",          true);
            builder.AddComponentParameter(59, "Width",                "300px");
            builder.AddComponentParameter(60, "PrimaryButtonText",    PrimaryButtonText);
            // Disabled while a save is running, while the name is empty or whitespace, or while it
            // still equals the loaded name after trimming; for a new record the baseline is empty,
            // so only the whitespace test applies.
            builder.AddComponentParameter(61, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(Evaluation?.EvaluationName) || DisablePrimaryBtn());
            builder.AddComponentParameter(62, "OnClose",              EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(63, "ShowDialog",           ShowPanel);
            builder.AddAttribute(64, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(65, PanelTitle);
            }));
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(panelBuilder =>
            {
                // The spinner stands in for the form while ShowEvaluationPanelAsync is fetching
                // the record.
                if (ShowPanelSpinner)
                {
                    panelBuilder.OpenComponent<ScomsSpinner>(67);
                    panelBuilder.CloseComponent();
                }
                else
                {
                    panelBuilder.OpenComponent<ScomsTextBox>(68);
                    panelBuilder.AddComponentParameter(69, "Label",                "Evaluation Name");
                    panelBuilder.AddComponentParameter(70, "Placeholder",          "Evaluation Name");
                    panelBuilder.AddComponentParameter(71, "FloatingLabel",        true);
                    panelBuilder.AddComponentParameter(72, "EnableRequiredSymbol", true);
                    panelBuilder.AddComponentParameter(73, "Value",                Evaluation.EvaluationName);
                    // Typing writes into Evaluation, and the re-render that follows re-checks the
                    // disable rule for the primary button.
                    panelBuilder.AddComponentParameter(74, "ValueChanged",         EventCallback.Factory.Create<string>(this, (string value) => Evaluation.EvaluationName = value));
                    panelBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The name column is always shown; the action column appears only when the sub-menu grants
        /// Edit or when the fixed actions are in use.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder columnsBuilder)
        {
            columnsBuilder.OpenComponent<GridColumn>(45);
            columnsBuilder.AddComponentParameter(46, "Heading", "Evaluation");
            columnsBuilder.AddComponentParameter(47, "Field",   "EvaluationName");
            columnsBuilder.CloseComponent();

            // The comparison with true turns a missing sub-menu or permission list into false.
            var canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true;
            if (canEdit || ShowStaticActions)
            {
                columnsBuilder.OpenComponent<GridColumn>(48);
                columnsBuilder.AddComponentParameter(49, "Heading", "Action");
                columnsBuilder.AddAttribute(50, "Template", (RenderFragment<object>) RenderActionColumn);
                columnsBuilder.CloseComponent();
            }
        }

        /// <summary>
        /// The grid passes each row as an object; the row is cast back so its edit button opens the
        /// panel for that row.
        /// </summary>
        private RenderFragment RenderActionColumn(object context) => actionBuilder =>
        {
            var evaluation = context as DtoForEvaluationSubject;
            actionBuilder.OpenComponent<ScomsButton>(51);
            actionBuilder.AddComponentParameter(52, "ButtonClass", "p-0 m-0 border-0 brand-color");
            actionBuilder.AddComponentParameter(53, "OnClick",     EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEvaluationPanelAsync(evaluation)));
            actionBuilder.AddAttribute(54, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.AddMarkupContent(55, "<i class=\"fa fa-edit\"></i>");
            }));
            actionBuilder.CloseComponent();
        };
        #endregion

    }
}
#pragma warning restore 1591
