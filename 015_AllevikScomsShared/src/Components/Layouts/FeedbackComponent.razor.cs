/*
 * Runs a two-step feedback flow. A first dialog collects a rating, issue-type toggles, application
 * ids and rich-editor text. A confirmation dialog then fills in the remaining fields of the
 * DtoForFeedback, sends it through FeedbackClient and reports the outcome with a toast.
 * OpenFeedbackDialog must run first, because it creates the Feedback object and the lists that the
 * later handlers write to.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Feedback;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.MultiSelectDropDown;
using Allevik.Scoms.Shared.Components.RichEditor;

namespace Allevik.Scoms.Shared.Components.Layouts;

public partial class FeedbackComponent
{
    [Inject] private IFeedbackClient FeedbackClient { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
    public DtoForFeedback Feedback { get; set; }
    public bool ShowFeedbackDialog { get; set; }
    public bool ShowFeedbackConfirmationDialog { get; set; }
    public bool DisableFeedbackConfirmationDialogPrimaryBtn { get; set; }
    public string FeedbackConfirmationDialogPrimaryBtnText { get; set; }
    public List<TenantIssueType> IssueTypesList { get; set; }
    public ScomsRichEditor? FeedbackRichEditor { get; set; }
    public List<Guid> ApplicationIds { get; set; } = new();
    public bool DisableFeedbackDialogPrimaryBtn { get; set; }

    private void OpenFeedbackDialog()
    {
        Feedback = new DtoForFeedback();
        IssueTypesList = new List<TenantIssueType>();
        // The submit button stays disabled until UpdateRatings receives a positive rating.
        DisableFeedbackDialogPrimaryBtn = true;
        ShowFeedbackDialog = true;
        // Clearing affects whichever list instance is current, and the previous
        // Feedback.FeedbackFor may still hold that same list.
        ApplicationIds?.Clear();
    }

    private async Task HandleFeedbackDialogAsync(bool status)
    {
        if (!status)
        {
            ShowFeedbackDialog = false;
            return;
        }

        ShowFeedbackDialog = false;
        // The ! assumes the editor reference is assigned by the time the user confirms. A null
        // value throws here.
        Feedback.Feedback = await FeedbackRichEditor!.GetHTML().ConfigureAwait(false);
        OpenFeedbackConfirmationDialog();
    }

    private void OpenFeedbackConfirmationDialog()
    {
        FeedbackConfirmationDialogPrimaryBtnText = "Yes";
        DisableFeedbackConfirmationDialogPrimaryBtn = false;
        ShowFeedbackConfirmationDialog = true;
    }

    private async Task HandleFeedbackConfirmationDialog(bool status)
    {
        if (!status)
        {
            // Declining goes back to editing instead of closing. Feedback keeps its rating and
            // text.
            ShowFeedbackConfirmationDialog = false;
            ShowFeedbackDialog = true;
            return;
        }

        try
        {
            // The button is disabled and relabelled before the await, so it shows the pending
            // state while the send runs.
            DisableFeedbackConfirmationDialogPrimaryBtn = true;
            FeedbackConfirmationDialogPrimaryBtnText = "Submitting...";
            Feedback.Product = ProductList.Office;
            Feedback.CreatedOn = DateTime.UtcNow;
            // This stores the list reference, not a copy.
            Feedback.FeedbackFor = ApplicationIds;
            Feedback.SubmitTo = IssueReportTo.Allevik;
            // The send is awaited, so a failure inside it reaches this catch and the
            // success toast shows only when it completes.
            await FeedbackClient.SendFeedbackAsync(Feedback);
            ToastService.ShowSuccess("Feedback submitted successfully");
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Both dialogs close whether the send succeeded or threw.
            ShowFeedbackDialog = false;
            ShowFeedbackConfirmationDialog = false;
        }
    }

    private void UpdateRatings(int rate)
    {
        // Only positive values enable the button. A later 0 is stored, but the button stays
        // enabled.
        if (rate > 0)
        {
            DisableFeedbackDialogPrimaryBtn = false;
        }

        Feedback.Rating = rate;
    }

    private void IssueTypeSelected(TenantIssueType issueType)
    {
        // Clicking a type toggles it: a selected type is removed and an unselected one is added.
        if (IssueTypesList.Contains(issueType))
        {
            IssueTypesList.Remove(issueType);
        }
        else
            IssueTypesList.Add(issueType);
    }

    private string GetIssueTypeButtonClass(TenantIssueType issueType)
    {
        // A selected type yields "issue_btn issue_btn_active"; an unselected one yields "issue_btn
        // " with a trailing space.
        return "issue_btn " + (IssueTypesList.Contains(issueType) ? "issue_btn_active" : "");
    }

    private void OnApplicationSelectionChanged(IEnumerable<Guid> applicationIds)
    {
        // ToList snapshots the sequence into a new list, replacing the current one.
        ApplicationIds = applicationIds.ToList();
    }
}
