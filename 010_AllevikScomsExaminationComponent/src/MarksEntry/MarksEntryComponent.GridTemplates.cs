/*
 * Builds the Blazor render fragments for a marks-entry grid: cell templates for grade, theory and
 * practical marks and the two absence checkboxes, the theory and practical column headers, and the
 * body of a delete confirmation. Each cell template casts the grid's row context to
 * DtoForStudentsMark and binds an editor to it. ValueChanged writes the edit back onto that same
 * row object, and OnInput passes the row to a per-row handler. Every cell editor is read-only once
 * the row is published or DisableMarksEntry is set. The mark boxes also lock while that row's
 * matching absence flag is set.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;

namespace Allevik.Scoms.Examination.Components.MarksEntry
{
    public partial class MarksEntryComponent : ComponentBase
    {
        /// <summary>
        /// The context is cast with "as", so a context that is not a DtoForStudentsMark becomes
        /// null and the first property read throws NullReferenceException. The grade box allows at
        /// most two characters and has numeric characters blocked.
        /// </summary>
        private RenderFragment GradeColumnTemplate(object context) => builder =>
        {
            var marksEntry = context as DtoForStudentsMark;
            // The integer arguments are Blazor sequence numbers used when diffing renders. Each
            // must stay fixed for its call site and be distinct within the fragment.
            builder.OpenComponent<ScomsTextBox>(240);
            builder.AddComponentParameter(241, "ReadOnly", marksEntry.IsPublished || DisableMarksEntry);
            builder.AddComponentParameter(242, "EnableCharacterLimit", true);
            builder.AddComponentParameter(243, "MaxCharacterCount", 2);
            builder.AddComponentParameter(244, "BlockNumericCharacter", true);
            // The row object is captured in the lambda, so the input handler knows which student's
            // grade is being typed.
            builder.AddComponentParameter(245, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => OnGradeInputAsync(e, marksEntry)));
            builder.AddComponentParameter(246, "Value", marksEntry.Grade);
            builder.AddComponentParameter(247, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { marksEntry.Grade = value; }));
            builder.CloseComponent();
        };

        private void TheoryMarksHeader(RenderTreeBuilder builder)
        {
            // Only the tenant whose OrgnId text equals ScomsConfig.DevTenantId gets the bulk-entry
            // header. With a null AuthResponse the right side is null, so the branch runs only if
            // DevTenantId is also null.
            if (ScomsConfig.DevTenantId == AuthResponse?.OrgnId.ToString())
            {
                builder.OpenElement(253, "div");
                builder.AddAttribute(254, "class", "d-flex align-items-center gap-1");
                builder.AddMarkupContent(255, "<span>Th Marks</span>\n                                            ");
                builder.OpenElement(256, "div");
                builder.AddAttribute(257, "class", "flex-grow-1");
                builder.OpenComponent<ScomsNumericTextBox<float>>(258);
                builder.AddComponentParameter(259, "ReadOnly", DisableMarksEntry);
                builder.AddComponentParameter(260, "Value", GlobalThMarks);
                // The shared value is held in GlobalThMarks through SetGlobalThMarks. It reaches
                // the rows only when the button below invokes EnterGlobalThMarks.
                builder.AddComponentParameter(261, "ValueChanged", EventCallback.Factory.Create<float>(this, (Action<float>)SetGlobalThMarks));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(262, "\n                                            ");
                builder.OpenComponent<ScomsButton>(263);
                // The Action overload means EnterGlobalThMarks gets no MouseEventArgs.
                builder.AddComponentParameter(264, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)EnterGlobalThMarks));
                builder.AddComponentParameter(265, "IsDisabled", DisableMarksEntry);
                // The button's content is passed as a RenderFragment holding only a plus icon.
                builder.AddAttribute(266, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(267, "<i class=\"fa fa-plus\"></i>");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Otherwise the header is plain text with no editor.
                builder.AddMarkupContent(268, "<span>Theory Marks</span>");
            }
        }

        private void SetGlobalThMarks(float value) => GlobalThMarks = value;

        private RenderFragment TheoryMarksColumnTemplate(object context) => builder =>
        {
            var marksEntry = context as DtoForStudentsMark;
            builder.OpenComponent<ScomsNumericTextBox<float>>(270);
            // ThAbsent also locks the box, so a student marked absent in theory cannot get a
            // theory mark typed in.
            builder.AddComponentParameter(271, "ReadOnly", marksEntry.ThAbsent || marksEntry.IsPublished || DisableMarksEntry);
            builder.AddComponentParameter(272, "OnInput", EventCallback.Factory.Create<float>(this, (float e) => OnTheoryMarksInputAsync(e, marksEntry)));
            builder.AddComponentParameter(273, "Value", marksEntry.TheoryMark);
            builder.AddComponentParameter(274, "ValueChanged", EventCallback.Factory.Create<float>(this, (float value) => { marksEntry.TheoryMark = value; }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Mirrors TheoryMarksHeader, using GlobalPrMarks, SetGlobalPrMarks and EnterGlobalPrMarks,
        /// with the same tenant check.
        /// </summary>
        private void PracticalMarksHeader(RenderTreeBuilder builder)
        {
            if (ScomsConfig.DevTenantId == AuthResponse?.OrgnId.ToString())
            {
                builder.OpenElement(280, "div");
                builder.AddAttribute(281, "class", "d-flex align-items-center gap-1");
                builder.AddMarkupContent(282, "<span>Pr Marks</span>\n                                                ");
                builder.OpenElement(283, "div");
                builder.AddAttribute(284, "class", "flex-grow-1");
                builder.OpenComponent<ScomsNumericTextBox<float>>(285);
                builder.AddComponentParameter(286, "ReadOnly", DisableMarksEntry);
                builder.AddComponentParameter(287, "Value", GlobalPrMarks);
                builder.AddComponentParameter(288, "ValueChanged", EventCallback.Factory.Create<float>(this, (Action<float>)SetGlobalPrMarks));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(289, "\n                                                ");
                builder.OpenComponent<ScomsButton>(290);
                builder.AddComponentParameter(291, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)EnterGlobalPrMarks));
                builder.AddComponentParameter(292, "IsDisabled", DisableMarksEntry);
                builder.AddAttribute(293, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(294, "<i class=\"fa fa-plus\"></i>");
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(295, "<span>Practical Marks</span>");
            }
        }

        private void SetGlobalPrMarks(float value) => GlobalPrMarks = value;

        /// <summary>
        /// Same binding pattern as the theory column, but it targets PracticalMark and is locked by
        /// PrAbsent.
        /// </summary>
        private RenderFragment PracticalMarksColumnTemplate(object context) => builder =>
        {
            var marksEntry = context as DtoForStudentsMark;
            builder.OpenComponent<ScomsNumericTextBox<float>>(297);
            builder.AddComponentParameter(298, "ReadOnly", marksEntry.PrAbsent || marksEntry.IsPublished || DisableMarksEntry);
            builder.AddComponentParameter(299, "OnInput", EventCallback.Factory.Create<float>(this, (float e) => OnPracticalMarksInputAsync(e, marksEntry)));
            builder.AddComponentParameter(300, "Value", marksEntry.PracticalMark);
            builder.AddComponentParameter(301, "ValueChanged", EventCallback.Factory.Create<float>(this, (float value) => { marksEntry.PracticalMark = value; }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Renders one of two checkboxes depending on ThAbsent. When the flag is set, the box is
        /// bound to it, and unchecking writes false straight onto the row. When the flag is clear,
        /// the box gets no Checked value, and any change calls OnThAbsentChanged with the row while
        /// ignoring the new bool. The two branches use different sequence numbers (314 and 318), so
        /// Blazor swaps the component instead of updating one in place.
        /// </summary>
        private RenderFragment ThAbsentColumnTemplate(object context) => builder =>
        {
            var marksEntry = context as DtoForStudentsMark;
            bool? isAbsent = marksEntry?.ThAbsent;
            // If marksEntry is null, isAbsent is null and .Value throws InvalidOperationException.
            if (isAbsent.Value)
            {
                builder.OpenComponent<ScomsCheckbox>(314);
                builder.AddComponentParameter(315, "ReadOnly", marksEntry.IsPublished || DisableMarksEntry);
                builder.AddComponentParameter(316, "Checked", marksEntry.ThAbsent);
                builder.AddComponentParameter(317, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { marksEntry.ThAbsent = value; }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsCheckbox>(318);
                // The Action overload drops the checkbox's bool, so setting the flag is left to
                // OnThAbsentChanged.
                builder.AddComponentParameter(319, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (Action)(() => OnThAbsentChanged(marksEntry))));
                builder.AddComponentParameter(320, "ReadOnly", marksEntry.IsPublished || DisableMarksEntry);
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Same two-branch checkbox as ThAbsentColumnTemplate, applied to PrAbsent and
        /// OnPrAbsentChanged, with sequence numbers 326 and 330 telling the branches apart.
        /// </summary>
        private RenderFragment PrAbsentColumnTemplate(object context) => builder =>
        {
            var marksEntry = context as DtoForStudentsMark;
            bool? isAbsent = marksEntry?.PrAbsent;
            if (isAbsent.Value)
            {
                builder.OpenComponent<ScomsCheckbox>(326);
                builder.AddComponentParameter(327, "ReadOnly", marksEntry.IsPublished || DisableMarksEntry);
                builder.AddComponentParameter(328, "Checked", marksEntry.PrAbsent);
                builder.AddComponentParameter(329, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { marksEntry.PrAbsent = value; }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsCheckbox>(330);
                // The change is routed to OnPrAbsentChanged rather than written onto the row here.
                builder.AddComponentParameter(331, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (Action)(() => OnPrAbsentChanged(marksEntry))));
                builder.AddComponentParameter(332, "ReadOnly", marksEntry.IsPublished || DisableMarksEntry);
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Stores the grid instance it receives so the component can work with the grid later. A
        /// value of any other type throws InvalidCastException.
        /// </summary>
        private void CaptureMarksEntryGridView(object value)
        {
            MarksEntryGridView = (ScomsGridView<DtoForStudentsMark>)value;
        }

        private void DeleteMarksConfirmationContent(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(342, "\n        Are you sure you want to delete the marks for ");
            // Looks up the subject name by SubjectId. If Subjects is null or has no match,
            // AddContent gets null and the sentence ends after "for".
            builder.AddContent(343, Subjects?.FirstOrDefault(x => x.SubjectId == SubjectId)?.SubjectName);
        }
    }
}
