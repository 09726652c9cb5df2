/*
 * Builds the fee-receive form for the student profile transaction view by writing the Blazor
 * render tree by hand, and holds the amounts and selections the form shows. While
 * FeeReceiveSpinner is set, only a spinner is drawn. Otherwise a single column of numeric boxes, a
 * payment-account dropdown, a remarks box and, when not editing, the payer fields are drawn. Most
 * amount boxes are read-only mirrors of properties set by other methods of the component. Edits to
 * the discount and the amount are routed to the component's handler methods, and the remarks and
 * payer text are written straight into TransactionProcessing.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Documentation;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {
        /// <summary>
        /// Items offered by the Payment Account dropdown, each shown by its Name; the render passes
        /// this list as is.
        /// </summary>
        public List<DtoForFeeReceivedAccount> FeeReceivedAccounts { get; set; }
        /// <summary>
        /// Shown read-only as Balance; it must be above zero for the Remaining Balance row to
        /// appear.
        /// </summary>
        public decimal DueAmount { get; set; }
        /// <summary>
        /// While true, the form renders only the spinner and returns, so none of the inputs or
        /// captured references below are produced in that pass.
        /// </summary>
        public bool FeeReceiveSpinner { get; set; } = false;
        /// <summary>
        /// Shown read-only as Paid Amount; it is subtracted from NetAmount to give the Remaining
        /// Balance.
        /// </summary>
        public decimal TotalPaidAmount { get; set; } = 0.00M;
        /// <summary>
        /// Shown read-only as Net Amount; this form never edits it directly.
        /// </summary>
        public decimal NetAmount { get; set; }
        /// <summary>
        /// The only editable amount besides FeeReceiveAmount; its box is bound two-way and also
        /// raises the discount and remarks handlers.
        /// </summary>
        public decimal FeeReceiveDiscountAmount { get; set; }
        /// <summary>
        /// Shown only when ShowReturnAmountTextBox is true, and it also gates Remaining Balance,
        /// which is hidden once TenderAmount exceeds TotalPaidAmount.
        /// </summary>
        public decimal TenderAmount { get; set; } = decimal.Zero;
        public decimal ReturnAmount { get; set; } = decimal.Zero;
        /// <summary>
        /// Shown read-only only when ShowAdvanceAmountTextBox is true.
        /// </summary>
        public decimal AdvanceAmount { get; set; } = decimal.Zero;
        /// <summary>
        /// Value of the editable Amount box; committed changes also go to OnFeeReceiveAmountInput.
        /// </summary>
        public decimal FeeReceiveAmount { get; set; }
        /// <summary>
        /// Set by reference capture during render, so it stays unassigned until a render runs with
        /// the spinner off.
        /// </summary>
        public ScomsDropdownList<DtoForFeeReceivedAccount, DtoForFeeReceivedAccount> FeeReceiveAccountDropdown { get; set; }
        /// <summary>
        /// Selected payer type; any value other than Payer.Others makes the Payer text box
        /// read-only.
        /// </summary>
        public Payer Payer { get; set; }
        public ScomsTextBox FeeReceiveRemarksTextBox { get; set; }
        /// <summary>
        /// When true, the payer type dropdown and payer text box are left out of the form entirely.
        /// </summary>
        public bool IsFeeReceiveEdit { get; set; }

        /// <summary>
        /// Each Open call is matched by a Close in the same branch, and each sequence number is a
        /// fixed literal. This lets Blazor's diff match frames across renders even when the
        /// conditional rows below appear or disappear.
        /// </summary>
        private void RenderFeeReceiveForm(RenderTreeBuilder builder)
        {
            // Early return keeps the spinner as the whole output; the outer div opened below is
            // never started, so nothing is left unclosed.
            if (FeeReceiveSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(532);
                builder.CloseComponent();
                return;
            }

            // Outer wrapper for every row; it is closed at the end of the method.
            builder.OpenElement(533, "div");

            builder.OpenElement(534, "div");
            builder.AddAttribute(535, "class", "mb-1");
            // Balance is read-only, but the Value/ValueChanged pair still keeps DueAmount in step
            // if the child reports a change.
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(536);
            builder.AddComponentParameter(537, "ReadOnly", true);
            builder.AddComponentParameter(538, "FloatingLabel", true);
            builder.AddComponentParameter(539, "Label", "Balance");
            builder.AddComponentParameter(540, "Placeholder", "Balance");
            builder.AddComponentParameter(541, "Value", DueAmount);
            builder.AddComponentParameter(542, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => DueAmount = value));
            builder.CloseComponent();
            builder.CloseElement();
            // Whitespace text between rows, kept so the spacing matches the surrounding markup.
            builder.AddMarkupContent(543, "\n                ");

            builder.OpenElement(544, "div");
            builder.AddAttribute(545, "class", "mb-1");
            // OnInput goes to HandleFeeReceiveDiscountAmountChangeAsync and OnChanged goes to
            // GenerateRemarks. The Value/ValueChanged pair writes the typed number into
            // FeeReceiveDiscountAmount.
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(546);
            builder.AddComponentParameter(547, "FloatingLabel", true);
            builder.AddComponentParameter(548, "Label", "Discount");
            builder.AddComponentParameter(549, "OnInput", EventCallback.Factory.Create<decimal>(this, HandleFeeReceiveDiscountAmountChangeAsync));
            builder.AddComponentParameter(550, "OnChanged", EventCallback.Factory.Create<decimal>(this, GenerateRemarks));
            builder.AddComponentParameter(551, "Placeholder", "Discount");
            builder.AddComponentParameter(552, "Value", FeeReceiveDiscountAmount);
            builder.AddComponentParameter(553, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => FeeReceiveDiscountAmount = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(554, "\n                ");

            builder.OpenElement(555, "div");
            builder.AddAttribute(556, "class", "mb-1");
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(557);
            builder.AddComponentParameter(558, "FloatingLabel", true);
            builder.AddComponentParameter(559, "Label", "Net Amount");
            builder.AddComponentParameter(560, "ReadOnly", true);
            builder.AddComponentParameter(561, "Placeholder", "Net Amount");
            builder.AddComponentParameter(562, "Value", NetAmount);
            builder.AddComponentParameter(563, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => NetAmount = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Uses the same flag as the Return Amount row further down, so Tender Amount and
            // Return Amount appear or hide together.
            if (ShowReturnAmountTextBox)
            {
                builder.OpenElement(564, "div");
                builder.AddAttribute(565, "class", "mb-1");
                builder.OpenComponent<ScomsNumericTextBox<decimal>>(566);
                builder.AddComponentParameter(567, "FloatingLabel", true);
                builder.AddComponentParameter(568, "Label", "Tender Amount");
                builder.AddComponentParameter(569, "ReadOnly", true);
                builder.AddComponentParameter(570, "Placeholder", "Tender Amount");
                builder.AddComponentParameter(571, "Value", TenderAmount);
                builder.AddComponentParameter(572, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => TenderAmount = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(573, "div");
            builder.AddAttribute(574, "class", "mb-1");
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(575);
            builder.AddComponentParameter(576, "FloatingLabel", true);
            builder.AddComponentParameter(577, "Label", "Paid Amount");
            builder.AddComponentParameter(578, "ReadOnly", true);
            builder.AddComponentParameter(579, "Placeholder", "Paid Amount");
            builder.AddComponentParameter(580, "Value", TotalPaidAmount);
            builder.AddComponentParameter(581, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => TotalPaidAmount = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Remaining Balance needs a positive balance, a positive paid amount, and a tender no
            // larger than the paid amount. For example, DueAmount 500, NetAmount 450,
            // TotalPaidAmount 300 and TenderAmount 300 show 150. With TenderAmount 350 the row is
            // hidden.
            if (DueAmount > decimal.Zero && TotalPaidAmount > decimal.Zero && TenderAmount <= TotalPaidAmount)
            {
                builder.OpenElement(582, "div");
                builder.AddAttribute(583, "class", "mb-1");
                builder.OpenComponent<ScomsNumericTextBox<decimal>>(584);
                // The value is computed during each render and has no ValueChanged, so nothing is
                // stored back.
                builder.AddComponentParameter(585, "Value", NetAmount - TotalPaidAmount);
                builder.AddComponentParameter(586, "FloatingLabel", true);
                builder.AddComponentParameter(587, "Label", "Remaining Balance");
                builder.AddComponentParameter(588, "ReadOnly", true);
                builder.AddComponentParameter(589, "Placeholder", "Remaining Balance");
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Advance row, independent of the tender and return rows.
            if (ShowAdvanceAmountTextBox)
            {
                builder.OpenElement(590, "div");
                builder.AddAttribute(591, "class", "mb-1");
                builder.OpenComponent<ScomsNumericTextBox<decimal>>(592);
                builder.AddComponentParameter(593, "FloatingLabel", true);
                builder.AddComponentParameter(594, "Label", "Advance Amount");
                builder.AddComponentParameter(595, "ReadOnly", true);
                builder.AddComponentParameter(596, "Placeholder", "Advance Amount");
                builder.AddComponentParameter(597, "Value", AdvanceAmount);
                builder.AddComponentParameter(598, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => AdvanceAmount = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Second use of ShowReturnAmountTextBox, placed after Paid Amount and Advance so the
            // return shows below them.
            if (ShowReturnAmountTextBox)
            {
                builder.OpenElement(599, "div");
                builder.AddAttribute(600, "class", "mb-1");
                builder.OpenComponent<ScomsNumericTextBox<decimal>>(601);
                builder.AddComponentParameter(602, "FloatingLabel", true);
                builder.AddComponentParameter(603, "Label", "Return Amount");
                builder.AddComponentParameter(604, "ReadOnly", true);
                builder.AddComponentParameter(605, "Placeholder", "Return Amount");
                builder.AddComponentParameter(606, "Value", ReturnAmount);
                builder.AddComponentParameter(607, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ReturnAmount = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(608, "div");
            builder.AddAttribute(609, "class", "mb-1");
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(610);
            // Asks the box to select its number when first shown, so the amount can be typed over
            // at once.
            builder.AddComponentParameter(611, "SelectNumbersOnInitialization", true);
            builder.AddComponentParameter(612, "FloatingLabel", true);
            builder.AddComponentParameter(613, "Label", "Amount");
            // Only OnChanged is wired here, so OnFeeReceiveAmountInput runs on a committed change,
            // while ValueChanged keeps FeeReceiveAmount current.
            builder.AddComponentParameter(614, "OnChanged", EventCallback.Factory.Create<decimal>(this, OnFeeReceiveAmountInput));
            builder.AddComponentParameter(615, "Value", FeeReceiveAmount);
            builder.AddComponentParameter(616, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => FeeReceiveAmount = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(617, "\n                ");

            builder.OpenElement(618, "div");
            builder.AddAttribute(619, "class", "mb-1");
            builder.OpenComponent<ScomsDropdownList<DtoForFeeReceivedAccount, DtoForFeeReceivedAccount>>(620);
            builder.AddComponentParameter(621, "FloatingLabel", true);
            builder.AddComponentParameter(622, "Label", "Payment Account");
            // The cast matches the dropdown's DataSource parameter type.
            builder.AddComponentParameter(623, "DataSource", (IEnumerable<DtoForFeeReceivedAccount>)FeeReceivedAccounts);
            builder.AddComponentParameter(624, "GetItemText", new Func<DtoForFeeReceivedAccount, string>(item => item.Name));
            // The item is its own value, so SelectedFeeReceiveAccount holds the whole account
            // object rather than a key.
            builder.AddComponentParameter(625, "GetItemValue", new Func<DtoForFeeReceivedAccount, DtoForFeeReceivedAccount>(item => item));
            builder.AddComponentParameter(626, "EnableFilter", true);
            builder.AddComponentParameter(627, "SelectedValue", SelectedFeeReceiveAccount);
            builder.AddComponentParameter(628, "SelectedValueChanged", EventCallback.Factory.Create<DtoForFeeReceivedAccount>(this, value => SelectedFeeReceiveAccount = value));
            // The captured dropdown instance is stored so other methods can reach the component
            // after it renders.
            builder.AddComponentReferenceCapture(629, value => FeeReceiveAccountDropdown = (ScomsDropdownList<DtoForFeeReceivedAccount, DtoForFeeReceivedAccount>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(630, "\n                ");

            builder.OpenElement(631, "div");
            builder.AddAttribute(632, "class", "mb-1");
            builder.OpenComponent<ScomsTextBox>(633);
            builder.AddComponentParameter(634, "FloatingLabel", true);
            builder.AddComponentParameter(635, "Placeholder", "Remarks");
            builder.AddComponentParameter(636, "Label", "Remarks");
            // Remarks are kept on TransactionProcessing, not in a field here, so any code that
            // sets TransactionProcessing.Remarks is shown in this box on the next render.
            builder.AddComponentParameter(637, "Value", TransactionProcessing.Remarks);
            builder.AddComponentParameter(638, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TransactionProcessing.Remarks = value));
            // Captures the remarks box instance for use outside this render method.
            builder.AddComponentReferenceCapture(639, value => FeeReceiveRemarksTextBox = (ScomsTextBox)value);
            builder.CloseComponent();
            builder.CloseElement();

            // In edit mode the payer fields are skipped; their sequence numbers are simply absent
            // from the tree.
            if (!IsFeeReceiveEdit)
            {
                builder.OpenElement(640, "div");
                builder.AddAttribute(641, "class", "mb-1");
                builder.OpenComponent<ScomsDropdownList<Payer, string>>(642);
                builder.AddComponentParameter(643, "EnableFilter", true);
                builder.AddComponentParameter(644, "Label", "Payer Type");
                builder.AddComponentParameter(645, "FloatingLabel", true);
                builder.AddComponentParameter(646, "EnableRequiredSymbol", true);
                builder.AddComponentParameter(647, "SelectedValue", Payer);
                // A payer type change goes to PayerChangedForFeeReceive instead of a plain setter,
                // so the side effects of a change live in that handler.
                builder.AddComponentParameter(648, "SelectedValueChanged", EventCallback.Factory.Create<Payer>(this, PayerChangedForFeeReceive));
                // The list is the enum's names as strings. GetItemValue parses each name back to
                // Payer, and GetItemText shows EnumHelper.GetDescription of the parsed value. For
                // example, the name "Others" becomes Payer.Others.
                builder.AddComponentParameter(649, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(Payer)));
                builder.AddComponentParameter(650, "GetItemValue", new Func<string, Payer>(item => Enum.Parse<Payer>(item)));
                builder.AddComponentParameter(651, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<Payer>(item))));
                builder.AddComponentParameter(652, "Placeholder", "Payer Type");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(653, "\n                    ");

                builder.OpenElement(654, "div");
                builder.AddAttribute(655, "class", "mb-1");
                builder.OpenComponent<ScomsTextBox>(656);
                // Editable only when Others is the selected payer type; any other type leaves the
                // box read-only.
                builder.AddComponentParameter(657, "ReadOnly", Payer != Payer.Others);
                builder.AddComponentParameter(658, "FloatingLabel", true);
                // Key presses in the payer box go to OnPayerKeyDownAsync.
                builder.AddComponentParameter(659, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnPayerKeyDownAsync));
                builder.AddComponentParameter(660, "Placeholder", "Payer");
                builder.AddComponentParameter(661, "Label", "Payer");
                // Payer text is bound to TransactionProcessing.PaidBy, next to the remarks on the
                // same object.
                builder.AddComponentParameter(662, "value", TransactionProcessing.PaidBy);
                builder.AddComponentParameter(663, "valueChanged", EventCallback.Factory.Create<string>(this, value => TransactionProcessing.PaidBy = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Closes the outer wrapper opened at the start of the non-spinner path.
            builder.CloseElement();
        }
    }
}
