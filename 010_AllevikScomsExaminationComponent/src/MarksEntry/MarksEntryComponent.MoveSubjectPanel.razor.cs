/*
 * Builds two pieces of the marks-entry screen by hand with a RenderTreeBuilder: a panel for moving
 * a mark from one subject to another, and a radio choice between showing the sheet with or without
 * marks. The move panel puts a "From" dropdown over all Subjects beside a "To" dropdown, and both
 * are bound two-way to MoveSubjectMark. A box under each dropdown shows the chosen subject's
 * theory and practical full and pass marks. BuildSubjectMarkSummary and BuildMarkLabel draw these
 * boxes inside regions, so each helper numbers its frames from zero without clashing with its
 * caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Components.Radio;
using System.Text.Json;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace Allevik.Scoms.Examination.Components.MarksEntry
{
    public partial class MarksEntryComponent : ComponentBase
    {
        #region Move Component
        /// <summary>
        /// Lays out two flex columns side by side, each holding a dropdown and then its summary.
        /// Sequence numbers are fixed literals, so the renderer can match frames between renders.
        /// </summary>
        private void BuildMoveSubjectCompoent(RenderTreeBuilder __builder2)
        {
            __builder2.OpenElement(0, "div");
            __builder2.AddAttribute(1, "class", "d-flex gap-2");

            __builder2.OpenElement(2, "div");
            __builder2.AddAttribute(3, "class", "d-flex flex-column gap-1 flex-grow-1");
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "flex-grow-1");
            __builder2.OpenComponent<ScomsDropdownList<short, DtoForSubjectsWithMark>>(6);
            __builder2.AddComponentParameter(7, "FloatingLabel", true);
            // The From list is shown read-only, yet its value stays bound to
            // MoveSubjectMark.FromSubjectId through the callback below.
            __builder2.AddComponentParameter(8, "ReadOnly", true);
            __builder2.AddComponentParameter(9, "Label", "From");
            __builder2.AddComponentParameter(10, "EnableFilter", true);
            __builder2.AddComponentParameter(11, "GetItemValue", new Func<DtoForSubjectsWithMark, short>(item => (short)item.SubjectId));
            __builder2.AddComponentParameter(12, "GetItemText", new Func<DtoForSubjectsWithMark, string>(item => item.SubjectName));
            __builder2.AddComponentParameter(13, "DataSource", (IEnumerable<DtoForSubjectsWithMark>)Subjects);
            __builder2.AddComponentParameter(14, "SelectedValue", MoveSubjectMark.FromSubjectId);
            __builder2.AddComponentParameter(15, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, new Action<short>(value => MoveSubjectMark.FromSubjectId = value)));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            // The From summary is always drawn. If FromSubjectId matches no subject, the lookup
            // yields null and the labels show only their captions.
            BuildSubjectMarkSummary(__builder2, 16, (short)MoveSubjectMark.FromSubjectId);
            __builder2.CloseElement();

            __builder2.OpenElement(17, "div");
            __builder2.AddAttribute(18, "class", "d-flex flex-column gap-1 flex-grow-1");
            __builder2.OpenElement(19, "div");
            // For optional subjects
            __builder2.OpenComponent<ScomsDropdownList<short, DtoForSubjectsWithMark>>(20);
            __builder2.AddComponentParameter(21, "FloatingLabel", true);
            __builder2.AddComponentParameter(22, "Label", "To");
            __builder2.AddComponentParameter(23, "Placeholder", "Subject");
            __builder2.AddComponentParameter(24, "EnableFilter", true);
            __builder2.AddComponentParameter(25, "GetItemValue", new Func<DtoForSubjectsWithMark, short>(item => (short)item.SubjectId));
            __builder2.AddComponentParameter(26, "GetItemText", new Func<DtoForSubjectsWithMark, string>(item => item.SubjectName));
            // Offers only optional subjects other than the current SubjectId. If Subjects is null,
            // DataSource is null, and a new list is built on every render.
            __builder2.AddComponentParameter(27, "DataSource", (IEnumerable<DtoForSubjectsWithMark>)Subjects?.Where(x => x.IsOptional && x.SubjectId != SubjectId).ToList());
            __builder2.AddComponentParameter(28, "SelectedValue", MoveSubjectMark.ToSubjectId);
            __builder2.AddComponentParameter(29, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, new Action<short>(value => MoveSubjectMark.ToSubjectId = value)));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            // The To summary appears only once a subject is picked; a ToSubjectId of zero or less
            // means nothing is chosen yet.
            if (MoveSubjectMark.ToSubjectId > 0)
            {
                BuildSubjectMarkSummary(__builder2, 30, (short)MoveSubjectMark.ToSubjectId);
            }
            __builder2.CloseElement();

            __builder2.CloseElement();
        }

        /// <summary>
        /// Finds the subject by id, which gives null when Subjects is null or nothing matches. The
        /// caller's sequence opens a region, so this helper can be called twice, with 16 and 30,
        /// and reuse its inner numbers 0 to 10 safely.
        /// </summary>
        private void BuildSubjectMarkSummary(RenderTreeBuilder __builder2, int sequence, short subjectId)
        {
            var subject = Subjects?.FirstOrDefault(x => x.SubjectId == subjectId);

            __builder2.OpenRegion(sequence);
            __builder2.OpenElement(0, "div");
            __builder2.AddAttribute(1, "class", "p-2 rounded-2");
            __builder2.AddAttribute(2, "style", "border: 1px solid lightgray");

            __builder2.OpenElement(3, "div");
            __builder2.AddAttribute(4, "class", "d-flex gap-1 justify-content-between");
            BuildMarkLabel(__builder2, 5, "Th (FM): ", subject?.TheoryFm);
            BuildMarkLabel(__builder2, 6, "Th (PM): ", subject?.TheoryPm);
            __builder2.CloseElement();

            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "d-flex gap-1 justify-content-between");
            BuildMarkLabel(__builder2, 9, "Pr (FM): ", subject?.PracticalFm);
            BuildMarkLabel(__builder2, 10, "Pr (PM): ", subject?.PracticalPm);
            __builder2.CloseElement();

            __builder2.CloseElement();
            __builder2.CloseRegion();
        }

        /// <summary>
        /// Renders the caption followed by the value in bold. For example, "Th (FM): " with 100
        /// shows "Th (FM): " then a bold 100, while a null value leaves the strong element empty.
        /// </summary>
        private void BuildMarkLabel(RenderTreeBuilder __builder2, int sequence, string caption, float? value)
        {
            __builder2.OpenRegion(sequence);
            __builder2.OpenElement(0, "label");
            __builder2.AddAttribute(1, "class", "scoms-label");
            __builder2.AddContent(2, caption);
            __builder2.OpenElement(3, "strong");
            // The cast to object selects the general AddContent overload, because a nullable float
            // has no overload of its own.
            __builder2.AddContent(4, (object)value);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseRegion();
        }
        #endregion

        #region MakEntry
        /// <summary>
        /// Binds a radio group to WithMarks, with true labelled "With Marks" and false "Without
        /// Marks". The two radios are built in a nested RenderFragment, which has its own builder,
        /// so its sequence numbers 4 to 11 are separate from the outer 0 to 3.
        /// </summary>
        private void BuildDisplayModeOption(RenderTreeBuilder __builder2)
        {
            __builder2.OpenComponent<ScomsRadioGroup<bool>>(0);
            __builder2.AddComponentParameter(1, "SelectedOption", WithMarks);
            __builder2.AddComponentParameter(2, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => WithMarks = value)));
            __builder2.AddComponentParameter(3, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<ScomsRadio<bool>>(4);
                __builder3.AddComponentParameter(5, "Value", true);
                __builder3.AddComponentParameter(6, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddMarkupContent(7, "With Marks")));
                __builder3.CloseComponent();

                __builder3.OpenComponent<ScomsRadio<bool>>(8);
                __builder3.AddComponentParameter(9, "Value", false);
                __builder3.AddComponentParameter(10, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddMarkupContent(11, "Without Marks")));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }
        #endregion
    }
}
