/*
 * Blazor component that lists fund and allowance salary heads, filters them by the selected kind,
 * and lets the user add or edit one in a side dialog. On init it resolves the sub-menu, the page
 * size and the organisation info from local storage. It then loads every record through the salary
 * setup client and keeps only those whose Type code matches the first letter of the selected kind.
 * The add and edit buttons open the dialog through OpenFundAllowanceEntryFormAsync, which also
 * loads the account list. The dialog's close callback saves through
 * SubmitFundAllowanceEntryDialogAsync and then reloads the list. The render tree is built by hand,
 * with helper methods for the grid columns, the cell templates and the entry form.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Setup;

public class AllowanceComponent : ComponentBase
{
    #region Services
    [Inject] public JsInteropService JsInteropService { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ISalarySetUpClient SalarySetUpClient { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    #endregion

    #region Parameters
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public string TenantId { get; set; }
    [Parameter] public bool ShowStaticActions { get; set; }
    [Parameter] public int? PageSize { get; set; }
    #endregion

    #region State
    /// <summary>
    /// The kind chosen in the top dropdown; its first letter is the code that filters both the grid
    /// rows and the accounts offered in the form.
    /// </summary>
    public FundAllowance FundAllowanceType { get; set; }
    /// <summary>
    /// Every record from the last load, unfiltered; FilterFundAllowances derives
    /// FilteredFundAllowances from it, so switching kind needs no new request.
    /// </summary>
    public List<FundAllowDto> FundAllowances { get; set; }
    /// <summary>
    /// The record the dialog edits; the form writes AccountId and IsDeduct straight into it, while
    /// the active flag and type go through Active and FundAllowType until submit.
    /// </summary>
    public FundAllowDto FundAllowance { get; set; }
    public List<FundAllowDto> FilteredFundAllowances { get; set; }
    /// <summary>
    /// Accounts offered in the form, reloaded each time the dialog opens; submit looks up the
    /// chosen AccountId here to copy the name and type code.
    /// </summary>
    public List<FundAllowAcListDto> FundAllowAcList { get; set; }
    /// <summary>
    /// Set by the component reference capture when the grid renders; the search box calls Search on
    /// it.
    /// </summary>
    public ScomsGridView<FundAllowDto> FundAllowancesGrid { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public bool ShowSpinner { get; set; }
    public bool ShowEntryDialog { get; set; }
    public bool ShowEntryDialogSpinner { get; set; }
    public bool DisableEntryDialogPrimaryBtn { get; set; }
    public string EntryDialogPrimaryBtnText { get; set; }
    public string EntryDialogTitle { get; set; }
    /// <summary>
    /// Working copies taken from the record when the dialog opens; Active and FundAllowType are
    /// written back to the record on submit.
    /// </summary>
    public bool Taxable { get; set; }
    public bool Active { get; set; }
    public FundAllowTypes FundAllowType { get; set; }
    #endregion

    #region Lifecycle
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Both URL segments get a leading slash before the sub-menu lookup.
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            // The browser is asked for a page size only when the parent passed none; the value
            // then stays for later renders.
            PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            // Starts on Fund, so the first load shows only records whose code is the letter F.
            FundAllowanceType = Allevik.Scoms.Shared.Enums.FundAllowance.Fund;
            // Organisation info stored under "orgnInfo" supplies the tenant id and staff id used
            // on submit.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // The refresh sets and clears the spinner itself; the finally below clears it again in
            // case an earlier step threw.
            await RefreshFundsAllowanceAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler with the toast service; any other exception
            // shows its message as an error toast.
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

    #region Data Logic
    /// <summary>
    /// Reloads all records and reapplies the current kind filter; used on init, by the refresh
    /// button and after a save.
    /// </summary>
    private async Task RefreshFundsAllowanceAsync()
    {
        try
        {
            ShowSpinner = true;
            FundAllowances = await SalarySetUpClient.GetFundAllowListAsync().ConfigureAwait(false);
            FilterFundAllowances();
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
            // With ConfigureAwait(false) the code may resume off the component's dispatcher, so
            // the re-render is queued through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    private void FilterFundAllowances()
    {
        // Compares each record's Type to the first letter of the kind's name, ignoring case; e.g.
        // Fund gives "F", so Type "F" or "f" passes and Type "A" does not.
        FilteredFundAllowances = FundAllowances
            .Where(x => string.Equals(x.Type, FundAllowanceType.ToString().Substring(0, 1), StringComparison.CurrentCultureIgnoreCase))
            .ToList();
    }

    /// <summary>
    /// Called by the kind dropdown; it filters locally, and the EventCallback triggers the
    /// re-render.
    /// </summary>
    private void OnFundAllowanceTypeChanged(FundAllowance fundAllowance)
    {
        FundAllowanceType = fundAllowance;
        FilterFundAllowances();
    }

    private async Task OpenFundAllowanceEntryFormAsync(FundAllowDto fundAllow)
    {
        try
        {
            // The dialog opens at once with its spinner, so the panel appears while the account
            // list is still loading.
            ShowEntryDialog = true;
            ShowEntryDialogSpinner = true;

            FundAllowance = fundAllow;
            // AccountId zero or below marks a new record; e.g. with kind Allowance and AccountId 0
            // the title is "Add Allowance" and the button "Add", with AccountId 12 they are "Edit
            // Allowance" and "Update".
            EntryDialogTitle = FundAllowance.AccountId <= 0 ? $"Add {FundAllowanceType.ToString()}" : $"Edit {FundAllowanceType.ToString()}";
            EntryDialogPrimaryBtnText = FundAllowance.AccountId <= 0 ? "Add" : "Update";
            DisableEntryDialogPrimaryBtn = false;

            FundAllowAcList = await SalarySetUpClient.GetFundAllowAcListAsync().ConfigureAwait(false);

            // Set default Active for new records
            if (fundAllow.AccountId <= 0) FundAllowance.IsActive = true;

            // Set values to variables
            Taxable = FundAllowance.IsTaxable;
            Active = FundAllowance.IsActive;
            FundAllowType = FundAllowance.AllowTypes;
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
            // The spinner is cleared even after a failure so the form renders; the dialog stays
            // open.
            ShowEntryDialogSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task SubmitFundAllowanceEntryDialogAsync(bool status)
    {
        // The dialog reports false when closed without confirming, which only hides it; true
        // saves.
        if (!status)
        {
            ShowEntryDialog = false;
            return;
        }

        try
        {
            // The button is disabled and relabelled while the request runs, so a second click
            // cannot submit again; the finally block restores it.
            DisableEntryDialogPrimaryBtn = true;
            EntryDialogPrimaryBtnText = "Processing...";

            // Assign values
            FundAllowance.IsActive = Active;
            FundAllowance.AllowTypes = FundAllowType;
            // Office and year always come from ScomsConfig, replacing whatever the record held.
            FundAllowance.OfficeId = ScomsConfig.OfficeId;
            FundAllowance.YearId = ScomsConfig.UserYear;

            // Name and type code are taken from the account list, not the form; if no account
            // matches the AccountId, both become null.
            var account = FundAllowAcList.FirstOrDefault(x => x.AccountId == FundAllowance.AccountId);
            FundAllowance.Name = account?.Name;
            FundAllowance.Type = account?.Type;
            FundAllowance.TenantId = AuthResponse?.OrgnId.ToString();
            // Modifier and creator are the staff id from the stored organisation info, narrowed to
            // short.
            FundAllowance.ModifiedBy = (short)AuthResponse?.EmployeeInfo?.StaffId;
            FundAllowance.ModifiedDateTime = DateTime.UtcNow;

            // Set Created values if new
            if (FundAllowance.CreatedBy <= 0)
            {
                FundAllowance.CreatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId;
                FundAllowance.CreatedDateTime = DateTime.UtcNow;
                // Only set for new records: true when the account code equals "A", the first
                // letter of Allowance, compared case-sensitively; e.g. account type "A" gives true
                // and "F" gives false. Edits keep the stored value.
                FundAllowance.IsTaxable = FundAllowance.Type == Allevik.Scoms.Shared.Enums.FundAllowance.Allowance.ToString().Substring(0, 1);
            }

            var result = await SalarySetUpClient.SubmitFundAllowAsync(FundAllowance).ConfigureAwait(false);

            // On failure the message is shown and the dialog stays open with the entered values,
            // so the user can submit again.
            if (!result.IsSuccess)
            {
                ToastService.ShowError(result.Message);
                return;
            }

            ToastService.ShowSuccess($"{FundAllowanceType} has been successfully saved.");
            ShowEntryDialog = false;

            // The reload replaces the whole list, so the grid shows the saved record as the server
            // returns it.
            await RefreshFundsAllowanceAsync().ConfigureAwait(false);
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
            DisableEntryDialogPrimaryBtn = false;
            // The label follows AccountId at this point, so a new record that now has an account
            // chosen reads "Update".
            EntryDialogPrimaryBtnText = FundAllowance.AccountId <= 0 ? "Add" : "Update";
        }
    }
    #endregion

    #region Actions
    private async Task OnAddBtnClickedAsync()
    {
        // A fresh DTO is passed; the dialog treats it as new when its AccountId is zero or below.
        await OpenFundAllowanceEntryFormAsync(new FundAllowDto()).ConfigureAwait(false);
    }
    #endregion

    #region UI Helpers
    /// <summary>
    /// Gets the data source for the FundAllowType dropdown.
    /// Returns all fund allow types when the fund/allowance type is not Fund (value 0).
    /// When the fund/allowance type is Fund, "None" is the only selectable option.
    /// </summary>
    private IEnumerable<string> GetFundAllowDataSource()
    {
        // Both branches yield enum names as strings to match the dropdown's item type; the form
        // parses them back with Enum.Parse.
        return FundAllowanceType != Allevik.Scoms.Shared.Enums.FundAllowance.Fund
        ? Enum.GetNames(typeof(FundAllowTypes))
        : Enum.GetNames(typeof(FundAllowTypes)).Where(x => x == FundAllowTypes.None.ToString());
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Each sequence number is fixed to its source position so Blazor's diff can match frames
    /// across renders. While loading, only the spinner renders; otherwise the toolbar, filter and
    /// grid render. The dialog is added after either branch.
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
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1 flex-grow-1 align-items-md-center");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex gap-1");

            // Static actions give fixed refresh and add buttons; otherwise there is one button per
            // sub-menu action, with click and disabled state decided by ActionService.
            if (ShowStaticActions)
            {
                builder.OpenComponent<ScomsButton>(12);
                builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(14, "Title", "Refresh Fund/Allowance");
                builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshFundsAllowanceAsync));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(17, "<i class=\"fa fa-refresh\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(19);
                builder.AddComponentParameter(20, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(21, "Title", "Add Fund/Allowance");
                builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(24, "<i class=\"fa fa-plus\"></i>")));
                builder.CloseComponent();
            }
            else
            {
                // A missing sub-menu or action list yields no buttons instead of failing.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(25);
                    builder.AddComponentParameter(26, "Title", action.Title);
                    builder.AddComponentParameter(27, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(28, "ButtonClass", action.ButtonClass);
                    // Each lambda captures its own action, because foreach gives a fresh loop
                    // variable per iteration.
                    builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActionService.HandleActionClick(this, action?.Function); }));
                    builder.AddComponentParameter(30, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(32, "i");
                        content.AddAttribute(33, "class", action?.Icon);
                        content.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
            builder.AddMarkupContent(34, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<FundAllowance, string>>(37);
            builder.AddComponentParameter(38, "EnableFilter", true);
            builder.AddComponentParameter(39, "SelectedValue", FundAllowanceType);
            builder.AddComponentParameter(40, "SelectedValueChanged", EventCallback.Factory.Create<FundAllowance>(this, OnFundAllowanceTypeChanged));
            // Items are the enum names, parsed back to values for selection and shown through
            // EnumHelper's description text.
            builder.AddComponentParameter(41, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(FundAllowance)));
            builder.AddComponentParameter(42, "GetItemValue", new Func<string, FundAllowance>(item => Enum.Parse<FundAllowance>(item)));
            builder.AddComponentParameter(43, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<FundAllowance>(item))));
            builder.AddComponentParameter(44, "Placeholder", "Fund/Allowance");
            builder.AddComponentParameter(45, "Label", "Fund/Allowance");
            builder.AddComponentParameter(46, "FloatingLabel", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(50);
            builder.AddComponentParameter(51, "Placeholder", "Search");
            builder.AddComponentParameter(52, "Label", "Search");
            builder.AddComponentParameter(53, "FloatingLabel", true);
            // Search is delegated to the grid; the grid reference is captured in the same render
            // pass that shows this box, so it is set before the user can type.
            builder.AddComponentParameter(54, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => { FundAllowancesGrid.Search(text); }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<FundAllowDto>>(55);
            builder.AddComponentParameter(56, "DataSource", (IEnumerable<FundAllowDto>)FilteredFundAllowances);
            // PageSize is only passed when known, leaving the grid's own default otherwise.
            if (PageSize.HasValue) builder.AddComponentParameter(57, "PageSize", PageSize.Value);
            builder.AddComponentParameter(58, "EnablePagination", true);
            builder.AddComponentParameter(59, "EnableSorting", true);
            builder.AddAttribute(60, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<GridColumns>(61);
                gridContent.AddAttribute(62, "ChildContent", (RenderFragment)RenderGridColumns);
                gridContent.CloseComponent();
            }));
            // The capture runs each time the grid component is created, keeping the field pointed
            // at the live instance.
            builder.AddComponentReferenceCapture(93, grid => FundAllowancesGrid = (ScomsGridView<FundAllowDto>)grid);
            builder.CloseComponent();
        }

        // Rendered outside the spinner branch, so the dialog and its state stay in the tree while
        // the list reloads; its close callback drives the submit.
        builder.OpenComponent<ScomsDialog>(94);
        builder.AddComponentParameter(95, "ShowDialog", ShowEntryDialog);
        builder.AddComponentParameter(96, "PrimaryButtonText", EntryDialogPrimaryBtnText);
        builder.AddComponentParameter(97, "DisablePrimaryButton", DisableEntryDialogPrimaryBtn);
        builder.AddComponentParameter(98, "ShowAsPanel", true);
        builder.AddComponentParameter(99, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitFundAllowanceEntryDialogAsync));
        builder.AddComponentParameter(100, "Width", "300px");
        builder.AddAttribute(101, "Title", (RenderFragment)(title => title.AddContent(102, EntryDialogTitle)));
        builder.AddAttribute(103, "ChildContent", (RenderFragment)RenderEntryForm);
        builder.CloseComponent();
    }

    /// <summary>
    /// Five columns: name and type render their field values, while deduct, status and action use
    /// the template methods below.
    /// </summary>
    private void RenderGridColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<GridColumn>(63);
        columns.AddComponentParameter(64, "Field", "Name");
        columns.AddComponentParameter(65, "Heading", "Account Name");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(67);
        columns.AddComponentParameter(68, "Field", "AllowTypes");
        columns.AddComponentParameter(69, "Heading", "Type");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(71);
        columns.AddComponentParameter(72, "Field", "IsDeduct");
        columns.AddComponentParameter(73, "Heading", "Deduct");
        columns.AddAttribute(74, "Template", (RenderFragment<object>)RenderDeductColumn);
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(78);
        columns.AddComponentParameter(79, "Field", "IsActive");
        columns.AddComponentParameter(80, "Heading", "Status");
        columns.AddAttribute(81, "Template", (RenderFragment<object>)RenderStatusColumn);
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(85);
        columns.AddComponentParameter(86, "Heading", "Action");
        columns.AddAttribute(87, "Template", (RenderFragment<object>)RenderActionColumn);
        columns.CloseComponent();
    }

    private RenderFragment RenderDeductColumn(object context) => cell =>
    {
        // A context that is not a FundAllowDto counts as false and shows the cross icon.
        var fundAllow = context as FundAllowDto;
        if (fundAllow?.IsDeduct ?? false)
        {
            cell.AddMarkupContent(75, "<span class=\"text-primary\"><i class=\"fa fa-check-circle\"></i></span>");
        }
        else
        {
            cell.AddMarkupContent(76, "<span class=\"text-danger\"><i class=\"fa fa-multiply\"></i></span>");
        }
    };

    private RenderFragment RenderStatusColumn(object context) => cell =>
    {
        // Same cast as the deduct cell; a null record shows Inactive.
        var fundAllow = context as FundAllowDto;
        if (fundAllow?.IsActive ?? false)
        {
            cell.AddMarkupContent(82, "<span class=\"badge bg-primary\">Active</span>");
        }
        else
        {
            cell.AddMarkupContent(83, "<span class=\"badge bg-danger\">Inactive</span>");
        }
    };

    private RenderFragment RenderActionColumn(object context) => cell =>
    {
        var fundAllow = context as FundAllowDto;
        // The edit button appears when the sub-menu grants Edit or static actions are on;
        // otherwise the cell stays empty.
        var canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true;

        if (canEdit || ShowStaticActions)
        {
            cell.OpenComponent<ScomsButton>(88);
            // The clicked row's own object is handed to the form, so edits apply to it directly.
            cell.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenFundAllowanceEntryFormAsync(fundAllow)));
            cell.AddComponentParameter(90, "ButtonClass", "p-0 m-0 border-0 brand-color");
            cell.AddAttribute(91, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(92, "<i class=\"fa fa-edit\"></i>")));
            cell.CloseComponent();
        }
    };

    private void RenderEntryForm(RenderTreeBuilder form)
    {
        // While accounts load, the form is replaced by a spinner; the return keeps the controls
        // from rendering against the previous account list.
        if (ShowEntryDialogSpinner)
        {
            form.OpenComponent<ScomsSpinner>(104);
            form.CloseComponent();
            return;
        }

        form.OpenElement(105, "div");
        form.AddAttribute(106, "class", "mb-2");
        form.OpenComponent<ScomsDropdownList<short, FundAllowAcListDto>>(107);
        form.AddComponentParameter(108, "EnableFilter", true);
        // Once a record has an account (AccountId above zero), the account and type pickers are
        // read-only.
        form.AddComponentParameter(109, "ReadOnly", FundAllowance.AccountId > 0);
        // Accounts are narrowed to the current kind by an exact, case-sensitive match on the first
        // letter; e.g. kind Allowance keeps accounts with Type "A". A null list is treated as
        // empty.
        form.AddComponentParameter(110, "DataSource", (FundAllowAcList ?? new List<FundAllowAcListDto>()).Where(x => x.Type == FundAllowanceType.ToString().Substring(0, 1)));
        form.AddComponentParameter(111, "GetItemValue", new Func<FundAllowAcListDto, short>(item => item.AccountId));
        form.AddComponentParameter(112, "GetItemText", new Func<FundAllowAcListDto, string>(item => item.Name));
        form.AddComponentParameter(113, "Placeholder", "Account Type");
        form.AddComponentParameter(114, "Label", "Account Type");
        form.AddComponentParameter(115, "FloatingLabel", true);
        form.AddComponentParameter(116, "SelectedValue", FundAllowance.AccountId);
        // The selected account is written straight to the record, which also drives the title,
        // button label and read-only state.
        form.AddComponentParameter(117, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => { FundAllowance.AccountId = value; }));
        form.CloseComponent();
        form.CloseElement();

        form.OpenElement(119, "div");
        form.AddAttribute(120, "class", "mb-2");
        form.OpenComponent<ScomsDropdownList<FundAllowTypes, string>>(121);
        form.AddComponentParameter(122, "EnableFilter", true);
        form.AddComponentParameter(123, "FloatingLabel", true);
        form.AddComponentParameter(124, "Label", "Type");
        form.AddComponentParameter(125, "ReadOnly", FundAllowance.AccountId > 0);
        form.AddComponentParameter(126, "DataSource", GetFundAllowDataSource());
        form.AddComponentParameter(127, "GetItemValue", new Func<string, FundAllowTypes>(item => Enum.Parse<FundAllowTypes>(item)));
        form.AddComponentParameter(128, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<FundAllowTypes>(item))));
        form.AddComponentParameter(129, "Placeholder", "Type");
        form.AddComponentParameter(130, "SelectedValue", FundAllowType);
        // The chosen type goes to the working field and reaches the record only on submit.
        form.AddComponentParameter(131, "SelectedValueChanged", EventCallback.Factory.Create<FundAllowTypes>(this, (FundAllowTypes value) => { FundAllowType = value; }));
        form.CloseComponent();
        form.CloseElement();

        // Both branches bind the record's IsDeduct flag; only the label depends on whether the
        // kind is Fund.
        if (FundAllowanceType != Allevik.Scoms.Shared.Enums.FundAllowance.Fund)
        {
            form.OpenElement(132, "div");
            form.AddAttribute(133, "class", "mb-2");
            form.OpenComponent<ScomsCheckbox>(134);
            form.AddComponentParameter(135, "Label", "Deduct On Absent");
            form.AddComponentParameter(136, "Checked", FundAllowance.IsDeduct);
            form.AddComponentParameter(137, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { FundAllowance.IsDeduct = value; }));
            form.CloseComponent();
            form.CloseElement();
        }
        else
        {
            form.OpenElement(138, "div");
            form.AddAttribute(139, "class", "mb-2");
            form.OpenComponent<ScomsCheckbox>(140);
            form.AddComponentParameter(141, "Label", "Tax Adjustable Fund");
            form.AddComponentParameter(142, "Checked", FundAllowance.IsDeduct);
            form.AddComponentParameter(143, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { FundAllowance.IsDeduct = value; }));
            form.CloseComponent();
            form.CloseElement();
        }

        form.OpenElement(144, "div");
        form.AddAttribute(145, "class", "mb-2");
        form.OpenComponent<ScomsCheckbox>(146);
        form.AddComponentParameter(147, "Label", "Active");
        // Bound to the working copy; the record's IsActive takes this value on submit.
        form.AddComponentParameter(148, "Checked", Active);
        form.AddComponentParameter(149, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { Active = value; }));
        form.CloseComponent();
        form.CloseElement();
    }
    #endregion
}
