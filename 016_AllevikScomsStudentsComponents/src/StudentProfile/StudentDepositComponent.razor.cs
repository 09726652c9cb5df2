/*
 * Shows one student's deposit ledger and lets staff record new deposits or returns against it. On
 * initialization it reads the organisation auth info from local storage and loads the student's
 * transactions through StudentDepositClient. BuildRenderTree then draws an action-button and
 * search header, followed by a spinner, a paged list on mobile devices, or a grid elsewhere, plus
 * a side panel for entering one transaction. Opening the panel fills Deposit and the
 * TransactionDate string. Submitting converts that Nepali date back to an English date, saves
 * through the client, and on success reloads the ledger.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms.StudentTransaction;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.UI.Components.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile;
/// <summary>
/// Data, actions and auth state such as SubMenu, ActionService, LocalStorageService, AuthResponse
/// and ScomsConfig are used here but not declared in this class.
/// </summary>
public class StudentDepositComponent(): DynamicMenuComponent
{
    #region Injections

    [Inject]
    public IStudentDepositClient StudentDepositClient { get; set; }

    [Inject]
    public ITransactionClient TransactionClient { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    #endregion

    #region Parameters

    [Parameter]
    public int StudentId { get; set; }

    /// <summary>
    /// When true, the card header with action buttons and the search box is left out; the choice
    /// between list and grid rests separately on ScomsConfig.IsMobileDevice.
    /// </summary>
    [Parameter]
    public bool ForMobile { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Passed to the grid as both Height and MaxHeight, so the grid keeps one fixed height.
    /// </summary>
    [Parameter]
    public string Height { get; set; } = "472px";
    /// <summary>
    /// Number of deposit cards per page in the mobile list view.
    /// </summary>
    [Parameter]
    public int ListViewPageSize{ get; set; } = 3;
    /// <summary>
    /// Ledger rows from the last successful load; they stay null until that load finishes, and a
    /// failed load keeps the previous value.
    /// </summary>
    IEnumerable<DtoForStudentDeposit> Deposits { get; set; } = null!;

    /// <summary>
    /// Record being edited in the entry panel; it is replaced each time OpenEntryPanelAsync runs,
    /// and the panel's inputs write straight into it.
    /// </summary>
    DtoForStudentDeposit Deposit { get; set; } = null!;

    /// <summary>
    /// Set by the reference capture only when the desktop grid renders, so it stays null in the
    /// mobile list view and while the spinner shows.
    /// </summary>
    ScomsGridView<DtoForStudentDeposit> DepositsGridView { get; set; } = null!;

    /// <summary>
    /// Nepali-calendar date text bound to the date picker; it is parsed back to an English DateTime
    /// only at submit.
    /// </summary>
    string TransactionDate { get; set; } = null!;

    /// <summary>
    /// used to show dataview spinner/skeleton
    /// </summary>
    bool ShowSpinner { get; set; }

    /// <summary>
    /// used to show entry panel
    /// </summary>
    bool ShowEntryPanel { get; set; }

    /// <summary>
    /// used to disable panel primary button
    /// </summary>
    bool DisableEntryPanelPrimaryBtn { get; set; } = false;

    /// <summary>
    /// used to set panel primary button text
    /// </summary>
    string EntryPanelPrimaryBtnText { get; set; } = null!;

    /// <summary>
    /// used to set panel title
    /// </summary>
    string EntryPanelTitle { get; set; } = null!;

    /// <summary>
    /// used to show entry panel spinner
    /// </summary>
    bool ShowEntryPanelSpinner { get; set; }

    /// <summary>
    /// Chooses which amount the panel edits: true binds DrAmount (return), false binds CrAmount
    /// (deposit).
    /// </summary>
    bool IsReturnPanel {get;set;}

    #endregion

    #region Override Methods

    /// <summary>
    /// The spinner goes on before the base initialization, so the first render shows the skeleton;
    /// RefreshDepositsAsync also turns it off and re-renders.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            // AuthResponse must be loaded here because SubmitDepositAsync later reads StaffId from
            // it to fill CreatedBy and UpdatedBy.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            await RefreshDepositsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures get the shared HTTP handling; any other exception is shown as a toast
            // carrying its message.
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

    /// <summary>
    /// Sequence numbers are fixed per source position, as the render tree diff requires, so the
    /// loop body reuses numbers 8 to 16 for each button.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!ForMobile)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header py-1 px-2");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex gap-1 flex-wrap align-items-center");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mt-auto");
            // A null SubMenu gives an empty list, so the header then renders with no action
            // buttons.
            foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "Title", action.Title);
                builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                // The foreach variable is new on each pass, so each button's click sends its own
                // action's Function to ActionService.
                builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                // ActionService decides each button's disabled state from the action's Method,
                // re-evaluated on every render.
                builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(15, "i");
                    iconBuilder.AddAttribute(16, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // An empty auto-margin div pushes the search box to the right edge of the header.
            builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "mt-auto");
            builder.OpenElement(20, "div");
            builder.OpenComponent<ScomsTextBox>(21);
            builder.AddComponentParameter(22, "Placeholder", "Search");
            // Search text goes straight to the grid; the null-conditional skips it when no grid
            // exists, for example on mobile devices or while loading.
            builder.AddComponentParameter(23, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(text => DepositsGridView?.Search(text))));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Only one of spinner, list or grid is rendered, in that order of priority.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(24);
            builder.CloseComponent();
        }
        else if (ScomsConfig.IsMobileDevice)
        {
            // The mobile view shows each transaction as a card, paged by ListViewPageSize.
            builder.OpenComponent<ScomsListViewComponent<DtoForStudentDeposit>>(25);
            builder.AddComponentParameter(26, "DividerWidth", "94%");
            builder.AddComponentParameter(27, "DataSource", Deposits);
            builder.AddComponentParameter(28, "EnablePagination", true);
            builder.AddComponentParameter(29, "PageSize", ListViewPageSize);
            builder.AddComponentParameter(30, "CssClass", "mt-1");
            builder.AddComponentParameter(31, "Style", "background-color: whitesmoke");
            builder.AddAttribute(32, "Template", (RenderFragment<DtoForStudentDeposit>)(item => itemBuilder =>
            {
                itemBuilder.OpenElement(33, "div");

                itemBuilder.OpenElement(34, "div");
                itemBuilder.OpenElement(35, "span");
                itemBuilder.AddAttribute(36, "class", "badge bg-primary");
                // TransactionDate is stored as an English DateTime and turned into a Nepali date
                // only for display.
                itemBuilder.AddContent(37, item.TransactionDate.ToNepaliDate());
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();

                itemBuilder.OpenElement(39, "p");
                itemBuilder.AddContent(40, "Deposit Amt: ");
                itemBuilder.OpenElement(41, "strong");
                itemBuilder.AddContent(42, item.CrAmount);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();

                itemBuilder.OpenElement(44, "p");
                itemBuilder.AddContent(45, "Return Amt: ");
                itemBuilder.OpenElement(46, "strong");
                itemBuilder.AddContent(47, item.DrAmount);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();

                itemBuilder.OpenElement(49, "p");
                itemBuilder.AddContent(50, "Notes: ");
                itemBuilder.AddContent(51, item?.Notes);
                itemBuilder.CloseElement();

                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            // The desktop grid lists Date, Dr. Amount, Cr. Amount, Balance and Notes; only the
            // date column has a template, which converts the date to Nepali.
            builder.OpenComponent<ScomsGridView<DtoForStudentDeposit>>(52);
            builder.AddComponentParameter(53, "DataSource", Deposits);
            builder.AddComponentParameter(54, "Height", Height);
            builder.AddComponentParameter(55, "MaxHeight", Height);
            builder.AddAttribute(56, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(57);
                gridBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(59);
                    columnsBuilder.AddComponentParameter(60, "Heading", "Date");
                    columnsBuilder.AddComponentParameter(61, "Field", "TransactionDate");
                    columnsBuilder.AddAttribute(62, "Template", (RenderFragment<object>)(row => cellBuilder =>
                    {
                        // The column template receives the row as object, so it is cast back to
                        // the deposit DTO.
                        var deposit = (DtoForStudentDeposit)row;
                        cellBuilder.OpenElement(63, "span");
                        cellBuilder.AddContent(64, deposit.TransactionDate.ToNepaliDate());
                        cellBuilder.CloseElement();
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(66);
                    columnsBuilder.AddComponentParameter(67, "Heading", "Dr. Amount");
                    columnsBuilder.AddComponentParameter(68, "Field", "DrAmount");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(70);
                    columnsBuilder.AddComponentParameter(71, "Heading", "Cr. Amount");
                    columnsBuilder.AddComponentParameter(72, "Field", "CrAmount");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(74);
                    columnsBuilder.AddComponentParameter(75, "Heading", "Balance");
                    columnsBuilder.AddComponentParameter(76, "Field", "Balance");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(78);
                    columnsBuilder.AddComponentParameter(79, "Heading", "Notes");
                    columnsBuilder.AddComponentParameter(80, "Field", "Notes");
                    columnsBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // This capture is the only place DepositsGridView is assigned; search, export and
            // DisableExportBtn all depend on it.
            builder.AddComponentReferenceCapture(81, grid => DepositsGridView = (ScomsGridView<DtoForStudentDeposit>)grid);
            builder.CloseComponent();
        }

        // The panel is always in the render tree; ShowEntryPanel toggles whether it is visible.
        builder.OpenComponent<ScomsDialog>(82);
        builder.AddComponentParameter(83, "ShowAsPanel", true);
        builder.AddComponentParameter(84, "Width", "300px");
        builder.AddComponentParameter(85, "ShowDialog", ShowEntryPanel);
        builder.AddComponentParameter(86, "PrimaryButtonText", EntryPanelPrimaryBtnText);
        // DisablePrimaryBtn is re-run on every render, so the Save button follows each edit to the
        // date, amount or notes.
        builder.AddComponentParameter(87, "DisablePrimaryButton", DisablePrimaryBtn());
        // The dialog reports its close through OnClose with a bool; SubmitDepositAsync saves only
        // when that bool is true.
        builder.AddComponentParameter(88, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitDepositAsync));
        builder.AddAttribute(89, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(90, EntryPanelTitle)));
        builder.AddAttribute(91, "ChildContent", (RenderFragment)(panelBuilder =>
        {
            panelBuilder.OpenElement(92, "div");
            // While the record is loading, a spinner replaces the form so the inputs never bind to
            // a half-set Deposit.
            if (ShowEntryPanelSpinner)
            {
                panelBuilder.OpenComponent<ScomsSpinner>(93);
                panelBuilder.CloseComponent();
            }
            else
            {
                panelBuilder.OpenElement(94, "div");
                panelBuilder.AddAttribute(95, "class", "mb-1");
                panelBuilder.AddMarkupContent(96, "<label class=\"scoms-label\">Transaction Date<span class=\"text-danger\">*</span></label>");
                panelBuilder.OpenComponent<DatePickerComponent>(97);
                panelBuilder.AddComponentParameter(98, "SelectedDate", TransactionDate);
                panelBuilder.AddComponentParameter(99, "OnSelect", EventCallback.Factory.Create<string>(this, TransactionDateChanged));
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();

                // Return mode edits DrAmount and deposit mode edits CrAmount; the notes field and
                // date picker are shared by both.
                if (IsReturnPanel)
                {
                    panelBuilder.OpenElement(100, "div");
                    panelBuilder.AddAttribute(101, "class", "mb-1");
                    panelBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(102);
                    panelBuilder.AddComponentParameter(103, "Label", "Return Amount");
                    panelBuilder.AddComponentParameter(104, "EnableRequiredSymbol", true);
                    panelBuilder.AddComponentParameter(105, "FloatingLabel", true);
                    panelBuilder.AddComponentParameter(106, "Placeholder", "Return Amount");
                    panelBuilder.AddComponentParameter(107, "Value", Deposit.DrAmount);
                    panelBuilder.AddComponentParameter(108, "ValueChanged", EventCallback.Factory.Create<decimal>(this, new Action<decimal>(amount => Deposit.DrAmount = amount)));
                    panelBuilder.CloseComponent();
                    panelBuilder.CloseElement();
                }
                else
                {
                    panelBuilder.OpenElement(109, "div");
                    panelBuilder.AddAttribute(110, "class", "mb-1");
                    panelBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(111);
                    panelBuilder.AddComponentParameter(112, "Label", "Deposit Amount");
                    panelBuilder.AddComponentParameter(113, "EnableRequiredSymbol", true);
                    panelBuilder.AddComponentParameter(114, "FloatingLabel", true);
                    panelBuilder.AddComponentParameter(115, "Placeholder", "Deposit Amount");
                    panelBuilder.AddComponentParameter(116, "Value", Deposit.CrAmount);
                    panelBuilder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<decimal>(this, new Action<decimal>(amount => Deposit.CrAmount = amount)));
                    panelBuilder.CloseComponent();
                    panelBuilder.CloseElement();
                }

                panelBuilder.OpenElement(118, "div");
                panelBuilder.OpenComponent<ScomsTextBox>(119);
                panelBuilder.AddComponentParameter(120, "Multiline", true);
                panelBuilder.AddComponentParameter(121, "MultilineRow", "3");
                panelBuilder.AddComponentParameter(122, "Placeholder", "Notes");
                panelBuilder.AddComponentParameter(123, "EnableRequiredSymbol", true);
                panelBuilder.AddComponentParameter(124, "Label", "Notes");
                panelBuilder.AddComponentParameter(125, "FloatingLabel", true);
                panelBuilder.AddComponentParameter(126, "Value", Deposit.Notes);
                panelBuilder.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(notes => Deposit.Notes = notes)));
                panelBuilder.CloseComponent();
                panelBuilder.CloseElement();
            }
            panelBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Methods
    /// <summary>
    /// Reloads the whole ledger from the server for StudentId and replaces Deposits.
    /// </summary>
    private async Task RefreshDepositsAsync()
    {
        try
        {
            ShowSpinner = true;
            Deposits = await StudentDepositClient.GetTransactionsAsync(StudentId).ConfigureAwait(false);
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
            // After ConfigureAwait(false) the code may not be on the renderer's context, so the
            // re-render is sent through InvokeAsync.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Opens the panel in deposit mode with a fresh DTO, so OpenEntryPanelAsync builds a new record
    /// dated now.
    /// </summary>
    private async Task AddDepositAsync()
    {
        IsReturnPanel = false;
        await OpenEntryPanelAsync(new DtoForStudentDeposit()).ConfigureAwait(false);
    }
    /// <summary>
    /// Same as AddDepositAsync but in return mode, so the panel asks for a return amount instead of
    /// a deposit amount.
    /// </summary>
    private async Task ReturnDepositAsync()
    {
        IsReturnPanel = true;
        await OpenEntryPanelAsync(new DtoForStudentDeposit()).ConfigureAwait(false);
    }

    /// <summary>
    /// The export uses the grid's current sorted rows and its export columns. DepositsGridView must
    /// already be captured; when it is null, the member access throws.
    /// </summary>
    private ExportDto<DtoForStudentDeposit> PrepareExportGridData()
    {
        ExportDto<DtoForStudentDeposit> exportData = new()
        {
            Data = DepositsGridView.SortedDataSource.ToList(),
            Columns = DepositsGridView.GetExportColumns(),
            Note = "Student Deposit Report",
            FileName = "StudentDepositReport"
        };

        return exportData;
    }

    private async Task ExportToPdfAsync()
    {
        ExportDto<DtoForStudentDeposit> exportData = PrepareExportGridData();
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        ExportDto<DtoForStudentDeposit> exportData = PrepareExportGridData();
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true when there is no grid, when its sorted source is null, or when that source is
    /// empty; exporting is possible only with at least one row.
    /// </summary>
    private bool DisableExportBtn()
    {
        return !(DepositsGridView?.SortedDataSource is not null && DepositsGridView.SortedDataSource.Any());
    }

    /// <summary>
    /// Shows the panel at once with its spinner, then loads or builds the record. Every exception
    /// here closes the panel again after a toast.
    /// </summary>
    private async Task OpenEntryPanelAsync(DtoForStudentDeposit studentDeposit)
    {
        try
        {
            ShowEntryPanel = true;
            ShowEntryPanelSpinner = true;
            DisableEntryPanelPrimaryBtn = false;
            EntryPanelPrimaryBtnText = "Save";
            // An Id above zero means an existing record, which is fetched again from the server
            // and shown with an update title.
            EntryPanelTitle = studentDeposit.Id > 0 ? "Update Student Deposit" : "Add Student Deposit";

            if (studentDeposit.Id > 0)
            {
                Deposit = await StudentDepositClient.GetTransactionAsync(studentDeposit.Id).ConfigureAwait(false);
            }
            else
            {
                // A new record starts with this student's key and the current local time as its
                // date.
                Deposit = new() { StudentId = StudentId, TransactionDate = DateTime.Now };
            }

            //Set TransactionDate
            TransactionDate = Deposit.TransactionDate.ToNepaliDate().ToString();
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
            ShowEntryPanel=false;
        }
        finally
        {
            // The spinner is cleared in every case, so the form, or a closed panel after an error,
            // becomes visible on the next render.
            ShowEntryPanelSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Handles the dialog closing. A false status hides the panel with no save, while true
    /// validates nothing further and submits Deposit as it stands.
    /// </summary>
    private async Task SubmitDepositAsync(bool status)
    {
        if (!status)
        {
            ShowEntryPanel = false;
            return;
        }

        try
        {
            // The button is disabled and relabelled so a second click cannot start another save
            // while one is running.
            DisableEntryPanelPrimaryBtn = true;
            EntryPanelPrimaryBtnText = "Saving...";

            #region Prepare Data
            // If AuthResponse, EmployeeInfo or StaffId is null, .Value throws
            // InvalidOperationException, which the general catch turns into an error toast without
            // saving.
            Deposit.CreatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value.ToString();
            Deposit.UpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value.ToString();
            // Parses the picker's Nepali date text back into the English DateTime the server
            // expects; text that does not parse throws, and the catch handles it.
            Deposit.TransactionDate = NepaliDate.Parse(TransactionDate).EnglishDate;
            #endregion

            Response response;

            // Same rule as OpenEntryPanelAsync: an Id above zero is updated, any other value is
            // added as new.
            if (Deposit.Id > 0)
                response = await StudentDepositClient.UpdateTransactionAsync(Deposit).ConfigureAwait(false);
            else
                response = await StudentDepositClient.AddTransactionAsync(Deposit).ConfigureAwait(false);

            // On a failed response the panel stays open with the user's input, so they can correct
            // it and save again; the finally block restores the button.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Student Deposit Saved Successfully");
            ShowEntryPanel = false;

            // The reload also calls StateHasChanged, which renders the closed panel along with the
            // new ledger rows.
            await RefreshDepositsAsync().ConfigureAwait(false);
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
            // Runs on every path, including the early return after a failed response, so the
            // button never stays stuck on the saving label.
            DisableEntryPanelPrimaryBtn = false;
            EntryPanelPrimaryBtnText = "Save";
        }
    }

    /// <summary>
    /// Only stores the picked text; conversion and validation of the date happen at submit.
    /// </summary>
    private void TransactionDateChanged(string date)
    {
        TransactionDate = date;
    }

    private bool DisablePrimaryBtn()
    {
        // Save is enabled only when no save or load is running, a date is present, the notes are
        // not blank, and either amount is positive. For example, notes "cash" with DrAmount 500
        // and CrAmount 0 enable Save, but whitespace-only notes or both amounts at 0 keep it
        // disabled.
        return !(!DisableEntryPanelPrimaryBtn && !ShowEntryPanelSpinner && !string.IsNullOrWhiteSpace(TransactionDate) && !string.IsNullOrWhiteSpace(Deposit?.Notes) && (Deposit?.CrAmount > 0 || Deposit?.DrAmount > 0));
    }

    #endregion
}
