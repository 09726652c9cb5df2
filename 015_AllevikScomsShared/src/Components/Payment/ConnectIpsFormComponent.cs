/*
 * Renders a form that posts a set of hidden payment fields to the configured ConnectIps login URL,
 * along with a submit button. A caller passes a PaymentRequestDto to
 * NavigateToPaymentGatewayAsync. That method re-renders so the inputs carry the new values, then
 * asks the JavaScript function submitPaymentForm to submit the form found by Id. A submit through
 * the button raises SubmitPaymentFormAsync so the parent can react.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Button;
using CYRODEX.Shared.Payment.ConnectIps;

namespace Allevik.Scoms.Shared.Components.Payment
{
    public class ConnectIpsFormComponent : ComponentBase
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Parameter]
        public EventCallback SubmitPaymentFormAsync { get; set; }
        /// <summary>
        /// A new Guid for each instance unless the parent sets one. It serves as both the form's id
        /// and the key handed to JavaScript.
        /// </summary>
        [Parameter] public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Starts as an empty request, so every field renders with its default value until
        /// NavigateToPaymentGatewayAsync assigns one.
        /// </summary>
        private PaymentRequestDto PaymentRequest { get; set; } = new PaymentRequestDto();

        private async Task OnSubmitPaymentFormAsync()
        {
            await SubmitPaymentFormAsync.InvokeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The order matters. The request is stored first, and the re-render is marshalled through
        /// InvokeAsync because this may be called off the renderer's context. The 100 ms pause
        /// gives the updated values time to reach the browser, so the script does not submit the
        /// old ones.
        /// </summary>
        public async Task NavigateToPaymentGatewayAsync(PaymentRequestDto paymentRequest)
        {
            PaymentRequest = paymentRequest;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            await Task.Delay(100).ConfigureAwait(false);
            await JsRuntime.InvokeVoidAsync("submitPaymentForm", Id).ConfigureAwait(false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "form");
            builder.AddAttribute(1, "id", Id);
            // The post goes to ScomsConfig.ConnectIpsLoginUrl and opens in the same window.
            builder.AddAttribute(2, "action", ScomsConfig.ConnectIpsLoginUrl);
            builder.AddAttribute(3, "method", "post");
            builder.AddAttribute(4, "target", "_self");
            builder.AddAttribute(5, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, OnSubmitPaymentFormAsync));

            builder.OpenElement(6, "div");
            // The d-none wrapper keeps the payment inputs out of sight even though they are text
            // inputs. Their names are the keys the posted form sends.
            builder.AddAttribute(7, "class", "d-none");
            AddHiddenField(builder, 8, "MERCHANTID", PaymentRequest.MerchantId, value => PaymentRequest.MerchantId = value);
            AddHiddenField(builder, 9, "APPID", PaymentRequest.AppId, value => PaymentRequest.AppId = value);
            AddHiddenField(builder, 10, "APPNAME", PaymentRequest.AppName, value => PaymentRequest.AppName = value);
            AddHiddenField(builder, 11, "TXNID", PaymentRequest.TxnId, value => PaymentRequest.TxnId = value);
            AddHiddenField(builder, 12, "TXNDATE", PaymentRequest.TxnDate, value => PaymentRequest.TxnDate = value);
            AddHiddenField(builder, 13, "TXNCRNCY", PaymentRequest.TxnCrncy, value => PaymentRequest.TxnCrncy = value);
            AddHiddenField(builder, 14, "TXNAMT", PaymentRequest.TxnAmt, value => PaymentRequest.TxnAmt = value);
            AddHiddenField(builder, 15, "REFERENCEID", PaymentRequest.ReferenceId, value => PaymentRequest.ReferenceId = value);
            AddHiddenField(builder, 16, "REMARKS", PaymentRequest.Remarks, value => PaymentRequest.Remarks = value);
            AddHiddenField(builder, 17, "PARTICULARS", PaymentRequest.Particulars, value => PaymentRequest.Particulars = value);
            AddHiddenField(builder, 18, "TOKEN", PaymentRequest.Token, value => PaymentRequest.Token = value);
            builder.CloseElement();

            // A ScomsButton with the Submit type triggers the form's submit and, through it, the
            // onsubmit handler.
            builder.OpenComponent<ScomsButton>(19);
            builder.AddComponentParameter(20, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(22, "<i class=\"fa fa-mobile-alt\"></i> Pay Online")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Each field is formatted with BindConverter.FormatValue, and its change event is bound
        /// back through setValue. SetUpdatesAttributeName marks value as updated by the browser,
        /// which keeps the rendered value in step with edits. The name is used as the element id as
        /// well.
        /// </summary>
        private void AddHiddenField<T>(RenderTreeBuilder builder, int sequence, string name, T value, Action<T> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "name", name);
            builder.AddAttribute(3, "id", name);
            builder.AddAttribute(4, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseRegion();
        }

    }
}
