/*
 * Shows an SMS compose dialog with the target phone numbers, a multiline message box and a static
 * guide to message lengths, and sends the message through ISmsService when the dialog's primary
 * button is pressed. ScomsDialog reports both of its buttons through one bool callback.
 * SubmitSmsAsync routes that value: false is passed on to the parent's OnClose, and true sends the
 * message. While a send runs, DisablePrimaryBtn and PrimaryBtnText change the button,
 * BuildRenderTree reads them on the next render, and a finally block resets them whatever the
 * outcome. The textbox writes Message back through ValueChanged, and its component reference is
 * captured into MessageRef so the box can take the initial focus.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Utilities.Components.SmsPortal
{
	public class SmsEntryComponent: ComponentBase
    {
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public ISmsService SmsService { get; set; }

        [Parameter]
        public string? Title { get; set; }
        [Parameter]
        public EventCallback<bool> OnClose { get; set; }
        [Parameter]
        public List<string> PhoneNumbers { get; set; } = new List<string>();
        [Parameter]
        public string? Message { get; set; }
        /// <summary>
        /// Shown on the dialog's primary button and switched to "Sending..." during a send.
        /// </summary>
        public string? PrimaryBtnText { get; set; } = "Send";
        public bool DisablePrimaryBtn { get; set; } = false;
        /// <summary>
        /// Optional content rendered above the phone number card in the dialog body.
        /// </summary>
        public RenderFragment? Template { get; set; }
        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is null until the first render
        /// has run.
        /// </summary>
        public ScomsTextBox MessageRef { get; set; }
        #region Lifecycle
        protected override async Task OnInitializedAsync()
        {
            // The awaited delay lets the first render run and capture MessageRef before FocusAsync
            // is called on it.
            await Task.Delay(30).ConfigureAwait(false);
		    await MessageRef.FocusAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// True when there are no phone numbers, when the message is empty or whitespace, or while
        /// a send is running; e.g. two numbers with the message "Hi" give false, so the button is
        /// enabled.
        /// </summary>
        private bool DisableSubmitBtn() => (!(PhoneNumbers?.Count <= 0) && !string.IsNullOrWhiteSpace(Message)) is false || DisablePrimaryBtn;
        #endregion
        #region Methods.ButtonClick
        /// <summary>
        /// Receives the dialog's button result, where false means close without sending.
        /// </summary>
        private async Task SubmitSmsAsync(bool status)
        {
            if (status is false)
            {
                await OnClose.InvokeAsync(false).ConfigureAwait(false);
                return;
            }
           
            try
            {
                // The handler is an EventCallback bound to this component, so Blazor re-renders
                // after the synchronous part ends and the disabled "Sending..." button shows while
                // the service call is awaited.
                DisablePrimaryBtn = true;
                PrimaryBtnText = "Sending...";
                // Message is not blank here, because DisableSubmitBtn keeps the primary button
                // disabled otherwise.
                var response = await SmsService.SendSmsAsync(PhoneNumbers, Message!).ConfigureAwait(false);
                if (response.Error)
                {
                    // On an error response the dialog stays open, so the user can edit the message
                    // and try again.
                    ToastService.ShowError(response.Message);
                    return;
                }
                else
                {
                    ToastService.ShowSuccess(response.Message);
                    // After ConfigureAwait(false) the continuation may run off the renderer's
                    // context, so the parent callback is dispatched through InvokeAsync.
                    await InvokeAsync(() => OnClose.InvokeAsync(true)).ConfigureAwait(false);
                    return;
                }
            }
            catch (HttpRequestException httpException)
            {
                HandleException.HttpRequestException(httpException, ToastService);
                return;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
                return;
            }
            finally
            {
                // Runs after success, error response and exception alike, so the button is enabled
                // again for another attempt.
                DisablePrimaryBtn = false;
                PrimaryBtnText = "Send";
            }
        }
        #endregion
        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", true);
            // Both dialog buttons arrive here as one bool, which SubmitSmsAsync handles.
            builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(SubmitSmsAsync)));
            builder.AddComponentParameter(3, "ShowAsPanel", true);
            builder.AddComponentParameter(4, "Width", "400px");
            builder.AddComponentParameter(5, "PrimaryButtonText", PrimaryBtnText);
            // If either value is true, sending is disabled; DisableSubmitBtn already includes
            // DisablePrimaryBtn.
            builder.AddComponentParameter(6, "DisablePrimaryButton", DisablePrimaryBtn || DisableSubmitBtn());
            builder.AddAttribute(7, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(8, Title)));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(10, "div");
                contentBuilder.AddContent(11, Template);
                contentBuilder.OpenElement(13, "div");

                contentBuilder.OpenElement(14, "div");
                contentBuilder.AddAttribute(15, "class", "card mb-1");
                contentBuilder.OpenElement(16, "div");
                contentBuilder.AddAttribute(17, "class", "card-body p-1");
                contentBuilder.AddMarkupContent(18, "<p><strong>Phone Number(s)</strong></p>");
                // The loop reuses sequence numbers 19 and 20 for every number, which is how Blazor
                // expects repeated content to be written.
                foreach (var phoneNumber in PhoneNumbers)
                {
                    contentBuilder.OpenElement(19, "p");
                    contentBuilder.AddContent(20, phoneNumber);
                    contentBuilder.CloseElement();
                }
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();

                contentBuilder.OpenElement(22, "div");
                contentBuilder.AddAttribute(23, "class", "mb-1");
                contentBuilder.OpenComponent<ScomsTextBox>(24);
                contentBuilder.AddComponentParameter(25, "FloatingLabel", true);
                contentBuilder.AddComponentParameter(26, "Label", "Message");
                contentBuilder.AddComponentParameter(27, "Placeholder", "Message");
                contentBuilder.AddComponentParameter(28, "Multiline", true);
                contentBuilder.AddComponentParameter(29, "MultilineRow", "7");
                contentBuilder.AddComponentParameter(30, "Value", Message);
                // Two-way binding: each change in the textbox updates Message, which
                // DisableSubmitBtn and SubmitSmsAsync both read.
                contentBuilder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => Message = value)));
                contentBuilder.AddComponentReferenceCapture(32, reference => MessageRef = (ScomsTextBox)reference);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();

                // Fixed guidance text; nothing here counts the typed message or the number of
                // parts it needs.
                contentBuilder.AddMarkupContent(34,
                    "<div class=\"d-flex flex-column gap-1\">" +
                    "<div class=\"p-1\" style=\"border:1px solid gray; background-color: lightyellow;\"><h6 class=\"mb-1\">Nepali Characters:</h6>" +
                    "<p>70 Characters - 1 Message</p>" +
                    "<p>134 Characters - 2 Messages</p>" +
                    "<p>201 Characters - 3 Messages</p>" +
                    "<p>268 Characters - 4 Messages</p>" +
                    "<p>325 Characters - 5 Messages</p>" +
                    "<p>402 Characters - 6 Messages</p></div>" +
                    "<div class=\"p-1\" style=\"border:1px solid gray; background-color: lightyellow;\"><h6 class=\"mb-1\">English Characters:</h6>" +
                    "<p>160 Characters - 1 Message</p>" +
                    "<p>306 Characters - 2 Messages</p>" +
                    "<p>459 Characters - 3 Messages</p>" +
                    "<p>612 Characters - 4 Messages</p>" +
                    "<p>765 Characters - 5 Messages</p>" +
                    "<p>918 Characters - 6 Messages</p></div>" +
                    "</div>");

                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        #endregion
    }
}
