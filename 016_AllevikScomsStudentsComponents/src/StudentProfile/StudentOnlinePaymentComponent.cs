/*
 * Renders the online payment entry point for a student: a Pay Online button, a loading spinner,
 * and a confirmation dialog where the amount is entered and submitted. The button appears only
 * when the stored organisation profile has all three gateway settings. Clicking it calls
 * OpenPaymentConfirmation, which opens the dialog and presets PaymentAmount. The dialog footer
 * hosts the payment form component. Its submit callback is SubmitPaymentAsync, and its instance is
 * captured into PaymentFormRef so that method can redirect to the gateway. ShowPaymentSpinner and
 * ShowPaymentConfirmationDialog, both set in the code-behind, decide what shows on each render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Payment;
using Allevik.Scoms.Shared.Components.Spinner;
namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentOnlinePaymentComponent : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // AuthResponse is loaded asynchronously, so it is null on any render before local
            // storage answers, and the button stays hidden. It also stays hidden if any one of the
            // app id, merchant id or app name is null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(
                  AuthResponse?.TenantOfficesProfile?.PgAppId) &&
                !string.IsNullOrWhiteSpace(
                  AuthResponse?.TenantOfficesProfile?.PgMerchantId) &&
                !string.IsNullOrWhiteSpace(
                  AuthResponse?.TenantOfficesProfile?.PgAppName))
                {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.Button.ScomsButton>(0);
            __builder.AddComponentParameter(1, "Title", "Pay Online");
            // The click goes to OpenPaymentConfirmation, which sets the dialog flag and the
            // default amount before the dialog renders.
            __builder.AddComponentParameter(2, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenPaymentConfirmation)));
            __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(4, "<i class=\"fa fa-qrcode\"></i> Pay Online\n    ");
            }
            ));
            __builder.CloseComponent();
                }

            // SubmitPaymentAsync sets this flag for the whole submit, so the spinner covers both
            // the transaction call and the redirect.
            if (ShowPaymentSpinner)
            {
                __builder.OpenComponent<ScomsSpinner>(5);
                __builder.AddComponentParameter(6, "Centered", true);
                __builder.AddComponentParameter(7, "Label", "Loading...");
                __builder.CloseComponent();
            }

            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.Dialog.ScomsDialog>(8);
            __builder.AddComponentParameter(9, "Width", "400px");
            // The dialog only receives ShowDialog one way, so the flag has to be reset here when
            // the dialog closes itself. Otherwise the next Pay Online click would set a value that
            // is already true and would not reopen it.
            __builder.AddComponentParameter(10, "OnClose", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, () => ShowPaymentConfirmationDialog = false)));
            __builder.AddComponentParameter(11, "ShowDialog", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ShowPaymentConfirmationDialog));
            __builder.AddAttribute(12, "Title", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(13, "Confirmation");
            }
            ));
            __builder.AddAttribute(14, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(15, "div");
                // Zero and negative balances both count as nothing due. This matches
                // OpenPaymentConfirmation, which presets the amount to 0 in that case and uses the
                // advance-payment remark.
                if (Balance <= 0)
                {
                    __builder2.AddMarkupContent(16, "<div class=\"alert alert-info mb-1 p-2\"><h6 class=\"mb-1\"><strong>No due amount found for the student. Do you want to make an advance\n                            payment?</strong></h6>\n                    <p>If yes, then please enter the amount below.</p></div>");
                }
                else
                {
                    __builder2.AddMarkupContent(17, "<div class=\"alert alert-info mb-1 p-2\"><h6 class=\"mb-1\"><strong>Do you want to make a payment for the student?</strong></h6>\n                    <p>If yes, then please enter the amount below.</p></div>\n                ");
                    __builder2.OpenElement(18, "p");
                    __builder2.AddContent(19, "Dues Amount: ");
                    __builder2.OpenElement(20, "strong");
                    // The balance is shown with default double formatting, for example 1500 or
                    // 1500.5, with no currency symbol.
                    __builder2.AddContent(21, Balance);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }

                __builder2.OpenElement(22, "div");
                __builder2.OpenComponent<global::Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<double>>(23);
                __builder2.AddComponentParameter(24, "Label", "Paying Amount");
                __builder2.AddComponentParameter(25, "EnableRequiredSymbol", true);
                __builder2.AddComponentParameter(26, "SelectNumbersOnInitialization", true);
                __builder2.AddComponentParameter(27, "Placeholder", "Paying Amount");
                __builder2.AddComponentParameter(28, "Value", PaymentAmount);
                // This is two-way binding: each edit writes back into PaymentAmount.
                // SubmitPaymentAsync then reads the edited value, not the preset balance.
                __builder2.AddComponentParameter(29, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<double>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => PaymentAmount = __value, PaymentAmount)));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(30, "FooterTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(31, "div");
                __builder2.AddAttribute(32, "class", "d-flex align-items-center justify-content-end flex-grow-1 gap-1");
                // The form component is given SubmitPaymentAsync as its submit action, so the
                // transaction is only registered when the user submits from inside the dialog.
                __builder2.OpenComponent<global::Allevik.Scoms.Shared.Components.Payment.ConnectIpsFormComponent>(33);
                __builder2.AddComponentParameter(34, "SubmitPaymentFormAsync", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, SubmitPaymentAsync)));
                // PaymentFormRef is assigned only once this footer has rendered, meaning once the
                // dialog content exists. SubmitPaymentAsync depends on that to call
                // NavigateToPaymentGatewayAsync.
                __builder2.AddComponentReferenceCapture(35, (__value) => {
              PaymentFormRef = (global::Allevik.Scoms.Shared.Components.Payment.ConnectIpsFormComponent)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(36, "\n\n            ");
                __builder2.OpenComponent<global::Allevik.Scoms.Shared.Components.Button.ScomsButton>(37);
                __builder2.AddComponentParameter(38, "ButtonClass", "btn-danger");
                __builder2.AddComponentParameter(39, "EnableTooltip", false);
                // Cancel only clears the dialog flag. PaymentAmount and RemarksForPayment keep
                // their values until the next OpenPaymentConfirmation overwrites them.
                __builder2.AddComponentParameter(40, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ShowPaymentConfirmationDialog = false)));
                __builder2.AddAttribute(41, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(42, "\n                Cancel\n            ");
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
