/*
 * Builds the Razor render fragments for the student bill dialogs: a bill-generation panel with a
 * month picker and a per-account rate grid, the footer buttons that start an estimate, a
 * generation or a cancel, a confirmation heading, a due-or-advance balance line and a QR payment
 * panel. Each fragment is a lambda that reads the component's fields at render time, so changes to
 * those fields show up on the next render. Grid edits for checkboxes and discounts are written
 * straight back onto the row objects of StudentAccountSetupList. The spinner flags swap a whole
 * panel for a spinner while they are set.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Runtime.InteropServices.JavaScript;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenants;
using CYRODEX.UI.Components;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
#pragma warning disable CS4014

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    /// <summary>
    /// While ShowIndividualInvoiceSpinner is true, only the spinner is emitted. The spinner uses
    /// sequence 0 and the content starts at 1, so the renderer's diff treats the two branches as
    /// different frames and rebuilds rather than patching one into the other.
    /// </summary>
    private RenderFragment GetBillGenerationContent() => __builder2 =>
    {
        if (ShowIndividualInvoiceSpinner)
        {
            __builder2.OpenComponent<ScomsSpinner>(0);
            __builder2.CloseComponent();
        }
        else
        {
            __builder2.OpenElement(1, "div");
            __builder2.OpenElement(2, "div");
            __builder2.AddAttribute(3, "class", "row");

            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "col-md-4");
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "d-flex gap-1 mb-1");
            __builder2.OpenElement(8, "div");
            __builder2.AddAttribute(9, "class", "flex-grow-1");
            // The dropdown is read-only, and each month DTO is its own value. Selecting an entry
            // hands the whole object to UpCommingBilledMonth rather than a key.
            __builder2.OpenComponent<ScomsDropdownList<DtoForUpCommingBilledMonth, DtoForUpCommingBilledMonth>>(10);
            __builder2.AddComponentParameter(11, "ReadOnly", true);
            __builder2.AddComponentParameter(12, "DataSource", UpCommingBilledMonthsForDropdown);
            __builder2.AddComponentParameter(13, "GetItemText", new Func<DtoForUpCommingBilledMonth, string>(item => item.MonthName));
            __builder2.AddComponentParameter(14, "GetItemValue", new Func<DtoForUpCommingBilledMonth, DtoForUpCommingBilledMonth>(item => item));
            __builder2.AddComponentParameter(15, "SelectedValue", UpCommingBilledMonth);
            // Assigning UpCommingBilledMonth inside a callback created with this as receiver
            // causes the component to re-render after the change.
            __builder2.AddComponentParameter(16, "SelectedValueChanged",
                EventCallback.Factory.Create<DtoForUpCommingBilledMonth>(this, value => UpCommingBilledMonth = value));
            __builder2.CloseComponent();
            __builder2.CloseElement();

            __builder2.OpenElement(17, "button");
            __builder2.AddAttribute(18, "class", "btn btn-sm btn-primary");
            // The plus and trash buttons only invoke AddBilledMonth and
            // ResetUpCommingBilledMonths. Any change to the month lists comes from those handlers,
            // and because the callbacks target this, the panel re-renders afterward.
            __builder2.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddBilledMonth));
            __builder2.AddMarkupContent(20, "<i class=\"fa fa-plus\"></i>");
            __builder2.CloseElement();

            __builder2.OpenElement(21, "button");
            __builder2.AddAttribute(22, "class", "btn btn-sm btn-danger");
            __builder2.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetUpCommingBilledMonths));
            __builder2.AddMarkupContent(24, "<i class=\"fa fa-trash\"></i>");
            __builder2.CloseElement();
            __builder2.CloseElement();

            // The month grid is skipped both when the list is null and when it is empty, so
            // neither case renders an empty table.
            if (UpCommingBilledMonthsForGrid is not null && UpCommingBilledMonthsForGrid.Any())
            {
                __builder2.OpenElement(25, "div");
                // The scroll box caps the month list at 250px so that long selections don't push
                // the account grid layout.
                __builder2.AddAttribute(26, "style", "max-height: 250px; overflow-y: auto");
                __builder2.OpenComponent<ScomsGrid<DtoForUpCommingBilledMonth>>(27);
                __builder2.AddComponentParameter(28, "DataSource", UpCommingBilledMonthsForGrid);
                __builder2.AddComponentParameter(29, "GridHeader", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddMarkupContent(0, "<th>Month</th>");
                }));
                // Each grid row renders only the month name. The RenderFragment of T receives the
                // row DTO as context.
                __builder2.AddComponentParameter(30, "GridRow", (RenderFragment<DtoForUpCommingBilledMonth>)(context => __builder3 =>
                {
                    __builder3.OpenElement(0, "td");
                    __builder3.AddContent(1, context.MonthName);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            __builder2.CloseElement();

            __builder2.OpenElement(31, "div");
            __builder2.AddAttribute(32, "class", "col-md-8");
            __builder2.OpenElement(33, "div");
            __builder2.AddAttribute(34, "style", "max-height: 320px; overflow-y: auto");
            __builder2.OpenComponent<ScomsGrid<DtoForStudentAccountSetup>>(35);
            __builder2.AddComponentParameter(36, "DataSource", StudentAccountSetupList);
            // This message is handed to the grid for the case where StudentAccountSetupList has no
            // rows to show.
            __builder2.AddComponentParameter(37, "EmptyMessage", "Class rate entry not found. Please update rate entry.");
            __builder2.AddComponentParameter(38, "GridHeader", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenElement(0, "th");
                __builder3.OpenComponent<ScomsCheckbox>(1);
                // The header checkbox displays BulkIndividualInvoiceCheck, and toggling it calls
                // OnBulkIndividualCheckChanged with the new bool. The per-row Applicable flags are
                // changed only by whatever that handler does.
                __builder3.AddComponentParameter(2, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnBulkIndividualCheckChanged));
                __builder3.AddComponentParameter(3, "Checked", BulkIndividualInvoiceCheck);
                __builder3.CloseComponent();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(4, "<th width=\"20%\">Account Name</th>");
                __builder3.AddMarkupContent(5, "<th width=\"20%\">Period</th>");
                __builder3.AddMarkupContent(6, "<th>Rate</th>");
                __builder3.AddMarkupContent(7, "<th>Dis(%)</th>");
                __builder3.AddMarkupContent(8, "<th>Dis Amt</th>");
            }));
            __builder2.AddComponentParameter(39, "GridRow", (RenderFragment<DtoForStudentAccountSetup>)(context => __builder3 =>
            {
                __builder3.OpenElement(0, "td");
                // This is a manual two-way binding. The checked attribute reflects
                // context.Applicable, and CreateBinder converts the change event's value to bool
                // and assigns it to Applicable on that row. Unticking row 3, for example, sets
                // that row's Applicable to false without touching other rows.
                __builder3.OpenElement(1, "input");
                __builder3.AddAttribute(2, "type", "checkbox");
                __builder3.AddAttribute(3, "checked", context.Applicable);
                __builder3.AddAttribute(4, "value", BindConverter.FormatValue(context.Applicable));
                __builder3.AddAttribute(5, "onchange",
                    EventCallback.Factory.CreateBinder<bool>(this, __value => context.Applicable = __value, context.Applicable));
                __builder3.SetUpdatesAttributeName("value");
                __builder3.CloseElement();
                __builder3.CloseElement();

                __builder3.OpenElement(6, "td");
                // The row cells use null-conditional access, so a null AccountName, Period or Rate
                // renders as an empty cell.
                __builder3.AddContent(7, context?.AccountName);
                __builder3.CloseElement();

                __builder3.OpenElement(8, "td");
                __builder3.AddContent(9, context?.Period);
                __builder3.CloseElement();

                __builder3.OpenElement(10, "td");
                // Rate is boxed to object so that a null from the null-conditional access reaches
                // AddContent as an empty value.
                __builder3.AddContent(11, (object)context?.Rate);
                __builder3.CloseElement();

                __builder3.OpenElement(12, "td");
                // The discount-percent box raises two callbacks. OnInput passes the typed value
                // together with its row to HandleDiscountPercentChangeAsync, and ValueChanged
                // stores the value into DiscountPercent. The row reference lets the handler act on
                // that exact row.
                __builder3.OpenComponent<ScomsNumericTextBox<decimal>>(13);
                __builder3.AddComponentParameter(14, "OnInput",
                    EventCallback.Factory.Create<decimal>(this, (decimal e) => HandleDiscountPercentChangeAsync(e, context)));
                __builder3.AddComponentParameter(15, "Value", context.DiscountPercent);
                __builder3.AddComponentParameter(16, "ValueChanged",
                    EventCallback.Factory.Create<decimal>(this, (decimal __value) => context.DiscountPercent = __value));
                __builder3.CloseComponent();
                __builder3.CloseElement();

                __builder3.OpenElement(17, "td");
                // The discount-amount box follows the same pattern. OnInput routes to
                // HandleDiscountAmountChangeAsync with the row, and ValueChanged writes Discount.
                // The percent and amount cells can therefore each trigger their own handler on the
                // same row.
                __builder3.OpenComponent<ScomsNumericTextBox<decimal>>(18);
                __builder3.AddComponentParameter(19, "OnInput",
                    EventCallback.Factory.Create<decimal>(this, (decimal e) => HandleDiscountAmountChangeAsync(e, context)));
                __builder3.AddComponentParameter(20, "Value", context.Discount);
                __builder3.AddComponentParameter(21, "ValueChanged",
                    EventCallback.Factory.Create<decimal>(this, (decimal __value) => context.Discount = __value));
                __builder3.CloseComponent();
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();

            __builder2.CloseElement();
            __builder2.CloseElement();
        }

    };
    
    /// <summary>
    /// The three buttons differ only in the flag pair passed to HandleIndividualBillDialog: (true,
    /// true) for Estimate Bill, (true, false) for Generate Bill and (false, false) for Cancel.
    /// DisableIndividualBillPrimaryBtn disables only the first two, so Cancel is always clickable.
    /// </summary>
    private RenderFragment GetConfirmIndividualBillFragmentContent() => __builder =>
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "d-flex gap-1 align-items-center justify-content-between flex-grow-1 flex-column flex-md-row");
        __builder.AddMarkupContent(2, "<div><span class=\"text-danger\">*The Annual fee type charges once a year, whereas the None fee type charges based on the configuration.</span></div>");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "d-flex gap-1");

        __builder.OpenComponent<ScomsButton>(5);
        __builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleIndividualBillDialog(true, true)));
        __builder.AddComponentParameter(7, "IsDisabled", DisableIndividualBillPrimaryBtn);
        __builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(0, "Estimate Bill")));
        __builder.CloseComponent();

        __builder.OpenComponent<ScomsButton>(9);
        __builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleIndividualBillDialog(true, false)));
        __builder.AddComponentParameter(11, "IsDisabled", DisableIndividualBillPrimaryBtn);
        __builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(0, "Generate Bill")));
        __builder.CloseComponent();

        __builder.OpenComponent<ScomsButton>(13);
        __builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleIndividualBillDialog(false, false)));
        __builder.AddComponentParameter(15, "ButtonClass", "btn-danger");
        __builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(0, "Cancel")));
        __builder.CloseComponent();

        __builder.CloseElement();
        __builder.CloseElement();
    };
    /// <summary>
    /// IsEstimatedInvoice inserts the word "estimated" into the question. Otherwise an empty string
    /// is added, so the same heading serves both the estimate and the real generation.
    /// </summary>
    private RenderFragment GetConfirmIndividualBillContent() => __builder =>
    {
        __builder.OpenElement(0, "h5");
        __builder.AddContent(1, "Are you sure, you want to generate ");
        __builder.AddContent(2, IsEstimatedInvoice ? "estimated" : "");
        __builder.AddContent(3, " invoice for the selected month(s)?");
        __builder.CloseElement();
    };
    /// <summary>
    /// The sign of BalanceAmount selects the label, and the magnitude is shown without its sign.
    /// Zero and positive values read as Due, and negative values as Advance; for example, -250
    /// renders "Advance: 250" and 400 renders "Due: 400". The .Value access requires BalanceAmount
    /// to hold a value whenever this fragment renders.
    /// </summary>
    private RenderFragment GetBillPaymentContent() => __builder =>
    {
        __builder.OpenElement(0, "div");
        if (BalanceAmount >= 0)
        {
            __builder.AddMarkupContent(1, "<span>Due: </span>");
        }
        else
        {
            __builder.AddMarkupContent(2, "<span>Advance: </span>");
        }

        __builder.OpenElement(3, "b");
        __builder.AddContent(4, Math.Abs((decimal)BalanceAmount.Value));
        __builder.CloseElement();
        __builder.CloseElement();
    };

    /// <summary>
    /// While ShowQrSpinner is true, only the spinner renders. Otherwise the panel shows a colored
    /// banner, the QR image and the payer details.
    /// </summary>
    private RenderFragment GetConfirmQrPaymentContent() => __builder =>
    {
        if (ShowQrSpinner)
        {
            __builder.OpenComponent<ScomsSpinner>(0);
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "p-2");

            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "my-2 mt-2");
            // The banner color comes from the configured palette's Primary value. If ColorPalette
            // is null, the null-conditional yields null, and the string concatenation produces
            // "background-color: ;", leaving the default background.
            __builder.AddAttribute(5, "style", "background-color: " + ScomsConfig.ColorPalette?.Primary + ";");
            __builder.AddMarkupContent(6, "<h5 class=\"text-center text-white p-1\">SCAN & PAY</h5>");
            __builder.CloseElement();

            __builder.OpenElement(7, "img");
            // PaymentQrResponse.Base64String is placed into src unchanged, so it has to already be
            // a form the browser accepts as an image source. PaymentQrResponse must also be
            // non-null once the spinner flag clears.
            __builder.AddAttribute(8, "src", PaymentQrResponse.Base64String);
            __builder.AddAttribute(9, "alt");
            __builder.AddAttribute(10, "style", "width: 100%;");
            __builder.CloseElement();

            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "mt-2 mb-1");
            __builder.OpenElement(13, "p");
            __builder.AddAttribute(14, "class", "text-center");
            __builder.OpenElement(15, "strong");
            // StudentName, ParentName and MobileNo are rendered as text content rather than
            // markup, so their values are HTML-encoded.
            __builder.AddContent(16, StudentName);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.OpenElement(17, "p");
            __builder.AddAttribute(18, "class", "text-center");
            __builder.AddContent(19, "Parent's Name: ");
            __builder.AddContent(20, ParentName);
            __builder.CloseElement();
            __builder.OpenElement(21, "p");
            __builder.AddAttribute(22, "class", "text-center");
            __builder.AddContent(23, "Mobile No: ");
            __builder.AddContent(24, MobileNo);
            __builder.CloseElement();
            __builder.CloseElement();

            // The closing notice is static markup added as a single frame, because it contains no
            // dynamic values.
            __builder.AddMarkupContent(25, "<div class=\"alert alert-info\"><p class=\"text-center\">After payment, please contact the office for confirmation.</p></div>");
            __builder.CloseElement();
        }
    };
}
