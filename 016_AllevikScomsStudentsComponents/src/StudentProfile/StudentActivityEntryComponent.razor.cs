/*
 * Loads or starts a student note (an activity) and saves it through the activity client. On
 * initialization it reads the stored organisation auth info from local storage. It then either
 * fetches the existing activity by ActivityId or builds a new one for StudentId. When the dialog
 * reports a result, a false status only closes through OnClose. A true status pulls the HTML from
 * the rich editor, validates it, stamps audit fields and submits, closing only on success.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentActivityEntryComponent : ComponentBase
{
    [Inject]
    public IExportService ExportService { get; set; } = default!;
    [Inject]
    public IActivityClient ActivityClient { get; set; } = default!;
    [Inject]
    public IToastService ToastService { get; set; } = default!;
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Parameter]
    public int StudentId { get; set; } = 0;

    [Parameter]
    public int ActivityId { get; set; } = 0;

    [Parameter]
    public EventCallback<bool> OnClose { get; set; }

    [Parameter]
    public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;

    /// <summary>
    /// When true, each save sets DisableParentView to false, overriding the true default given to
    /// new notes.
    /// </summary>
    [Parameter]
    public bool ForAttendance { get; set; } = false;

    public DtosForOrgnAuthResponse? AuthResponse { get; set; } = default!;
    public DtoForActivities Activity { get; set; } = default!;
    public bool ShowSpinner { get; set; } = false;
    public bool DisableActivityFormDialogPrimaryBtn { get; set; } = false;

    public string ActivityFormDialogPrimaryBtnText { get; set; } = string.Empty;
    public string ActivityTitle { get; set; } = string.Empty;
    public ScomsRichEditor RichEditor { get; set; } = default!;
    /// <summary>
    /// Copied onto the activity's OfficeId and YearId on every save.
    /// </summary>
    public short OfficeId { get; set; } = 0;
    public short YearId { get; set; } = 0;
    public List<string>? ErrorMessage { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            DisableActivityFormDialogPrimaryBtn = false;
            // A positive ActivityId selects edit mode: ActivityId 15 gives "Update"/"Update Note"
            // and a fetch, while 0 gives "Add"/"Add Note" and a fresh DTO.
            ActivityFormDialogPrimaryBtnText = ActivityId > 0 ? "Update" : "Add";
            ActivityTitle = ActivityId > 0 ? "Update Note" : "Add Note";
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            Activity = ActivityId > 0 ? await ActivityClient.ActivityAsync(ActivityId) : new DtoForActivities { StudentID = StudentId,Heading = "Note",DisableParentView=true };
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
            // Runs whether loading succeeded or failed, so the spinner always clears and the
            // component re-renders.
            ShowSpinner = false;
            await InvokeAsync(StateHasChanged);
        }
    }
    private async Task HandleActivityFormDialogAsync(bool status)
    {
        // A false status means cancel: the parent is told false without validating or saving
        // anything.
        if (!status)
        {
            await InvokeAsync(() => OnClose.InvokeAsync(status));
            return;
        }
        try
        {
            DisableActivityFormDialogPrimaryBtn = true;
            ActivityFormDialogPrimaryBtnText = Activity.ActivityID > 0 ? "Updating..." : "Adding...";
            // Descriptions must be filled from the editor before validation, because
            // ValidateActivityForm checks Activity.Descriptions.
            Activity.Descriptions = await RichEditor.GetHTML();
            var errors = ValidateActivityForm();
            if (errors is not null && errors.Any())
            {
                // Only the first validation message is shown.
                ToastService.ShowError(errors.FirstOrDefault());
                DisableActivityFormDialogPrimaryBtn = true;
                ActivityFormDialogPrimaryBtnText = Activity.ActivityID > 0 ? "Update" : "Add";
                return;
            }
            Activity.YearId = YearId;
            Activity.OfficeId = OfficeId;
            Activity.WUpdatedBy = AuthResponse?.UserId;
            Activity.UpdatedDateTime = DateTime.UtcNow;
            if (ForAttendance)
            {
                Activity.DisableParentView = false;
            }
            // Creation stamps are set only for a new record (ActivityID 0 or less), so updates
            // keep their original creation fields.
            if (Activity.ActivityID <= 0)
            {
                Activity.CreatedDateTime = DateTime.UtcNow;
                Activity.WCreatedBy = AuthResponse?.UserId;
                Activity.CreatedBy = AuthResponse?.UserId;
            }
            // If AuthResponse is null, both names concatenate as empty and SubmittedBy becomes a
            // single space.
            Activity.SubmittedBy = AuthResponse?.FirstName + " " + AuthResponse?.LastName;
            var response = await ActivityClient.SubmitActivityAsync(Activity);
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess(
                    Activity.ActivityID > 0 ? "Activity updated successfully." : "Activity saved successfully."
                );
                // The dialog closes with true only after a successful submit; on failure it stays
                // open with the error toast.
                await InvokeAsync(() => OnClose.InvokeAsync(status));
            }
            else
            {
                ToastService.ShowError(response.Message);
            }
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
            // Runs on every path, including the early return after a validation error, so the
            // button is re-enabled and its label restored.
            DisableActivityFormDialogPrimaryBtn = false;
            ActivityFormDialogPrimaryBtnText = Activity.ActivityID > 0 ? "Update" : "Add";
        }
    }
    private List<string>? ValidateActivityForm()
    {
        // A new list each call keeps errors from accumulating across attempts; an empty list means
        // the form is valid.
        ErrorMessage = new();
        // The editor's empty-paragraph markup counts as no remarks, just like null or whitespace.
        if (string.IsNullOrWhiteSpace(Activity.Descriptions) || Activity.Descriptions.Equals("<p><br></p>"))
        {
            ErrorMessage.Add("Remarks is required.");
        }
        return ErrorMessage;
    }
}
