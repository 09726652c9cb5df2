/*
 * A Blazor component that loads the bus stop fee rates for the current year and office and shows
 * them in a sortable, searchable grid whose Rate cells are numeric inputs. Those inputs write
 * straight into the objects in BusStopRates, so that one list is the shared state: the grid
 * displays it, edits mutate it, the bulk submit sends it, and the copy dialog replaces it with
 * another year's rows. Initialisation must run first, because it loads the sub-menu, the stored
 * auth info (read later for LastUpdatedBy) and the year list (used by export titles and the copy
 * dropdown) before fetching rates. Saving happens only through the confirmation dialog, which
 * stamps every row before submitting and then reloads from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Setup;

public class BusStopsRateComponent : ComponentBase
{
    /// <summary>
    /// Set by the reference capture when the grid renders, so it stays null until then. Search,
    /// export and the export-button check all reach the grid through this field.
    /// </summary>
    private ScomsGridView<DtoForFeeRate>? BusStopRateGrid;

    #region Inject Properties

    [Inject] public IMasterDataService? MasterDataService { get; set; }
    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public IBillingClient BillingClient { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;

    #endregion Inject Properties

    #region Parameters

    [Parameter] public Guid SubMenuId { get; set; }
    /// <summary>
    /// ApplicationUrl and MenuUrl are each prefixed with "/" before the sub-menu lookup; a null
    /// MenuUrl concatenates to just "/".
    /// </summary>
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string? MenuUrl { get; set; }
    [Parameter] public string MaxHeight { get; set; } = "65vh";
    [Parameter] public string TenantId { get; set; } = null!;
    /// <summary>
    /// When true, the header shows the three fixed buttons wired to this class; otherwise it shows
    /// one button per action of the looked-up sub-menu.
    /// </summary>
    [Parameter] public bool ShowStaticActions { get; set; }

    #endregion Parameters

    #region Public Properties

    /// <summary>
    /// Holds the rows bound to the grid. Rate edits, copies and submits all work on this same list,
    /// so reloading it discards any unsaved edits.
    /// </summary>
    public List<DtoForFeeRate>? BusStopRates { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public string? SearchText { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public bool ShowBulkUpdateConfirmationDialog { get; set; }
    public bool DisableBulkUpdateConfirmationDialogPrimaryBtn { get; set; }
    public string? BulkUpdateConfirmationDialogPrimaryBtnText { get; set; }
    public bool ShowCopyDialog { get; set; }
    public bool DisableCopyDialogPrimaryBtn { get; set; }
    public string? CopyDialogPrimaryBtnText { get; set; }
    /// <summary>
    /// The year picked in the copy dialog. It is preset to the current year each time the dialog
    /// opens.
    /// </summary>
    public short YearIdForCopy { get; set; }
    public List<DtoForYear>? Years { get; set; }
    #endregion Public Properties

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // GetSubMenu runs synchronously before the first await, so the sub-menu actions are
            // known before the header buttons are built.
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            // The stored organisation info is kept for the bulk submit, which reads the staff id
            // from it to fill LastUpdatedBy.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // Years feeds the copy dialog dropdown and supplies the year text used in export
            // titles.
            Years = await MasterDataService!.GetYearsAsync().ConfigureAwait(false);
            await RefreshBusStopsRateAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    #region Methods

    /// <summary>
    /// Reloads the grid for the configured year and office. Initialisation calls it, and the bulk
    /// submit calls it after a successful save; on failure a toast is shown and the previous list
    /// is kept.
    /// </summary>
    private async Task RefreshBusStopsRateAsync()
    {
        try
        {
            ShowSpinner = true;
            // Clearing SearchText empties the search box, because the box's Value is bound to this
            // property.
            SearchText = string.Empty;
            BusStopRates = await BillingClient.GetBusStopsRateAsync(ScomsConfig.UserYear, ScomsConfig.OfficeId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so the re-render request is routed
            // through InvokeAsync onto the component's dispatcher.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Returns true when there are no rows to save, either because the list is null or because it
    /// is empty.
    /// </summary>
    private bool DisableSaveBtn()
    {
        bool disableSaveBtn = BusStopRates is null || !BusStopRates.Any();
        return disableSaveBtn;
    }

    private void ShowBulkUpdateConfirmation()
    {
        ShowBulkUpdateConfirmationDialog = true;
        BulkUpdateConfirmationDialogPrimaryBtnText = "Yes";
        DisableBulkUpdateConfirmationDialogPrimaryBtn = false;
    }

    /// <summary>
    /// Handles the confirmation dialog's close. A false status only hides the dialog; a true status
    /// validates, stamps and submits the whole list.
    /// </summary>
    private async Task SubmitBulkUpdateConfirmationDialogAsync(bool status)
    {
        if (!status)
        {
            ShowBulkUpdateConfirmationDialog = false;
            return;
        }

        try
        {
            DisableBulkUpdateConfirmationDialogPrimaryBtn = true;
            BulkUpdateConfirmationDialogPrimaryBtnText = "Processing...";
            ShowBulkUpdateConfirmationDialog = false;
            // A single negative rate blocks the whole submit, while zero is accepted. For example,
            // rates [100, 0] pass, but [100, -5] fail with nothing sent.
            if (BusStopRates?.Any(x => x.Rate < 0) == true)
            {
                ToastService!.ShowError("Rate amount should be of positive value.");
                return;
            }

            // Every row is overwritten with the current office, the staff id, a UTC timestamp and
            // the active and transportation flags before sending.
            BusStopRates?.ForEach(x =>
            {
                x.OfficeId = ScomsConfig.OfficeId;
                x.LastUpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
                x.LastUpdatedDateTime = DateTime.UtcNow;
                x.IsActive = true;
                x.IsTransportation = true;
                // Setting YearId to the user's year is what makes rows copied from another year
                // save under the current year.
                x.YearId = ScomsConfig.UserYear;
            });
            // The full list goes in one call, so the server response covers all rows together.
            Response? response = await BillingClient.SubmitFeeRateAsync(BusStopRates!).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService!.ShowError(response.Message);
                return;
            }

            ToastService!.ShowSuccess("Bus stop rates updated successfully.");
            ShowBulkUpdateConfirmationDialog = false;
            // The reload replaces the edited objects with the server's copy and also resets the
            // search text.
            await RefreshBusStopsRateAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            DisableBulkUpdateConfirmationDialogPrimaryBtn = false;
            BulkUpdateConfirmationDialogPrimaryBtnText = "Yes";
        }
    }

    /// <summary>
    /// Prepares the copy dialog state before showing it, so the button text and enabled state are
    /// reset from any earlier attempt.
    /// </summary>
    private void OnCopyButtonClicked()
    {
        DisableCopyDialogPrimaryBtn = false;
        ShowCopyDialog = true;
        CopyDialogPrimaryBtnText = "Copy";
        YearIdForCopy = ScomsConfig.UserYear;
    }

    /// <summary>
    /// Loads another year's rates into the grid as unsaved rows. Nothing is written to the server
    /// here; the user must edit and then bulk submit.
    /// </summary>
    private async Task SubmitCopyDialogAsync(bool status)
    {
        if (!status)
        {
            ShowCopyDialog = false;
            return;
        }

        try
        {
            DisableCopyDialogPrimaryBtn = true;
            CopyDialogPrimaryBtnText = "Copying...";
            // Rates are fetched for the selected year but the configured office, so the copy never
            // crosses offices.
            List<DtoForFeeRate>? existingBusRates = await BillingClient.GetBusStopsRateAsync(YearIdForCopy, ScomsConfig.OfficeId).ConfigureAwait(false);
            // A year counts as having rates only if at least one row has a positive RateId. For
            // example, RateIds [0, 0] are rejected, while [0, 7] are accepted.
            if (existingBusRates is null || !existingBusRates.Any() || existingBusRates.All(x => x.RateId <= 0))
            {
                ToastService!.ShowError("No bus stop rates found for the selected settings.");
                return;
            }

            // Assigning the list replaces the grid's rows and drops any unsaved edits already in
            // BusStopRates.
            BusStopRates = existingBusRates;
            // Zeroing RateId on every copied row also makes DisableCopyBtn return false, so the
            // copy button stays enabled until the rows are saved.
            BusStopRates?.ForEach(x => x.RateId = 0);
            ShowCopyDialog = false;
            ToastService!.ShowSuccess("Bus stop rates copied successfully. Please update the rates and submit.");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            DisableCopyDialogPrimaryBtn = false;
            CopyDialogPrimaryBtnText = "Copy";
        }
    }

    /// <summary>
    /// Disables the button only when the list exists and at least one row has RateId &gt; 0. A null
    /// list gives null == false, which is false, and an empty list makes All true, so both leave
    /// the button enabled.
    /// </summary>
    private bool DisableCopyBtn()
    {
        bool disableCopyBtn = BusStopRates?.All(x => x.RateId <= 0) == false;
        return disableCopyBtn;
    }

    #endregion Methods

    #region Export Fuctions

    /// <summary>
    /// Export uses what the grid currently shows: the headings of its visible columns and its
    /// visible rows, which reflect any search and sort.
    /// </summary>
    private (List<string>? columns, List<object>? data) PrepareExportData()
    {
        List<string> columns = BusStopRateGrid?.GetVisibleColumns()!.Select(x => x.Heading)!.ToList()!;
        List<object> data = BusStopRateGrid?.GetVisibleData()!;
        return (columns, data);
    }

    public async Task ExportToPdfAsync()
    {
        (List<string> columns, List<object> data) = PrepareExportData();
        // The title appends the SYear of the user's year. If no year matches, the null
        // concatenates as an empty string, leaving the title ending in "year ".
        await ExportService!.ExportToPdfAsync(columns, data, null, "Bus stop rates for the year " + Years?.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear)?.SYear).ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync()
    {
        (List<string> columns, List<object> data) = PrepareExportData();
        await ExportService!.ExportToExcelAsync(columns, data, "BusStopRates", null, "Bus stop rates for the year " + Years?.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear)?.SYear).ConfigureAwait(false);
    }

    /// <summary>
    /// The button is disabled only when the grid exists and its sorted data is empty. A null grid
    /// or null data yields false, which leaves it enabled.
    /// </summary>
    public bool DisableExportBtn()
    {
        bool disableExportBtn = BusStopRateGrid?.SortedDataSource?.Any() == false;
        return disableExportBtn;
    }

    #endregion

    #region Layout

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals because the Blazor diff matches frames by them. A
        // new element needs an unused number rather than a renumbering of existing ones.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 flex-wrap align-items-center");

        // The static buttons call the methods here directly. The copy button is disabled by
        // DisableCopyBtn, so it is greyed out once the year already has saved rates.
        if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(7);
            builder.AddComponentParameter(8, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(9, "Title", "Refresh Bus Stop Rates");
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshBusStopsRateAsync));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(12, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(14);
            builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(16, "Title", "Submit Bus Stop Rates");
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBulkUpdateConfirmation));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(19, "<i class=\"fa fa-floppy-disk\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(21);
            builder.AddComponentParameter(22, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(23, "Title", "Submit Bus Stop Rates");
            builder.AddComponentParameter(24, "IsDisabled", DisableCopyBtn());
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCopyButtonClicked));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(27, "<i class=\"fa fa-clipboard\"></i>")));
            builder.CloseComponent();
        }
        else
        {
            // A null sub-menu yields no buttons. Inside the loop the same sequence numbers repeat,
            // which is valid because they belong to one source location.
            foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(28);
                builder.AddComponentParameter(29, "Title", action?.Title);
                builder.AddComponentParameter(30, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(31, "ButtonClass", action?.ButtonClass);
                // Each button's lambda captures its own loop variable and passes this component
                // together with the action's Function name to ActionService.
                builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(33, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(34, "ChildContent", (RenderFragment)(icon =>
                {
                    icon.OpenElement(35, "i");
                    icon.AddAttribute(36, "class", action?.Icon);
                    icon.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        builder.AddMarkupContent(37, "<div class=\"mx-auto\"></div>");

        builder.OpenComponent<ScomsTextBox>(38);
        builder.AddComponentParameter(39, "Width", "200px");
        builder.AddComponentParameter(40, "Placeholder", "Search");
        // Each keystroke goes directly to the grid's Search, while ValueChanged below keeps
        // SearchText in step so that a refresh can clear the box.
        builder.AddComponentParameter(41, "OnInput", EventCallback.Factory.Create<string>(this, searchValue => BusStopRateGrid!.Search(searchValue)));
        builder.AddComponentParameter(42, "Value", SearchText);
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While loading, the spinner replaces the grid entirely. The grid is then rebuilt, and the
        // reference capture assigns the new instance.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(44);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForFeeRate>>(45);
            builder.AddComponentParameter(46, "DataSource", (IEnumerable<DtoForFeeRate>?)BusStopRates);
            builder.AddComponentParameter(47, "MaxHeight", MaxHeight);
            builder.AddComponentParameter(48, "EnableSorting", true);
            builder.AddAttribute(49, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(50);
                grid.AddAttribute(51, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(52);
                    columns.AddComponentParameter(53, "Field", "AccountName");
                    columns.AddComponentParameter(54, "Heading", "Bus Stop");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(56);
                    columns.AddComponentParameter(57, "Field", "Rate");
                    columns.AddComponentParameter(58, "Heading", "Rate");
                    // The template receives the row as an object and casts it back to
                    // DtoForFeeRate so that the numeric box can read and write its Rate.
                    columns.AddAttribute(59, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        DtoForFeeRate? feeRate = context as DtoForFeeRate;
                        cell.OpenComponent<ScomsNumericTextBox<decimal>>(60);
                        cell.AddComponentParameter(61, "Value", feeRate!.Rate);
                        // Writing into the row object changes BusStopRates in memory only; nothing
                        // is persisted until the bulk submit.
                        cell.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => feeRate.Rate = value));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(64);
                    columns.AddComponentParameter(65, "Field", "Period");
                    columns.AddComponentParameter(66, "Heading", "Period");
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // The capture callback runs after the grid is created, which is why BusStopRateGrid
            // can be null during the first render.
            builder.AddComponentReferenceCapture(67, gridReference => BusStopRateGrid = (ScomsGridView<DtoForFeeRate>)gridReference);
            builder.CloseComponent();
        }

        // OnClose passes a bool that the handler treats as confirm (true) or cancel (false), and
        // the dialog's visibility follows ShowBulkUpdateConfirmationDialog.
        builder.OpenComponent<ScomsDialog>(68);
        builder.AddComponentParameter(69, "ShowDialog", ShowBulkUpdateConfirmationDialog);
        builder.AddComponentParameter(70, "PrimaryButtonText", BulkUpdateConfirmationDialogPrimaryBtnText);
        builder.AddComponentParameter(71, "DisablePrimaryButton", DisableBulkUpdateConfirmationDialogPrimaryBtn);
        builder.AddComponentParameter(72, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBulkUpdateConfirmationDialogAsync));
        builder.AddAttribute(73, "Title", (RenderFragment)(title => title.AddContent(74, "Confirmation")));
        builder.AddAttribute(75, "ChildContent", (RenderFragment)(body => body.AddMarkupContent(76, "<p>Are you sure you want to update all the bus stops with the new rate?</p>")));
        builder.CloseComponent();

        // The copy dialog is laid out as a panel. Its primary button text and disabled state are
        // switched by SubmitCopyDialogAsync while the fetch runs.
        builder.OpenComponent<ScomsDialog>(78);
        builder.AddComponentParameter(79, "ShowDialog", ShowCopyDialog);
        builder.AddComponentParameter(80, "ShowAsPanel", true);
        builder.AddComponentParameter(81, "Width", "300px");
        builder.AddComponentParameter(82, "DisablePrimaryButton", DisableCopyDialogPrimaryBtn);
        builder.AddComponentParameter(83, "PrimaryButtonText", CopyDialogPrimaryBtnText);
        builder.AddComponentParameter(84, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitCopyDialogAsync));
        builder.AddAttribute(85, "Title", (RenderFragment)(title => title.AddContent(86, "Copy From")));
        builder.AddAttribute(87, "ChildContent", (RenderFragment)(body =>
        {
            body.OpenComponent<ScomsDropdownList<short, DtoForYear>>(88);
            body.AddComponentParameter(89, "FloatingLabel", true);
            body.AddComponentParameter(90, "Label", "Year");
            body.AddComponentParameter(91, "EnableFilter", true);
            // The dropdown stores each year's AyearId and displays its SYear, and the selection is
            // written back to YearIdForCopy for the copy fetch.
            body.AddComponentParameter(92, "GetItemValue", new Func<DtoForYear, short>(item => item.AyearId));
            body.AddComponentParameter(93, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
            body.AddComponentParameter(94, "Placeholder", "Year");
            body.AddComponentParameter(95, "DataSource", (IEnumerable<DtoForYear>?)Years);
            body.AddComponentParameter(96, "SelectedValue", YearIdForCopy);
            body.AddComponentParameter(97, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => YearIdForCopy = value));
            body.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion
}
