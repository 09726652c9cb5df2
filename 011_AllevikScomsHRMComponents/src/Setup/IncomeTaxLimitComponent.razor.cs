/*
 * Shows, edits and saves the income tax limit rows of one fiscal year: marital status, tax,
 * minimum amount and maximum amount. On start it finds its submenu, reads the fiscal years cached
 * in local storage, selects the user's year and loads that year's rows. The toolbar buttons come
 * from the submenu's actions and run through ActionService, which reaches the confirmation and
 * import dialogs. Amounts typed in the grid are written into the loaded objects, and a confirmed
 * submit posts the whole list and reloads it. Import copies another year's rows into the current
 * year and submits them with no confirmation step.
 */
using System.Net.Http;

using Blazored.LocalStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;

using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Setup;

public class IncomeTaxLimitComponent : ComponentBase
{
    #region DI
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    /// <summary>
    /// The only server source here: the same list call serves both the displayed year and the
    /// import source year, and one submit call saves either.
    /// </summary>
    [Inject] public IStaffConfigurationClient StaffConfigurationClient { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    #endregion
    
    #region Parameters
    /// <summary>
    /// Together with ApplicationUrl and MenuUrl this finds the submenu whose actions become toolbar
    /// buttons; OnInitializedAsync puts a leading slash before both URLs, so they are passed
    /// without one.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = default!;
    [Parameter] public string MenuUrl { get; set; } = default!;
    #endregion
    
    #region Properties
    /// <summary>
    /// Stays null until a load succeeds. The grid edits these objects in place, and submit sends
    /// this same list, so unsaved edits live only here until a reload replaces it.
    /// </summary>
    public List<IncomeTaxLimitDto>? IncomeTaxLimits { get; set; }
    public bool ShowSpinner { get; set; }
    /// <summary>
    /// Set by the component reference capture when the grid renders; the search box calls Search on
    /// it.
    /// </summary>
    public Shared.Components.Grid.ScomsGridView<IncomeTaxLimitDto> IncomeTaxLimitsGridView { get; set; } = default!;
    public DtoForSubMenus? SubMenu { get; set; }
    public bool ShowSubmitConfirmationDialog { get; set; }
    public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; }
    public string? SubmitConfirmationDialogPrimaryBtnText { get; set; }
    public List<DtoForFiscalYear>? FiscalYears { get; set; }
    /// <summary>
    /// The year whose rows are loaded and shown; import rows are moved into this year.
    /// </summary>
    public short FiscalYearId { get; set; }
    public bool ShowImportDialog { get; set; }
    public bool DisableImportDialogPrimaryBtn { get; set; }
    public string? ImportDialogPrimaryBtnText { get; set; }
    /// <summary>
    /// Source year for import, preset to one below FiscalYearId and then changeable in the import
    /// dialog.
    /// </summary>
    public short PreviousFiscalYearId { get; set; }
    #endregion
    
    #region LifeCycleMethodAsync

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The spinner replaces the card while this runs; RefreshIncomeTaxLimitAsync also
            // clears it in its own finally.
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Fiscal years come from local storage, not the server, so the dropdowns show whatever
            // was cached under "fiscalYears", and they get a null list if nothing is stored.
            FiscalYears = await LocalStorageService.GetItemAsync<List<DtoForFiscalYear>>("fiscalYears").ConfigureAwait(false);
            FiscalYearId = ScomsConfig.UserYear;
            // Loading errors are caught and shown inside the refresh method itself, so the catch
            // blocks below only see failures from the earlier steps.
            await RefreshIncomeTaxLimitAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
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
    /// Reloads the rows for FiscalYearId. On failure a toast is shown and IncomeTaxLimits keeps its
    /// previous value.
    /// </summary>
    private async Task RefreshIncomeTaxLimitAsync()
    {
        try
        {
            ShowSpinner = true;
            IncomeTaxLimits = await StaffConfigurationClient.GetIncomeTaxLimitListAsync(FiscalYearId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // ConfigureAwait(false) may resume off the renderer's context, so the re-render is
            // queued through InvokeAsync rather than called directly.
            InvokeAsync(StateHasChanged);
        }
    }
    
    /// <summary>
    /// Reached from a toolbar action; it only opens the confirmation dialog, and saving happens
    /// when that dialog closes with true.
    /// </summary>
    private void OnIncomeTaxLimitSubmit()
    {
        ShowSubmitConfirmationDialog = true;
        SubmitConfirmationDialogPrimaryBtnText = "Yes";
        DisableSubmitConfirmationDialogPrimaryBtn = false;
    }
    
    /// <summary>
    /// True only when a list has loaded and is empty. A null list gives null == false, which is
    /// false, so the button stays enabled before the first load.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return IncomeTaxLimits?.Any() == false;
    }
    
    /// <summary>
    /// OnClose handler of the confirmation dialog, also called with true by import. False means the
    /// dialog was dismissed: it is hidden and nothing is sent.
    /// </summary>
    private async Task IncomeTaxLimitSubmitAsync(bool status)
    {
        if (status == false)
        {
            ShowSubmitConfirmationDialog = false;
            return;
        }

        try
        {
            // Disabling the primary button while the request runs stops a second click from
            // posting the list again.
            DisableSubmitConfirmationDialogPrimaryBtn = true;
            SubmitConfirmationDialogPrimaryBtnText = "Saving...";
            // Every row is stamped with the current office and the user's year before sending,
            // whether it came from the grid or from an import.
            IncomeTaxLimits.ForEach(x =>
            {
                x.OfficeId = ScomsConfig.OfficeId;
                x.YearId = ScomsConfig.UserYear;
            });
            
            CYRODEX.Shared.Dtos.Response.Response response = await StaffConfigurationClient.SubmitIncomeTaxLimitListAsync(IncomeTaxLimits).ConfigureAwait(false);
            // On a failed response the dialog closes and the server message is shown; the edited
            // rows stay in memory and are not reloaded.
            if(response.IsSuccess == false)
            {
                ShowSubmitConfirmationDialog = false;
                ToastService.ShowError(response.Message);
                return;
            }
            ShowSubmitConfirmationDialog = false;
            ToastService.ShowSuccess("Overtimes entries submitted successfully");
            // After a success the list is fetched again for FiscalYearId, so the grid shows what
            // the server now holds, including new ids.
            await RefreshIncomeTaxLimitAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on every path. An exception does not hide the dialog, so it stays open with the
            // button restored.
            SubmitConfirmationDialogPrimaryBtnText = "Yes";
            DisableSubmitConfirmationDialogPrimaryBtn = false;
        }
    }
    
    /// <summary>
    /// SelectedValueChanged handler of the toolbar dropdown; switching year drops any unsaved
    /// edits, because the list is replaced.
    /// </summary>
    private async Task OnYearChangedAsync(short yearId)
    {
        FiscalYearId = yearId;
        await RefreshIncomeTaxLimitAsync().ConfigureAwait(false);
    }

    private void OpenImportDialog()
    {
        ShowImportDialog = true;
        // Default source year is the id one below the current one, e.g. FiscalYearId 80 gives 79;
        // the cast back to short is needed because the subtraction yields int.
        PreviousFiscalYearId = (short)(FiscalYearId - 1);
        DisableImportDialogPrimaryBtn = false;
        ImportDialogPrimaryBtnText = "Import";
    }
    
    /// <summary>
    /// True only when loaded rows exist, so import is offered while the year is empty or not yet
    /// loaded.
    /// </summary>
    private bool DisableImportBtn()
    {
        return IncomeTaxLimits?.Any() == true;
    }
    
    /// <summary>
    /// OnClose handler of the import dialog; false just hides it.
    /// </summary>
    private async Task OnImportDialogSubmitAsync(bool status)
    {
        if (status == false)
        {
            ShowImportDialog = false;
            return;
        }

        try
        {
            DisableImportDialogPrimaryBtn = true;
            ImportDialogPrimaryBtnText = "Importing...";
            // Replaces the displayed list with the source year's rows. If this call throws, the
            // list is unchanged and the dialog stays open.
            IncomeTaxLimits = await StaffConfigurationClient.GetIncomeTaxLimitListAsync(PreviousFiscalYearId).ConfigureAwait(false);
            IncomeTaxLimits.ForEach(x =>
            {
                // Id 0 with FYearId set to the displayed year turns each fetched row into a new
                // row of the current year rather than an update of the source row.
                x.Id = 0;
                x.FYearId = FiscalYearId;
            });
            ShowImportDialog = false;
            // The dialog is hidden first, then the submit path runs with true directly, skipping
            // the confirmation dialog; that path refreshes the grid after a successful save.
            await IncomeTaxLimitSubmitAsync(true).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ImportDialogPrimaryBtnText = "Import";
            DisableImportDialogPrimaryBtn = false;
        }
    }
    #endregion

    #region Render
    /// <summary>
    /// Sequence numbers are fixed literals per source position so the renderer can match frames
    /// between renders; a new element needs its own unused number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the spinner is drawn in place of the card. The two dialogs below are
        // built on every render so their open state survives.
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
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-end");
            // One button per submenu action; with no submenu the toolbar is empty. Its Function
            // and Method strings go to ActionService, which decides the click target and the
            // disabled state.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "Title", action.Title);
                builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                // The action is captured per loop iteration, so each button's callback keeps its
                // own Function.
                builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)(() => ActionService.HandleActionClick(this, action?.Function))));
                builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(15, "i");
                    iconBuilder.AddAttribute(16, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex gap-1");
            builder.OpenComponent<ScomsDropdownList<short, DtoForFiscalYear>>(19);
            builder.AddComponentParameter(20, "EnableFilter", true);
            builder.AddComponentParameter(21, "Label", "Fiscal Year");
            builder.AddComponentParameter(22, "GetItemValue", (Func<DtoForFiscalYear, short>)(item => item.FYearId));
            builder.AddComponentParameter(23, "GetItemText", (Func<DtoForFiscalYear, string>)(item => item.FBsYear));
            builder.AddComponentParameter(24, "SelectedValue", FiscalYearId);
            builder.AddComponentParameter(25, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnYearChangedAsync));
            builder.AddComponentParameter(26, "Placeholder", "Fiscal Year");
            builder.AddComponentParameter(27, "DataSource", FiscalYears);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(28, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(31);
            builder.AddComponentParameter(32, "Placeholder", "Search");
            // Search is delegated to the grid through the captured reference, which exists once
            // the grid has rendered in this same branch.
            builder.AddComponentParameter(33, "OnInput", EventCallback.Factory.Create<string>(this, searchText => IncomeTaxLimitsGridView.Search(searchText)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<IncomeTaxLimitDto>>(35);
            builder.AddComponentParameter(36, "DataSource", IncomeTaxLimits);
            builder.AddComponentParameter(37, "EnableSorting", true);
            builder.AddComponentParameter(38, "MaxHeight", "65vh");
            builder.AddAttribute(39, "ChildContent", (RenderFragment)RenderGridColumns);
            // Sequence 75 sits outside the numbers used by the column fragments (40 to 71).
            builder.AddComponentReferenceCapture(75, reference => IncomeTaxLimitsGridView = (ScomsGridView<IncomeTaxLimitDto>)reference);
            builder.CloseComponent();
        }

        // Confirmation dialog; its button text and enabled state are driven by the submit methods
        // above.
        builder.OpenComponent<ScomsDialog>(76);
        builder.AddComponentParameter(77, "PrimaryButtonText", SubmitConfirmationDialogPrimaryBtnText);
        builder.AddComponentParameter(78, "DisablePrimaryButton", DisableSubmitConfirmationDialogPrimaryBtn);
        builder.AddComponentParameter(79, "OnClose", EventCallback.Factory.Create<bool>(this, IncomeTaxLimitSubmitAsync));
        builder.AddComponentParameter(80, "ShowDialog", ShowSubmitConfirmationDialog);
        builder.AddAttribute(81, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(82, "Confirmation")));
        builder.AddAttribute(83, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddMarkupContent(84, "<p>Are you sure you want to submit the income tax limit entries?</p>")));
        builder.CloseComponent();

        // Import dialog shown as a 300px panel; its body is the source year picker.
        builder.OpenComponent<ScomsDialog>(86);
        builder.AddComponentParameter(87, "PrimaryButtonText", ImportDialogPrimaryBtnText);
        builder.AddComponentParameter(88, "DisablePrimaryButton", DisableImportDialogPrimaryBtn);
        builder.AddComponentParameter(89, "OnClose", EventCallback.Factory.Create<bool>(this, OnImportDialogSubmitAsync));
        builder.AddComponentParameter(90, "ShowAsPanel", true);
        builder.AddComponentParameter(91, "Width", "300px");
        builder.AddComponentParameter(92, "ShowDialog", ShowImportDialog);
        builder.AddAttribute(93, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(94, "Import")));
        builder.AddAttribute(95, "ChildContent", (RenderFragment)RenderImportDialogContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the four columns; the three amount columns share AmountTemplate and differ only in
    /// the getter and setter passed in.
    /// </summary>
    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(40);
        builder.AddAttribute(41, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridColumn>(42);
            columnsBuilder.AddComponentParameter(43, "Heading", "Marital Status");
            columnsBuilder.AddComponentParameter(44, "Field", "MaritalStatus");
            columnsBuilder.AddAttribute(45, "Template", (RenderFragment<object>)(context => statusBuilder =>
            {
                var incomeTaxLimit = context as IncomeTaxLimitDto;
                statusBuilder.OpenElement(46, "span");
                // The stored number is cast to MaritalStatusType and rendered by its enum name; a
                // value with no matching member renders as the number.
                statusBuilder.AddContent(47, (MaritalStatusType)incomeTaxLimit!.MaritalStatus);
                statusBuilder.CloseElement();
            }));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(49);
            columnsBuilder.AddComponentParameter(50, "Width", "150px");
            columnsBuilder.AddComponentParameter(51, "Heading", "Tax");
            columnsBuilder.AddComponentParameter(52, "Field", "Tax");
            columnsBuilder.AddAttribute(53, "Template", AmountTemplate(x => x.Tax, (x, value) => x.Tax = value));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(58);
            columnsBuilder.AddComponentParameter(59, "Width", "150px");
            columnsBuilder.AddComponentParameter(60, "Heading", "Min Amount");
            columnsBuilder.AddComponentParameter(61, "Field", "MinAmount");
            columnsBuilder.AddAttribute(62, "Template", AmountTemplate(x => x.MinAmount, (x, value) => x.MinAmount = value));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(67);
            columnsBuilder.AddComponentParameter(68, "Width", "150px");
            columnsBuilder.AddComponentParameter(69, "Heading", "Max Amount");
            columnsBuilder.AddComponentParameter(70, "Field", "MaxAmount");
            columnsBuilder.AddAttribute(71, "Template", AmountTemplate(x => x.MaxAmount, (x, value) => x.MaxAmount = value));
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a cell template that shows a decimal editor bound to one property of the row. The
    /// getter supplies the shown value, and each change is written straight into that row object
    /// through the setter, not sent to the server.
    /// </summary>
    private RenderFragment<object> AmountTemplate(Func<IncomeTaxLimitDto, decimal> getValue, Action<IncomeTaxLimitDto, decimal> setValue)
    {
        return context => amountBuilder =>
        {
            var incomeTaxLimit = context as IncomeTaxLimitDto;
            amountBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(0);
            amountBuilder.AddComponentParameter(1, "Value", getValue(incomeTaxLimit!));
            // The row is captured per cell, so an edit updates only the row it was rendered for.
            amountBuilder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => setValue(incomeTaxLimit!, value)));
            amountBuilder.CloseComponent();
        };
    }

    /// <summary>
    /// Body of the import dialog; sequence numbers continue from the dialog's range so they do not
    /// clash.
    /// </summary>
    private void RenderImportDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(96, "div");
        builder.OpenComponent<ScomsDropdownList<short, DtoForFiscalYear>>(97);
        builder.AddComponentParameter(98, "EnableFilter", true);
        builder.AddComponentParameter(99, "Label", "Fiscal Year");
        builder.AddComponentParameter(100, "FloatingLabel", true);
        builder.AddComponentParameter(101, "GetItemValue", (Func<DtoForFiscalYear, short>)(item => item.FYearId));
        builder.AddComponentParameter(102, "GetItemText", (Func<DtoForFiscalYear, string>)(item => item.FBsYear));
        builder.AddComponentParameter(103, "Placeholder", "Fiscal Year");
        builder.AddComponentParameter(104, "DataSource", FiscalYears);
        builder.AddComponentParameter(105, "SelectedValue", PreviousFiscalYearId);
        // The selection only updates PreviousFiscalYearId; nothing is fetched until the dialog
        // closes with true.
        builder.AddComponentParameter(106, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => PreviousFiscalYearId = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(108, "<p class=\"mt-1\">Please select a fiscal year to import the income tax limit entries.</p>");
    }
    #endregion
}
