/*
 * Blazor component that lets a user pick a fund or allowance type and one of its accounts, then
 * edit and save per-staff values for that account in a grid. On initialization it loads the
 * sub-menu, the organisation info from local storage and the full account list. It then filters
 * the accounts to the chosen type, selects the first one and loads its staff rows through
 * RefreshFundsAllowanceAsync. Changing the type or the account refilters and reloads through that
 * same method, while grid cells and bulk header checkboxes write straight into the FundAllowances
 * rows. Saving goes through a confirmation dialog whose OnClose callback stamps every row and
 * submits the whole list. The render tree is built by hand, so each element carries a fixed
 * sequence number.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.HRM;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Components.Dialog;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Auth;
using Allevik.Scoms.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Allevik.Scoms.HRM.Components.StaffFundAllowance;

public class StaffFundAllowanceComponent : ComponentBase
{
    #region Dependencies

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]    
    public IToastService ToastService { get; set; }

    [Inject]
    public ISalarySetUpClient SalarySetUpClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    #endregion
    #region Parameters

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    #endregion
    #region Public Properties

    /// <summary>
    /// Selected type. FilterFundAllowances matches the first letter of its name against each
    /// account's Type, and the confirmation dialog shows its name.
    /// </summary>
    public FundAllowance FundAllowanceType { get; set; }

    /// <summary>
    /// Staff rows for the selected account. Grid cells and bulk checkboxes edit these objects in
    /// place, and the save submits the whole list.
    /// </summary>
    public List<FundAllowFormDto> FundAllowances { get; set; }

    /// <summary>
    /// Full account list, fetched once during initialization; later filters are taken from it
    /// without another request.
    /// </summary>
    public List<FundAllowDto> FundAllowAcList { get; set; }

    /// <summary>
    /// Accounts of FundAllowAcList that match the current type. It feeds the account dropdown and
    /// is rebuilt by FilterFundAllowances.
    /// </summary>
    public List<FundAllowDto> FilteredFundAllowAcList { get; set; }

    /// <summary>
    /// Assigned by the reference capture in BuildFundAllowanceGrid, so it stays null until the grid
    /// has rendered once; the search box calls Search on it.
    /// </summary>
    public ScomsGridView<FundAllowFormDto> FundAllowancesGridView { get; set; }

    public DtoForSubMenus SubMenu { get; set; }

    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// -999 marks that no account is selected and is used whenever the filtered list is null or
    /// empty.
    /// </summary>
    public short AccountId { get; set; } = -999;

    /// <summary>
    /// Dialog visibility and primary button state; SubmitFundAllowanceConfirmationAsync changes
    /// them while a save runs.
    /// </summary>
    public bool ShowUpdateConfirmationDialog { get; set; } = false;
    public bool DisableUpdateConfirmationDialogPrimaryBtn { get; set; } = false;
    public string UpdateConfirmationDialogPrimaryBtnText { get; set; } = "Update";
    public bool ShowGridSpinner { get; set; }
    public int PageSize { get; set; }
    /// <summary>
    /// Header checkbox states, taken from the rows at startup and then changed only by the bulk
    /// handlers.
    /// </summary>
    public bool CheckBulkApplicable { get; set; } = false;
    public bool CheckBulkPercentage { get; set; } = false;

    #endregion

    #region Component Life Cycle Methods

    protected override async Task OnInitializedAsync()
    {
        // The first HttpRequestException runs the whole load sequence once more. A second one is
        // passed to HandleException and ends the loop. Any other exception is shown as a toast and
        // is not retried.
        bool hasUnauthorizedRetry = false;
        bool retry;

        do
        {
            retry = false;

            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu(
                    $"/{ApplicationUrl}",
                    $"/{MenuUrl}",
                    SubMenuId
                );

                // Page size comes from the page's JavaScript function calculatePageSize.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                FundAllowanceType = FundAllowance.Fund;
                // Organisation info is read from local storage under "orgnInfo". Its
                // EmployeeInfo.StaffId later stamps each row on save.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                FundAllowAcList = await SalarySetUpClient.GetFundAllowListAsync().ConfigureAwait(false);
                // Filtering must come before AccountId is chosen, because the first filtered
                // account becomes the selection.
                FilterFundAllowances();

                // When no account matches the type, AccountId keeps its default and no rows are
                // requested.
                if (FilteredFundAllowAcList?.Any() ?? false)
                {
                    AccountId = FilteredFundAllowAcList?.FirstOrDefault()?.AccountId ?? -999;
                    await RefreshFundsAllowanceAsync().ConfigureAwait(false);
                }

                // All returns true on an empty list, so an empty row list starts with both header
                // boxes checked, while a null list leaves them unchecked. These flags are set only
                // here; later type or account changes do not recompute them.
                CheckBulkPercentage = FundAllowances?.All(x => x.IsPc) ?? false;
                CheckBulkApplicable = FundAllowances?.All(x => x.Applicable) ?? false;
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                // Runs on every pass, including one that goes on to retry, and clears the spinner
                // each time.
                ShowSpinner = false;
            }
        } while (retry);
    }
    /// <summary>
    /// Loads the rows for the current AccountId and refilters the account list. On any exception,
    /// FundAllowances is not assigned, so the previous rows stay in the grid and only a toast is
    /// shown.
    /// </summary>
    private async Task RefreshFundsAllowanceAsync()
    {
        try
        {
            ShowGridSpinner = true;
            FundAllowances = await SalarySetUpClient.GetStaffFundAllowByAcIdAsync(AccountId).ConfigureAwait(false);
            FilterFundAllowances();
            return;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
            return;
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
            return;
        }
        finally
        {
            ShowGridSpinner = false;
            // InvokeAsync sends the re-render through the component's dispatcher, because the
            // awaits above use ConfigureAwait(false).
            InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// Writes the flag into every loaded row, replacing choices made row by row.
    /// </summary>
    private void OnBulkPercentageChecked(bool isChecked)
    {
        CheckBulkPercentage = isChecked;
        FundAllowances.ForEach(x => x.IsPc = isChecked);
    }
    private void OnBulkApplicableChecked(bool isChecked)
    {
        CheckBulkApplicable = isChecked;
        FundAllowances.ForEach(x => x.Applicable = isChecked);
    }
    /// <summary>
    /// Keeps accounts whose Type equals the first letter of the selected enum name, ignoring case,
    /// and whose AllowTypes is Both or Staff. For example, Fund gives "F", so an account with Type
    /// "f" and AllowTypes Staff is kept. A null FundAllowAcList yields a null filtered list.
    /// </summary>
    private void FilterFundAllowances()
    {
        FilteredFundAllowAcList = FundAllowAcList?
                    .Where(x => string.Equals(
                        x.Type,
                        FundAllowanceType.ToString().Substring(0,1),
                        StringComparison.CurrentCultureIgnoreCase)
                        && (x.AllowTypes == CYRODEX.Shared.Enum.FundAllowTypes.Both || x.AllowTypes == CYRODEX.Shared.Enum.FundAllowTypes.Staff))
                    .ToList();
    }
    /// <summary>
    /// Switching type selects the first account of the new filtered list, or -999 when there is
    /// none, and then requests rows for that id.
    /// </summary>
    private async Task OnFundAllowanceTypeChangedAsync(FundAllowance fundAllowance)
    {
        FundAllowanceType = fundAllowance;
        FilterFundAllowances();
        AccountId = FilteredFundAllowAcList?.FirstOrDefault()?.AccountId ?? -999;
        await RefreshFundsAllowanceAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Stores the chosen account and reloads its rows; the explicit re-render follows the refresh's
    /// own one.
    /// </summary>
    private async Task OnAccountChangedAsync(short accountId)
    {
        AccountId = accountId;
        await RefreshFundsAllowanceAsync().ConfigureAwait(false);
        InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Opens the confirmation dialog and resets its primary button to an enabled "Update".
    /// </summary>
    private void OnFundAllowanceSaveBtnClicked()
    {
        ShowUpdateConfirmationDialog = true;
        UpdateConfirmationDialogPrimaryBtnText = "Update";
        DisableUpdateConfirmationDialogPrimaryBtn = false;
    }
    /// <summary>
    /// OnClose passes false when the dialog is dismissed, which only hides it; true starts the
    /// save.
    /// </summary>
    private async Task SubmitFundAllowanceConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowUpdateConfirmationDialog = false;
            return;
        }
       
        try
        {
            // The button stays disabled and reads "Updating..." while the request runs, and the
            // finally block restores it whatever the outcome.
            DisableUpdateConfirmationDialogPrimaryBtn = true;
            UpdateConfirmationDialogPrimaryBtnText = "Updating...";
            FundAllowances.ForEach(x =>
            {
                // Each row is stamped with the selected account, widened from short to int, plus
                // the user id and the current UTC time. If the auth info or StaffId is null,
                // .Value throws InvalidOperationException, which the general catch shows before
                // anything is submitted.
                x.AccountId = (int)AccountId;
                x.mUserId = (AuthResponse?.EmployeeInfo?.StaffId).Value;
                x.mDate = DateTime.UtcNow;
            });

            // The whole list is sent in a single request, including rows the user did not touch.
            Response response = await SalarySetUpClient.SubmitStaffFundAllowAsync(FundAllowances).ConfigureAwait(false);
            // On success, the dialog closes and the rows are reloaded from the server. On failure,
            // the server's message is shown and the dialog stays open.
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Fund allowance updated successfully");
                ShowUpdateConfirmationDialog = false;
                await RefreshFundsAllowanceAsync().ConfigureAwait(false);
            }
            else
            {
                ToastService.ShowError( response.Message);
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            DisableUpdateConfirmationDialogPrimaryBtn = false;
            UpdateConfirmationDialogPrimaryBtnText = "Update";
        }
    }
    /// <summary>
    /// Returns true when the rows are null or empty.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return !(FundAllowances?.Any() ?? false);
    }
    /// <summary>
    /// Called on each input in a Value cell. It only validates, because ValueChanged stores the
    /// value. With IsPc set, entering 150 shows an error and, after a 10 ms yield, resets AValue to
    /// 0. Entering 100, or any value on a non-percentage row, is left alone.
    /// </summary>
    private async Task OnValueInputAsync(double value, FundAllowFormDto fundAllowance)
    {
        if (fundAllowance.IsPc && value > 100)
        {
            ToastService.ShowError("Percentage value cannot be greater than 100");
            await Task.Delay(10).ConfigureAwait(false);
            fundAllowance.AValue = 0;
        }
    }


    #endregion
    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // During the initial load only the spinner is shown.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            BuildToolbar(builder);

            // The grid spinner replaces only the grid, so the toolbar stays in place during a
            // reload.
            if (ShowGridSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(60);
                builder.CloseComponent();
            }
            else
            {
                BuildFundAllowanceGrid(builder);
            }
        }

        // The dialog is built on every render, so its ShowDialog parameter alone decides whether
        // it is visible.
        BuildConfirmationDialog(builder);
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "card mt-1");
        builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header py-1 px-2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex gap-1 flex-wrap align-items-md-center flex-column flex-md-row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex gap-1 flex-grow-1");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex gap-1");
        // Builds one button per sub-menu action. Sequence numbers 12–20 repeat on each pass of the
        // loop. ActionService receives this component together with the action's Function or
        // Method.
        if (SubMenu?.Actions != null)
        foreach (DtoForActions action in SubMenu.Actions)
        {
            builder.OpenComponent<ScomsButton>(12);
            builder.AddComponentParameter(13, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(14, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(15, "Title", action?.Title);
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(17, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenElement(19, "i");
                icon.AddAttribute(20, "class", action?.Icon);
                icon.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.AddMarkupContent(21, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "flex-grow-1 flex-md-grow-0");
        // Items are the enum names. GetItemValue parses a name back into FundAllowance, and
        // GetItemText shows its description through EnumHelper.
        builder.OpenComponent<ScomsDropdownList<FundAllowance, string>>(24);
        builder.AddComponentParameter(25, "EnableFilter", true);
        builder.AddComponentParameter(26, "SelectedValue", FundAllowanceType);
        builder.AddComponentParameter(27, "SelectedValueChanged", EventCallback.Factory.Create<FundAllowance>(this, OnFundAllowanceTypeChangedAsync));
        builder.AddComponentParameter(28, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(FundAllowance)));
        builder.AddComponentParameter(29, "GetItemValue", new Func<string, FundAllowance>(name => Enum.Parse<FundAllowance>(name)));
        builder.AddComponentParameter(30, "GetItemText", new Func<string, string>(name => CYRODEX.Shared.Enum.EnumHelper.GetDescription(Enum.Parse<FundAllowance>(name))));
        builder.AddComponentParameter(31, "Placeholder", "Fund/Allowance");
        builder.AddComponentParameter(32, "Label", "Fund/Allowance");
        builder.AddComponentParameter(33, "FloatingLabel", true);
        builder.CloseComponent();
        builder.CloseElement();
        // Closes the left group, so the account dropdown and the search box sit directly in the
        // outer flex row.
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "flex-grow-1 flex-md-grow-0");
        // Lists the filtered accounts by Name, keyed by AccountId; a selection calls
        // OnAccountChangedAsync.
        builder.OpenComponent<ScomsDropdownList<short, FundAllowDto>>(36);
        builder.AddComponentParameter(37, "EnableFilter", true);
        builder.AddComponentParameter(38, "SelectedValue", AccountId);
        builder.AddComponentParameter(39, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnAccountChangedAsync));
        builder.AddComponentParameter(40, "DataSource", (IEnumerable<FundAllowDto>)FilteredFundAllowAcList);
        builder.AddComponentParameter(41, "GetItemValue", new Func<FundAllowDto, short>(account => account.AccountId));
        builder.AddComponentParameter(42, "GetItemText", new Func<FundAllowDto, string>(account => account.Name));
        builder.AddComponentParameter(43, "Placeholder", "Account");
        builder.AddComponentParameter(44, "Label", "Account");
        builder.AddComponentParameter(45, "FloatingLabel", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(48);
        builder.AddComponentParameter(49, "Placeholder", "Search");
        builder.AddComponentParameter(50, "Label", "Search");
        builder.AddComponentParameter(51, "FloatingLabel", true);
        // Searching goes through the captured grid reference, which is null until the grid has
        // rendered.
        builder.AddComponentParameter(52, "OnInput", EventCallback.Factory.Create<string>(this, searchText => FundAllowancesGridView.Search(searchText)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildFundAllowanceGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<FundAllowFormDto>>(61);
        // The grid is handed the live FundAllowances list, so edits in cells change the same
        // objects that the save submits.
        builder.AddComponentParameter(62, "DataSource", (IEnumerable<FundAllowFormDto>)FundAllowances);
        builder.AddComponentParameter(63, "EnableSorting", true);
        builder.AddComponentParameter(64, "MaxHeight", "60vh");
        builder.AddComponentParameter(65, "EnableHover", true);
        builder.AddAttribute(66, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridColumns>(67);
            grid.AddAttribute(68, "ChildContent", (RenderFragment)BuildGridColumns);
            grid.CloseComponent();
        }));
        // Captures the rendered grid each time it is built, so the search box always targets the
        // current instance.
        builder.AddComponentReferenceCapture(69, component => FundAllowancesGridView = (ScomsGridView<FundAllowFormDto>)component);
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<GridColumn>(70);
        columns.AddComponentParameter(71, "Heading", "Account Name");
        columns.AddComponentParameter(72, "Field", "StaffName");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(73);
        columns.AddComponentParameter(74, "Heading", "Designation");
        columns.AddComponentParameter(75, "Field", "PositionName");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(76);
        columns.AddComponentParameter(77, "Heading", "Value");
        columns.AddComponentParameter(78, "Sortable", false);
        // The context is cast with as to FundAllowFormDto. OnInput runs the percentage check, and
        // ValueChanged writes AValue.
        columns.AddAttribute(79, "Template", (RenderFragment<object>)(context => cell =>
        {
            var fundAllow = context as FundAllowFormDto;
            cell.OpenComponent<ScomsNumericTextBox<double>>(80);
            cell.AddComponentParameter(81, "Width", "100px");
            cell.AddComponentParameter(82, "Placeholder", "Value");
            cell.AddComponentParameter(83, "OnInput", EventCallback.Factory.Create<double>(this, value => OnValueInputAsync(value, fundAllow)));
            cell.AddComponentParameter(84, "Value", fundAllow.AValue);
            cell.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<double>(this, value => fundAllow.AValue = value));
            cell.CloseComponent();
        }));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(86);
        columns.AddComponentParameter(87, "Heading", "Percentage");
        columns.AddComponentParameter(88, "Sortable", false);
        // The heading reads CheckBulkPercentage through a getter, and its change handler updates
        // every row.
        columns.AddAttribute(89, "HeadingTemplate", BulkCheckboxHeading("Percentage", () => CheckBulkPercentage, OnBulkPercentageChecked));
        columns.AddAttribute(90, "Template", RowCheckboxTemplate(row => row.IsPc, (row, isChecked) => row.IsPc = isChecked));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(91);
        columns.AddComponentParameter(92, "Heading", "Applicable");
        columns.AddComponentParameter(93, "Sortable", false);
        columns.AddAttribute(94, "HeadingTemplate", BulkCheckboxHeading("Applicable", () => CheckBulkApplicable, OnBulkApplicableChecked));
        columns.AddAttribute(95, "Template", RowCheckboxTemplate(row => row.Applicable, (row, isChecked) => row.Applicable = isChecked));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(96);
        columns.AddComponentParameter(97, "Heading", "Account No.");
        columns.AddComponentParameter(98, "Sortable", false);
        columns.AddAttribute(99, "Template", (RenderFragment<object>)(context => cell =>
        {
            var fundAllow = context as FundAllowFormDto;
            // The account number is edited as a string in a numeric textbox and written back
            // through ValueChanged.
            cell.OpenComponent<ScomsNumericTextBox<string>>(100);
            cell.AddComponentParameter(101, "Width", "100px");
            cell.AddComponentParameter(102, "Placeholder", "Account No.");
            cell.AddComponentParameter(103, "Value", fundAllow.AccountNo);
            cell.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<string>(this, value => fundAllow.AccountNo = value));
            cell.CloseComponent();
        }));
        columns.CloseComponent();
    }

    /// <summary>
    /// Header fragment holding a checkbox and a label. isChecked is called when the fragment
    /// renders, so the box shows the current flag rather than the value at the time the fragment
    /// was made. Its sequence numbers start at 0 because it is a separate fragment.
    /// </summary>
    private RenderFragment BulkCheckboxHeading(string text, Func<bool> isChecked, Action<bool> onCheckedChanged) => heading =>
    {
        heading.OpenElement(0, "div");
        heading.AddAttribute(1, "class", "d-flex gap-1 align-items-center");
        heading.OpenComponent<ScomsCheckbox>(2);
        heading.AddComponentParameter(3, "CheckedChanged", EventCallback.Factory.Create<bool>(this, onCheckedChanged));
        heading.AddComponentParameter(4, "Checked", isChecked());
        heading.CloseComponent();
        heading.AddMarkupContent(5, $"<span>{text}</span>");
        heading.CloseElement();
    };

    /// <summary>
    /// Row cell fragment. getChecked supplies the checkbox state from the row, and setChecked
    /// writes a change back into that same row.
    /// </summary>
    private RenderFragment<object> RowCheckboxTemplate(Func<FundAllowFormDto, bool> getChecked, Action<FundAllowFormDto, bool> setChecked) => context => cell =>
    {
        var fundAllow = context as FundAllowFormDto;
        cell.OpenComponent<ScomsCheckbox>(0);
        cell.AddComponentParameter(1, "Checked", getChecked(fundAllow));
        cell.AddComponentParameter(2, "CheckedChanged", EventCallback.Factory.Create<bool>(this, isChecked => setChecked(fundAllow, isChecked)));
        cell.CloseComponent();
    };

    /// <summary>
    /// The dialog's OnClose callback drives both the cancel and the confirm paths of
    /// SubmitFundAllowanceConfirmationAsync.
    /// </summary>
    private void BuildConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(120);
        builder.AddComponentParameter(121, "ShowDialog", ShowUpdateConfirmationDialog);
        builder.AddComponentParameter(122, "PrimaryButtonText", UpdateConfirmationDialogPrimaryBtnText);
        builder.AddComponentParameter(123, "DisablePrimaryButton", DisableUpdateConfirmationDialogPrimaryBtn);
        builder.AddComponentParameter(124, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitFundAllowanceConfirmationAsync));
        builder.AddAttribute(125, "Title", (RenderFragment)(title => title.AddContent(126, "Confirmation")));
        builder.AddAttribute(127, "ChildContent", (RenderFragment)(body =>
        {
            body.OpenElement(128, "p");
            body.AddContent(129, "Are you sure you want to update ");
            // The message uses the raw enum name rather than the description shown in the
            // dropdown.
            body.AddContent(130, FundAllowanceType.ToString());
            body.AddContent(131, " setup?");
            body.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion
}
