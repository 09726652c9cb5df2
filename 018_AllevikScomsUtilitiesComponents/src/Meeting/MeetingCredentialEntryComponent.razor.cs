/*
 * A Blazor component that loads one staff member's meeting credential when it starts and shows it
 * in a dialog with an invite-link text box and an instruction image. It saves the credential when
 * the dialog's primary button is chosen. The dialog reports both of its buttons through one bool
 * callback: false closes through OnClose at once, while true stamps StaffId on the credential,
 * submits it and closes only when the service reports success. Clicking the image hands its
 * address to the parent through NavigateTo if one is bound, and otherwise opens it in a new
 * browser tab. Errors from loading or saving are shown as toasts and are not rethrown.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Meeting;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Interface.Meeting;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Utilities.Components.Meeting
{
    public class MeetingCredentialEntryComponent : ComponentBase
    {
        [Inject]
        private JsInteropService JsInteropService { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public IMeetingService MeetingService { get; set; }
        [Parameter]
        public int StaffId { get; set; }
        [Parameter]
        public EventCallback<bool> OnClose { get; set; }
        [Parameter]
        public EventCallback<string> NavigateTo { get; set; }  

        /// <summary>
        /// Holds the credential being edited. The text box writes InviteLink straight into it, so a
        /// save submits whatever was last typed.
        /// </summary>
        private DtoForMeetingCredential MeetingCredential { get; set; }
        private string DialogTitle { get; set; }
        private string PrimaryButtonText { get; set; }
        private bool DeletePrimaryBtn { get; set; }
        protected async override Task OnInitializedAsync()
        {
            try
            {
                this.DialogTitle = "Meeting Credential";                
                this.DeletePrimaryBtn = false;
                this.PrimaryButtonText = "Save";
                // Assigned before the await so that a render during the load, or after a failed
                // load, finds a non-null object, because BuildRenderTree reads
                // MeetingCredential.InviteLink without a null check.
                MeetingCredential = new DtoForMeetingCredential();
                var res = await MeetingService.GetMeetingCredentialByStaffIdAsync(StaffId).ConfigureAwait(false);
                // A null result means no credential is stored yet, so an empty one is edited
                // instead.
                MeetingCredential = res ?? new DtoForMeetingCredential();                
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
        }
        private async Task SubmitMeetingCredentialAsync(bool status)
        {
            // A false value closes without saving and is passed on to the parent unchanged.
            if (!status)
            {
                await InvokeAsync(() => OnClose.InvokeAsync(status)).ConfigureAwait(false);
                return;
            }
            try
            {
                // The finally block restores both the flag and the label whether the save
                // succeeds, is refused or throws.
                this.DeletePrimaryBtn = true;
                this.PrimaryButtonText = "Saving";
                this.MeetingCredential.StaffId = StaffId;
                var response = await MeetingService.SubmitMeetingCredentialAsync(MeetingCredential).ConfigureAwait(false);
                // When IsSuccess is false, no message is shown and the dialog stays open with the
                // user's input still in place.
                if (response.IsSuccess)
                {
                    await InvokeAsync(() => OnClose.InvokeAsync(status)).ConfigureAwait(false);
                    ToastService.ShowSuccess("Meeting Credential Submitted");
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                this.DeletePrimaryBtn = false;
                this.PrimaryButtonText = "Save";
            }
        }
        private bool DisablePrimaryButton()
        {
            // The button stays disabled until the link has non-whitespace text. For example, "   "
            // keeps it disabled.
            return String.IsNullOrWhiteSpace(MeetingCredential?.InviteLink);
        }
        private async Task NavigateToInstructionAsync(string imageUrl)
        {
            // HasDelegate is true only when the parent bound a handler to NavigateTo.
            if (NavigateTo.HasDelegate)
            {
                await NavigateTo.InvokeAsync(imageUrl).ConfigureAwait(false);
            }
            else
            {
                await JsInteropService.RedirectToNewTab(imageUrl).ConfigureAwait(false);
            }
        }
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed literals so the renderer can match elements between
            // renders. They must stay unique and increasing within each builder.
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "PrimaryButtonText", PrimaryButtonText);
            builder.AddComponentParameter(2, "ShowHeaderIcon", false);
            builder.AddComponentParameter(3, "SecondaryButtonText", "Cancel");
            builder.AddComponentParameter(4, "DisablePrimaryButton", DisablePrimaryButton());
            builder.AddComponentParameter(5, "Width", "800px");
            builder.AddComponentParameter(6, "ShowDialog", true);
            // The callback is created with this component as receiver, so this component
            // re-renders after a save and shows the restored button label.
            builder.AddComponentParameter(7, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitMeetingCredentialAsync));
            builder.AddAttribute(8, "Title", (RenderFragment)(title =>
            {
                title.AddContent(9, DialogTitle);
            }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(11, "div");
                content.AddAttribute(12, "class", "mb-3");
                content.OpenComponent<ScomsTextBox>(13);
                content.AddComponentParameter(14, "FloatingLabel", true);
                content.AddComponentParameter(15, "Label", "Invite Link");
                content.AddComponentParameter(16, "Placeholder", "Enter invitation link");
                content.AddComponentParameter(17, "Value", MeetingCredential.InviteLink);
                // Each value change updates the model and re-renders, so DisablePrimaryButton is
                // evaluated again against the new text.
                content.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
                {
                    MeetingCredential.InviteLink = value;
                }));
                content.CloseComponent();
                content.CloseElement();
                content.OpenElement(20, "div");
                content.AddAttribute(21, "style", "width: 100%; height: auto; overflow: hidden;");
                // A click anywhere in the wrapper div, not only on the image itself, opens the
                // same image address.
                content.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToInstructionAsync("https://erp.example/zoomMeetInstruction.jpg")));
                content.AddMarkupContent(23, "<img src=\"https://erp.example/zoomMeetInstruction.jpg\" alt=\"Zoom Meeting Instruction\" style=\"width: 100%; height: 100%; object-fit: cover;\">");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
