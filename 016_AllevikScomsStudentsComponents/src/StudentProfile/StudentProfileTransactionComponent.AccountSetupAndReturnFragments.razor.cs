/*
 * Builds two Blazor render fragments for a partial student-profile component, writing the render
 * tree by hand with RenderTreeBuilder. The account-setup fragment shows only a spinner while
 * AccountSetupSpinner is true. Otherwise it shows a year-class dropdown fed by StudentDetails,
 * whose selection goes to OnYearChangedAsync, then a scrollable grid over StudentAccountSetupList,
 * or a message when that list is null or empty. Every grid input is locked unless YearId equals
 * AYearId of StudentDetailForAccountSetup, and the bindings write edits straight into the row
 * objects. The second fragment asks whether ReturnAmount should be submitted as an advance
 * deposit.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using System.Linq;
using Blazored.LocalStorage;
using System.Net.Http.Json;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {
        #region for Account Setup
        /// <summary>
        /// Returns a lambda, so the component's fields are read each time the fragment renders, not
        /// when it is created; a re-render after AccountSetupSpinner, StudentDetailForAccountSetup
        /// or StudentAccountSetupList change shows their new values.
        /// </summary>
        protected RenderFragment AccountSetupOpen() => builder =>
        {
            // While loading, the spinner replaces the whole section, including the dropdown, so
            // nothing can be edited mid-load.
            if (AccountSetupSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mb-1");

                // The item type is used for both value and text, so the selected value is the
                // whole DtoForStudentDetail object rather than an id; the grid reads AYearId from
                // it.
                builder.OpenComponent<ScomsDropdownList<DtoForStudentDetail, DtoForStudentDetail>>(0);
                // nameof on ScomsDropdownList<int, int> only yields the property name string, so
                // the int type arguments do not need to match the real DtoForStudentDetail
                // instance.
                builder.AddComponentParameter(1, nameof(ScomsDropdownList<int, int>.EnableFilter), true);
                builder.AddComponentParameter(2, nameof(ScomsDropdownList<int, int>.Label), "Year - Class");
                builder.AddComponentParameter(3, nameof(ScomsDropdownList<int, int>.FloatingLabel), true);
                builder.AddComponentParameter(4, nameof(ScomsDropdownList<int, int>.GetItemValue), (DtoForStudentDetail item) => item);
                // Display text joins Year and ClassName, e.g. Year 5 and ClassName "B" show as "5
                // - B".
                builder.AddComponentParameter(5, nameof(ScomsDropdownList<int, int>.GetItemText), (DtoForStudentDetail item) => item.Year + " - " + item.ClassName);
                builder.AddComponentParameter(6, nameof(ScomsDropdownList<int, int>.SelectedValue), StudentDetailForAccountSetup);
                // Selection changes go to OnYearChangedAsync instead of being assigned here, so
                // StudentDetailForAccountSetup only changes if that handler sets it.
                builder.AddComponentParameter(7, nameof(ScomsDropdownList<int, int>.SelectedValueChanged), EventCallback.Factory.Create<DtoForStudentDetail>(this, OnYearChangedAsync));
                builder.AddComponentParameter(8, nameof(ScomsDropdownList<int, int>.Placeholder), "Year - Class");
                builder.AddComponentParameter(9, nameof(ScomsDropdownList<int, int>.DataSource), StudentDetails);
                builder.CloseComponent();

                builder.CloseElement();
                // The null-conditional with == true treats a null list the same as an empty one,
                // so both fall through to the "not found" message.
                if (StudentAccountSetupList?.Any() == true)
                {
                    builder.OpenElement(9, "div");
                    // Caps the grid at 320px and scrolls vertically so a long account list does
                    // not stretch the surrounding layout.
                    builder.AddAttribute(10, "style", "max-height: 320px; overflow-y: auto");

                    // The grid builder takes the rows, a header fragment and a per-row body
                    // fragment where context is the current DtoForStudentAccountSetup, then Render
                    // writes it into the outer builder.
                    builder.CreateScomsGrid<DtoForStudentAccountSetup>()
                        .DataSource(StudentAccountSetupList)
                        .Headers((builder) =>
                        {
                            #region Render header  
                            builder.OpenElement(0, "th");
                            builder.OpenComponent<ScomsCheckbox>(1);
                            // The same lock test recurs on every control: for example YearId 3
                            // with AYearId 3 gives ReadOnly false, while AYearId 2 makes it true.
                            // It dereferences StudentDetailForAccountSetup, so that must be set
                            // whenever rows are shown.
                            builder.AddComponentParameter(2, nameof(ScomsCheckbox.ReadOnly), !(YearId == StudentDetailForAccountSetup.AYearId));
                            // The header checkbox shows BulkAccountSetupCheck and sends toggles to
                            // OnBulkBulkAccountSetupCheckChanged; nothing here updates it when
                            // individual row checkboxes change.
                            builder.AddComponentParameter(3, nameof(ScomsCheckbox.CheckedChanged), EventCallback.Factory.Create<bool>(this, OnBulkBulkAccountSetupCheckChanged));
                            builder.AddComponentParameter(4, nameof(ScomsCheckbox.Checked), BulkAccountSetupCheck);
                            builder.CloseComponent();
                            builder.CloseElement();
                            builder.AddMarkupContent(5, "\n                            ");
                            builder.AddMarkupContent(6, "<th width=\"20%\">Account Name</th>\n                            ");
                            builder.AddMarkupContent(7, "<th>Rate</th>\n                            ");
                            builder.AddMarkupContent(8, "<th>Dis(%)</th>\n                            ");
                            builder.AddMarkupContent(9, "<th>Dis Amt</th>\n                            ");
                            builder.AddMarkupContent(10, "<th>Extra(+)</th>\n                            ");
                            builder.AddMarkupContent(11, "<th>Bond</th>\n                            ");
                            builder.AddMarkupContent(12, "<th>Remarks</th>");
                            #endregion
                        })
                        .Body((context) => builder =>
                        {
                            #region Render body  
                            builder.OpenElement(0, "td");
                            builder.OpenComponent<ScomsCheckbox>(1);
                            builder.AddComponentParameter(2, nameof(ScomsCheckbox.ReadOnly), !(YearId == StudentDetailForAccountSetup.AYearId));
                            builder.AddComponentParameter(3, nameof(ScomsCheckbox.Checked), context.Applicable);
                            // Writes the toggled state directly into the row's Applicable flag; no
                            // handler runs, so the list object itself carries the selection.
                            builder.AddComponentParameter(4, nameof(ScomsCheckbox.CheckedChanged), EventCallback.Factory.Create<bool>(this, __value => context.Applicable = __value));
                            builder.CloseComponent();
                            builder.CloseElement();
                            builder.AddMarkupContent(5, "\n                            ");
                            builder.OpenElement(6, "td");
                            // Account name and rate are plain text cells and cannot be edited in
                            // this grid.
                            builder.AddContent(7, context?.AccountName);
                            builder.CloseElement();
                            builder.AddMarkupContent(8, "\n                            ");
                            builder.OpenElement(9, "td");
                            builder.AddContent(10, context?.Rate);
                            builder.CloseElement();
                            builder.AddMarkupContent(11, "\n                            ");
                            builder.OpenElement(12, "td");
                            builder.OpenComponent<ScomsNumericTextBox<decimal>>(13);
                            builder.AddComponentParameter(14, nameof(ScomsNumericTextBox<decimal>.ReadOnly), !(YearId == StudentDetailForAccountSetup.AYearId));
                            // Two callbacks target the same row: OnInput passes each typed value
                            // with its row to HandleDiscountPercentChangeAsync, while ValueChanged
                            // stores the value in DiscountPercent.
                            builder.AddComponentParameter(15, nameof(ScomsNumericTextBox<decimal>.OnInput), EventCallback.Factory.Create<decimal>(this, e => HandleDiscountPercentChangeAsync(e, context)));
                            builder.AddComponentParameter(16, nameof(ScomsNumericTextBox<decimal>.Value), context.DiscountPercent);
                            builder.AddComponentParameter(17, nameof(ScomsNumericTextBox<decimal>.ValueChanged), EventCallback.Factory.Create<decimal>(this, __value => context.DiscountPercent = __value));
                            builder.CloseComponent();
                            builder.CloseElement();
                            builder.AddMarkupContent(18, "\n                            ");
                            builder.OpenElement(19, "td");
                            builder.OpenComponent<ScomsNumericTextBox<decimal>>(20);
                            builder.AddComponentParameter(21, nameof(ScomsNumericTextBox<decimal>.ReadOnly), !(YearId == StudentDetailForAccountSetup.AYearId));
                            // Same pattern as the percent cell, but OnInput goes to
                            // HandleDiscountAmountChangeAsync and ValueChanged stores the value in
                            // Discount.
                            builder.AddComponentParameter(22, nameof(ScomsNumericTextBox<decimal>.OnInput), EventCallback.Factory.Create<decimal>(this, e => HandleDiscountAmountChangeAsync(e, context)));
                            builder.AddComponentParameter(23, nameof(ScomsNumericTextBox<decimal>.Value), context.Discount);
                            builder.AddComponentParameter(24, nameof(ScomsNumericTextBox<decimal>.ValueChanged), EventCallback.Factory.Create<decimal>(this, __value => context.Discount = __value));
                            builder.CloseComponent();
                            builder.CloseElement();
                            builder.AddMarkupContent(25, "\n                            ");
                            builder.OpenElement(26, "td");
                            builder.OpenElement(27, "input");
                            // A true boolean attribute value is emitted as a bare disabled
                            // attribute and false omits it, so the input is enabled only when the
                            // year ids match.
                            builder.AddAttribute(28, "disabled", !(YearId == StudentDetailForAccountSetup.AYearId));
                            builder.AddAttribute(29, "type", "number");
                            // min only guides the browser's number control; the binder below
                            // assigns any value that parses.
                            builder.AddAttribute(30, "min", "0");
                            builder.AddAttribute(31, "class", "form-control form-control-sm");
                            // Formats with InvariantCulture so the number input always gets a dot
                            // decimal separator, matching the culture the onchange binder uses to
                            // parse it back.
                            builder.AddAttribute(32, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(context.ExtraPlus, System.Globalization.CultureInfo.InvariantCulture));
                            // The binder parses the changed text and assigns ExtraPlus; the
                            // current value is passed so the binder knows the target type and
                            // existing value.
                            builder.AddAttribute(33, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => context.ExtraPlus = __value, context.ExtraPlus, System.Globalization.CultureInfo.InvariantCulture));
                            // Marks value as the attribute the binder updates, so the diff keeps
                            // the browser's typed value and the bound field in step.
                            builder.SetUpdatesAttributeName("value");
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(34, "\n                            ");
                            builder.OpenElement(35, "td");
                            builder.OpenElement(36, "input");
                            builder.AddAttribute(37, "disabled", !(YearId == StudentDetailForAccountSetup.AYearId));
                            builder.AddAttribute(38, "type", "number");
                            builder.AddAttribute(39, "min", "0");
                            builder.AddAttribute(40, "class", "form-control form-control-sm");
                            builder.AddAttribute(41, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(context.BondAmount, System.Globalization.CultureInfo.InvariantCulture));
                            // BondAmount uses the same invariant-culture format-and-bind pair as
                            // ExtraPlus.
                            builder.AddAttribute(42, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => context.BondAmount = __value, context.BondAmount, System.Globalization.CultureInfo.InvariantCulture));
                            builder.SetUpdatesAttributeName("value");
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(43, "\n                            ");
                            builder.OpenElement(44, "td");
                            builder.OpenElement(45, "input");
                            builder.AddAttribute(46, "disabled", !(YearId == StudentDetailForAccountSetup.AYearId));
                            builder.AddAttribute(47, "type", "text");
                            builder.AddAttribute(48, "autocomplete", "off");
                            builder.AddAttribute(49, "class", "form-control form-control-sm");
                            builder.AddAttribute(50, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(context.Remarks));
                            // Remarks is a string, so it is bound without a culture and updated
                            // when the field loses focus after a change.
                            builder.AddAttribute(51, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => context.Remarks = __value, context.Remarks));
                            builder.SetUpdatesAttributeName("value");
                            builder.CloseElement();
                            builder.CloseElement();
                            #endregion
                        })
                        .Render();

                    builder.CloseElement();
                }
                else
                {
                    // Shown when the list is null or empty, pointing the user to the class rate
                    // entry.
                    builder.AddMarkupContent(11, "<div class=\"text-center\"><h5>Class rate entry not found. Please update rate entry.</h5></div>");
                }
            }
        };

        #endregion

        /// <summary>
        /// Renders one heading; the markup strings keep their literal line breaks and spaces around
        /// the amount.
        /// </summary>
        protected RenderFragment ReturnConfirmation() => builder =>
        {
            builder.OpenElement(0, "h5");
            builder.AddMarkupContent(1, "\n            Would you like to submit Rs.");
            // AddContent outputs ReturnAmount as encoded text using its default string formatting.
            builder.AddContent(2, ReturnAmount);
            builder.AddMarkupContent(3, " as an advance deposit ?\n        ");
            builder.CloseElement();
        };
    }
}
