/*
 * Blazor code-behind for a dialog that creates a new issue report or edits an existing one. On
 * init it picks create or edit mode from IssueId, loads the report or starts a blank one, reads
 * the stored organization login info, and fills in a preset issue type and a default priority. The
 * first render that has the title box focuses it once. When the dialog reports a confirm, the
 * description is taken from the rich editor, the report is validated, stamped with the current
 * user from the stored login and sent to the client, and OnClose is raised.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Ticket.Components;

public partial class TicketFormComponent : ComponentBase
{
    [Inject]
    public required ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public required IToastService ToastService { get; set; }
    [Inject]
    public required IIssueReportClient IssueReportClient { get; set; }
    [Inject]
    public required CYRODEX.Client.Interface.Auth.IAuthService AuthService { get; set; }

    [Parameter]
    public string? IssueId { get; set; }
    [Parameter]
    public EventCallback<bool> OnClose { get; set; }
    /// <summary>
    /// Used for pre-setting the issue type.
    /// </summary>
    [Parameter]
    public Guid TenantIssueType { get; set; } = Guid.Empty;
    [Parameter]
    public bool DisableIssueDropdown { get; set; }

    //Properties
    public ScomsRichEditor? RichEditor { get; set; }
    public DtoForIssueReport? IssueReport { get; set; }
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public string? DialogTitle { get; set; }
    public string? TicketCreationPrimaryBtnText { get; set; }
    public bool DisableTicketCreationDialogPrimaryBtn { get; set; }
    public bool ShowSpinner { get; set; }

    //Refs
    public ScomsTextBox? TitleTextBox { get; set; }
    /// <summary>
    /// Keeps the title box focus to a single call across later renders.
    /// </summary>
    private bool titleFocused;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // A null, empty or whitespace IssueId means create mode. The same test picks the
            // button text on the next line.
            DialogTitle = string.IsNullOrWhiteSpace(IssueId) ? "Create Ticket" : "Edit Ticket";
            TicketCreationPrimaryBtnText = string.IsNullOrWhiteSpace(IssueId) ? "Create" : "Update";

            // ConfigureAwait(false) means later code may resume outside the renderer's context,
            // which is why the finally block uses InvokeAsync(StateHasChanged).
            IssueReport = string.IsNullOrWhiteSpace(IssueId) ? new() : await IssueReportClient.GetIssueReportAsync(IssueId).ConfigureAwait(false);
            // If nothing is stored under this key, AuthResponse may stay null and the reporter
            // fields set at save become null, with the name being just " ".
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // initializing issue type if explicitly provided
            if (TenantIssueType != Guid.Empty && string.IsNullOrWhiteSpace(IssueId))
            {
                IssueReport.TenantIssueType = TenantIssueType;
            }
            // A priority of zero or below counts as unset and becomes Medium, so in practice
            // validation rarely trips its own priority check.
            if (IssueReport.IssuePriority <= 0)
            {
                IssueReport.IssuePriority = IssuePriority.Medium;
            }
        }
        catch (HttpRequestException hex)
        {
            // On a failed load IssueReport can stay null; the errors are shown as toasts instead
            // of being thrown.
            HandleException.HttpRequestException(hex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            await InvokeAsync(StateHasChanged);
        }
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The title box is there once a render after the load has run, which need not be the one asked for above.
        if (!titleFocused && TitleTextBox != null)
        {
            titleFocused = true;
            await TitleTextBox.FocusAsync().ConfigureAwait(false);
        }
    }
    /// <summary>
    /// A false status means the dialog was dismissed: OnClose is raised with false and nothing is
    /// saved.
    /// </summary>
    private async Task HandleTicketCreationDialogAsync(bool status)
    {
        if (!status)
        {
            await OnClose.InvokeAsync(status).ConfigureAwait(false);
            return;
        }
        try
        {
            DisableTicketCreationDialogPrimaryBtn = true;
            // From here on the mode follows IssueReport.Id, not IssueId.
            TicketCreationPrimaryBtnText = string.IsNullOrWhiteSpace(IssueReport?.Id) ? "Adding..." : "Updating...";
            // Must come before validation, which checks the description read here.
            IssueReport!.IssueDescription = await RichEditor!.GetHTML().ConfigureAwait(false);

            if (!ValidateTicketCreation())
            {
                DisableTicketCreationDialogPrimaryBtn = false;
                TicketCreationPrimaryBtnText = string.IsNullOrWhiteSpace(IssueReport?.Id) ? "Create" : "Update";
                return;
            }

            // Set on every save, so an edit replaces the reporter with the current user.
            IssueReport!.IssueReporter = new()
            {
                Id = AuthResponse?.UserId,
                Name = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}",
                Email = AuthResponse?.EmailAddress
            };
            IssueReport!.LastUpdateBy = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}";
            IssueReport!.ReportTo = IssueReportTo.SCOMS;
            // call for creation
            Response response = await IssueReportClient.CreateIssueAsync(IssueReport).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                // On failure the dialog stays open, and the finally block re-enables the button.
                return;
            }
            // success message
            ToastService.ShowSuccess(string.IsNullOrWhiteSpace(IssueReport?.Id) ? "Ticket created successfully" : "Ticket updated successfully");
            // OnClose gets true only after a successful save.
            await InvokeAsync(() => OnClose.InvokeAsync(status));

        }
        catch (HttpRequestException hex)
        {
            HandleException.HttpRequestException(hex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableTicketCreationDialogPrimaryBtn = false;
            TicketCreationPrimaryBtnText = string.IsNullOrWhiteSpace(IssueReport?.Id) ? "Create" : "Update";
        }
    }

    /// <summary>
    /// Checks run in order; the first failure shows one toast and returns false.
    /// </summary>
    private bool ValidateTicketCreation()
    {
        if (string.IsNullOrWhiteSpace(IssueReport?.IssueTitle))
        {
            ToastService.ShowError("Please enter issue title");
            return false;
        }
        else if (string.IsNullOrWhiteSpace(IssueReport?.IssueDescription) || IssueReport?.IssueDescription == "<p><br></p>")
        {
            ToastService.ShowError("Please enter issue description");
            return false;
        }
        else if (IssueReport?.IssuePriority <= 0)
        {
            ToastService.ShowError("Please select issue priority");
            return false;
        }
        else if (IssueReport?.TenantIssueType == null || IssueReport?.TenantIssueType == Guid.Empty)
        {
            ToastService.ShowError("Please select issue type");
            return false;
        }

        return true;
    }
}
