/*
 * Builds the filter panel of the evaluation result view as a Blazor render tree. It holds
 * dropdowns for year, class, section and exam type, an all-classes checkbox, Result and Publish
 * radio groups, and GPA and due-amount filters whose number boxes appear only for certain filter
 * types. Most controls are bound both ways to a member of EvaluationFilter, so a choice is written
 * straight into that shared object and the component renders again from it. The class checkbox and
 * the class dropdown instead go through OnClassCheckBoxChanged and OnClassChanged, and GPA typing
 * also goes through OnFromGpaInput and OnToGpaInput. Years, Classes, FilteredSections, ExamTypes
 * and IsAllClass are read at render time, so each dropdown shows whatever those members hold at
 * that moment.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Utilities;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;

public partial class ResultComponent : ComponentBase
{
    /// <summary>
    /// Writes the filter controls into the builder it is given and returns nothing; all input comes
    /// from component state. Each Open call is paired with a Close call at the same nesting level.
    /// The sequence numbers 549 to 722 are fixed literals that the renderer uses to match frames
    /// between renders, so a new control needs its own unused literal rather than a reused or
    /// computed one.
    /// </summary>
    private void RenderFilterOptions(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
    {
        // The Year dropdown sits alone in a plain div wrapper with no layout class.
        __builder2.OpenElement(549, "div");
        // ScomsDropdownList takes the selected value type first (short here) and the item type
        // second (DtoForYear), and the two item functions below must return those types.
        __builder2.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<short, CYRODEX.Shared.Scoms.DtoForYear>>(550);
        __builder2.AddComponentParameter(551, "Label", (object) "Year");
        __builder2.AddComponentParameter(552, "EnableFilter", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(553, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // GetItemValue picks the short AyearId as each item's value, which is the same type as
        // EvaluationFilter.YearId, and GetItemText picks SYear as the text shown to the user.
        __builder2.AddComponentParameter(554, "GetItemValue", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForYear, short>) ((CYRODEX.Shared.Scoms.DtoForYear item) => item.AyearId)));
        __builder2.AddComponentParameter(555, "GetItemText", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForYear, string>) ((CYRODEX.Shared.Scoms.DtoForYear item) => item.SYear)));
        __builder2.AddComponentParameter(556, "Placeholder", (object) "Year");
        // The cast only fixes the parameter type to IEnumerable; the dropdown receives the Years
        // collection itself, and a null Years reaches it as null.
        __builder2.AddComponentParameter(557, "DataSource", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForYear>>((System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForYear>) this.Years));
        __builder2.AddComponentParameter(558, "SelectedValue", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>(this.EvaluationFilter.YearId));
        // The change callback assigns the chosen short straight into EvaluationFilter.YearId. It
        // is created with this component as receiver, so the component renders again after the
        // callback runs, and that render passes the new YearId back in as SelectedValue.
        __builder2.AddComponentParameter(559, "SelectedValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<short>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<short>((object) this, (System.Action<short>) (__value => this.EvaluationFilter.YearId = __value), this.EvaluationFilter.YearId))));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        // These whitespace strings only keep spacing between blocks in the output HTML and carry
        // no behaviour.
        __builder2.AddMarkupContent(560, "\n\n        ");
        // The my-2 block groups the all-classes checkbox with the Class dropdown, so both share
        // one vertical margin.
        __builder2.OpenElement(561, "div");
        __builder2.AddAttribute(562, "class", (object) "my-2");
        __builder2.OpenElement(563, "div");
        __builder2.OpenElement(564, "input");
        __builder2.AddAttribute(565, "type", (object) "checkbox");
        // The checked state is taken from IsAllClass on every render, so the box follows the flag
        // whichever code changes it.
        __builder2.AddAttribute(566, "checked", (object) this.IsAllClass);
        // OnClassCheckBoxChanged takes no arguments, so the ChangeEventArgs from the browser is
        // dropped and the handler cannot read the box's new checked value from this event.
        __builder2.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(567, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object) this, new System.Action(this.OnClassCheckBoxChanged)));
        __builder2.CloseElement();
        __builder2.AddMarkupContent(568, "\n                ");
        __builder2.AddMarkupContent(569, "<label class=\"scoms-label\">All Classes</label>");
        __builder2.CloseElement();
        __builder2.AddMarkupContent(570, "\n            ");
        __builder2.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<short, CYRODEX.Shared.Scoms.DtoForStudentClasses>>(571);
        __builder2.AddComponentParameter(572, "Label", (object) "Class");
        __builder2.AddComponentParameter(573, "EnableFilter", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // ReadOnly follows IsAllClass, and the Section dropdown below uses the same flag. While
        // the box is checked neither dropdown can be changed, and unchecking it unlocks both on
        // the next render.
        __builder2.AddComponentParameter(574, "ReadOnly", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.IsAllClass));
        __builder2.AddComponentParameter(575, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(576, "GetItemValue", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForStudentClasses, short>) ((CYRODEX.Shared.Scoms.DtoForStudentClasses item) => item.ClassId)));
        __builder2.AddComponentParameter(577, "GetItemText", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForStudentClasses, string>) ((CYRODEX.Shared.Scoms.DtoForStudentClasses item) => item.ClassName)));
        // ClassId is nullable but this dropdown's value type is short, so Value is read here.
        // EvaluationFilter.ClassId must hold a value whenever this renders, because reading Value
        // on an empty nullable throws InvalidOperationException.
        __builder2.AddComponentParameter(578, "SelectedValue", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>(this.EvaluationFilter.ClassId.Value));
        // A class choice is not assigned inline as the other dropdowns do; the new id is handed to
        // OnClassChanged, which is the only path by which this control changes state.
        __builder2.AddComponentParameter(579, "SelectedValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<short>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>((object) this, new System.Action<short>(this.OnClassChanged))));
        __builder2.AddComponentParameter(580, "Placeholder", (object) "Class");
        __builder2.AddComponentParameter(581, "DataSource", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForStudentClasses>>((System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForStudentClasses>) this.Classes));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(582, "\n        ");
        __builder2.OpenElement(583, "div");
        __builder2.AddAttribute(584, "class", (object) "mb-2");
        // Section uses short? as its value type, so the selected section can be empty.
        // GetItemValue wraps the non-nullable SectionID in a short? to match that type.
        __builder2.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<short?, CYRODEX.Shared.Scoms.DtoForStudentSection>>(585);
        __builder2.AddComponentParameter(586, "EnableFilter", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(587, "Label", (object) "Section");
        __builder2.AddComponentParameter(588, "ReadOnly", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.IsAllClass));
        __builder2.AddComponentParameter(589, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(590, "GetItemValue", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForStudentSection, short?>) ((CYRODEX.Shared.Scoms.DtoForStudentSection item) => new short?(item.SectionID))));
        __builder2.AddComponentParameter(591, "GetItemText", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForStudentSection, string>) ((CYRODEX.Shared.Scoms.DtoForStudentSection item) => item.SectionName)));
        __builder2.AddComponentParameter(592, "Placeholder", (object) "Section");
        // Items come from FilteredSections rather than from a full list, so the sections offered
        // depend on how that member is filled.
        __builder2.AddComponentParameter(593, "DataSource", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForStudentSection>>((System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForStudentSection>) this.FilteredSections));
        __builder2.AddComponentParameter(594, "SelectedValue", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short?>(this.EvaluationFilter.SectionId));
        // Bound both ways to EvaluationFilter.SectionId, and a null value is stored as is.
        __builder2.AddComponentParameter(595, "SelectedValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<short?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short?>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<short?>((object) this, (System.Action<short?>) (__value => this.EvaluationFilter.SectionId = __value), this.EvaluationFilter.SectionId))));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(596, "\n        ");
        __builder2.OpenElement(597, "div");
        __builder2.AddAttribute(598, "class", (object) "mb-2");
        __builder2.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<short, CYRODEX.Shared.Scoms.DtoForExamType>>(599);
        __builder2.AddComponentParameter(600, "Label", (object) "Exam Type");
        __builder2.AddComponentParameter(601, "EnableFilter", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(602, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(603, "GetItemValue", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForExamType, short>) ((CYRODEX.Shared.Scoms.DtoForExamType item) => item.ExamTypeID)));
        __builder2.AddComponentParameter(604, "GetItemText", (object) ((System.Func<CYRODEX.Shared.Scoms.DtoForExamType, string>) ((CYRODEX.Shared.Scoms.DtoForExamType item) => item.ExamType)));
        __builder2.AddComponentParameter(605, "Placeholder", (object) "Exam Type");
        // The exam-type DataSource is built in steps. The builder, sequence 606 and the parameter
        // name are held in locals, the list is filtered, and then the parameter is added, so its
        // frame keeps the same place as DataSource in the other dropdowns.
        Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder examTypeBuilder = __builder2;
        int dataSourceSequence = 606;
        string dataSourceName = "DataSource";
        System.Collections.Generic.List<CYRODEX.Shared.Scoms.DtoForExamType> examTypes = this.ExamTypes;
        System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForExamType> activeExamTypes;
        // A null ExamTypes list gives the dropdown a null DataSource rather than an empty
        // sequence.
        if (examTypes == null)
        {
            activeExamTypes = null;
        }
        else
            activeExamTypes = System.Linq.Enumerable.Where<CYRODEX.Shared.Scoms.DtoForExamType>((System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForExamType>) examTypes, (System.Func<CYRODEX.Shared.Scoms.DtoForExamType, bool>) (x => x.IsActive));
        // Where is lazy, so the IsActive test runs each time the dropdown enumerates the sequence
        // and sees the list as it is at that moment. For example, three exam types with IsActive
        // true, false and true yield two items.
        examTypeBuilder.AddComponentParameter(dataSourceSequence, dataSourceName, (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<CYRODEX.Shared.Scoms.DtoForExamType>>(activeExamTypes));
        // ExamTypeId is a plain short bound both ways. If it holds the id of an inactive type, no
        // item in the filtered DataSource matches SelectedValue.
        __builder2.AddComponentParameter(607, "SelectedValue", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>(this.EvaluationFilter.ExamTypeId));
        __builder2.AddComponentParameter(608, "SelectedValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<short>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<short>((object) this, (System.Action<short>) (__value => this.EvaluationFilter.ExamTypeId = __value), this.EvaluationFilter.ExamTypeId))));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(609, "\n        ");
        // The Result block is a bordered box with a grey caption above a radio group.
        __builder2.OpenElement(610, "div");
        __builder2.AddAttribute(611, "class", (object) "p-2 px-2");
        __builder2.AddAttribute(612, "style", (object) "border: 1px solid lightgray; border-radius: 5px");
        // The caption is raw markup and is not a bound control.
        __builder2.AddMarkupContent(613, "<label class=\"scoms-label fw-normal\" style=\"color: gray\">Result</label>\n            ");
        // CreateScomsRadioGroup_1 receives the builder, its sequence numbers, the current
        // ResultFilter, a change callback that writes the chosen value back into
        // EvaluationFilter.ResultFilter, and child content that holds the radios.
        __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadioGroup_1<CYRODEX.Shared.Enum.ResultFilter>(__builder2, 614, 615, this.EvaluationFilter.ResultFilter, 616, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CYRODEX.Shared.Enum.ResultFilter>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<CYRODEX.Shared.Enum.ResultFilter>((object) this, (System.Action<CYRODEX.Shared.Enum.ResultFilter>) (__value => this.EvaluationFilter.ResultFilter = __value), this.EvaluationFilter.ResultFilter)), 617, (Microsoft.AspNetCore.Components.RenderFragment) (__builder3 =>
        {
          // Each ScomsRadio carries one ResultFilter value (All here, then Pass and Fail) with its
          // label as child content. These nested fragments are rendered with their own builders
          // (__builder3, __builder4), so their sequence numbers only order frames inside that
          // fragment.
          __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadio_2<CYRODEX.Shared.Enum.ResultFilter>(__builder3, 618, 619, ResultFilter.All, 620, (Microsoft.AspNetCore.Components.RenderFragment) (__builder4 =>
          {
            __builder4.AddMarkupContent(621, "\n                    All\n                ");
          }));
          __builder3.AddMarkupContent(622, "\n                ");
          __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadio_3<CYRODEX.Shared.Enum.ResultFilter>(__builder3, 623, 624, ResultFilter.Pass, 625, (Microsoft.AspNetCore.Components.RenderFragment) (__builder4 =>
          {
            __builder4.AddMarkupContent(626, "\n                    Pass\n                ");
          }));
          __builder3.AddMarkupContent(627, "\n                ");
          __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadio_4<CYRODEX.Shared.Enum.ResultFilter>(__builder3, 628, 629, ResultFilter.Fail, 630, (Microsoft.AspNetCore.Components.RenderFragment) (__builder4 =>
          {
            __builder4.AddMarkupContent(631, "\n                    Fail\n                ");
          }));
        }));
        __builder2.CloseElement();
        __builder2.AddMarkupContent(632, "\n        ");
        // The Publish block follows the same pattern as Result: a bordered box with a caption, and
        // a group bound to EvaluationFilter.PublishFilter with the values All, Published and
        // UnPublished.
        __builder2.OpenElement(633, "div");
        __builder2.AddAttribute(634, "class", (object) "my-2 px-2");
        __builder2.AddAttribute(635, "style", (object) "border: 1px solid lightgray; border-radius: 5px");
        __builder2.AddMarkupContent(636, "<label class=\"scoms-label fw-normal\" style=\"color: gray\">Publish</label>\n            ");
        __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadioGroup_5<CYRODEX.Shared.Enum.PublishFilterType>(__builder2, 637, 638, this.EvaluationFilter.PublishFilter, 639, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CYRODEX.Shared.Enum.PublishFilterType>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<CYRODEX.Shared.Enum.PublishFilterType>((object) this, (System.Action<CYRODEX.Shared.Enum.PublishFilterType>) (__value => this.EvaluationFilter.PublishFilter = __value), this.EvaluationFilter.PublishFilter)), 640, (Microsoft.AspNetCore.Components.RenderFragment) (__builder3 =>
        {
          __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadio_6<CYRODEX.Shared.Enum.PublishFilterType>(__builder3, 641, 642, PublishFilterType.All, 643, (Microsoft.AspNetCore.Components.RenderFragment) (__builder4 =>
          {
            __builder4.AddMarkupContent(644, "\n                    All\n                ");
          }));
          __builder3.AddMarkupContent(645, "\n                ");
          __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadio_7<CYRODEX.Shared.Enum.PublishFilterType>(__builder3, 646, 647, PublishFilterType.Published, 648, (Microsoft.AspNetCore.Components.RenderFragment) (__builder4 =>
          {
            __builder4.AddMarkupContent(649, "\n                    Published\n                ");
          }));
          __builder3.AddMarkupContent(650, "\n                ");
          __Blazor.Allevik.Scoms.Examination.Components.EvaluationReports.ResultComponent.TypeInference.CreateScomsRadio_8<CYRODEX.Shared.Enum.PublishFilterType>(__builder3, 651, 652, PublishFilterType.UnPublished, 653, (Microsoft.AspNetCore.Components.RenderFragment) (__builder4 =>
          {
            __builder4.AddMarkupContent(654, "\n                    UnPublished\n                ");
          }));
        }));
        __builder2.CloseElement();
        __builder2.AddMarkupContent(655, "\n        ");
        // The Gpa Type dropdown uses FilterType? as its value and plain strings as items.
        __builder2.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<CYRODEX.Shared.Enum.FilterType?, string>>(656);
        __builder2.AddComponentParameter(657, "EnableFilter", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder2.AddComponentParameter(658, "Label", (object) "Gpa Type");
        __builder2.AddComponentParameter(659, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // Clearable lets the user empty the choice. The FilterType? value type allows null, and
        // null is the state in which no GPA number box is rendered below.
        __builder2.AddComponentParameter(660, "Clearable", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // Enum.GetNames supplies every FilterType member, not a chosen subset, so a new FilterType
        // member also appears here and in the Due Type dropdown.
        __builder2.AddComponentParameter(661, "DataSource", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<string>>((System.Collections.Generic.IEnumerable<string>) System.Enum.GetNames(typeof (FilterType))));
        // Each item is an enum name that GetItemValue parses back to its member and wraps as
        // FilterType?; for example "GreaterThanGPA" becomes FilterType.GreaterThanGPA. Parsing
        // cannot fail here, because every name comes from GetNames on the same enum.
        __builder2.AddComponentParameter(662, "GetItemValue", (object) ((System.Func<string, FilterType?>) ((string item) => new FilterType?((CYRODEX.Shared.Enum.FilterType) System.Enum.Parse(typeof (FilterType), item)))));
        // The shown text is the enum description from EnumHelper.GetDescription, so the name is
        // parsed once more for every text lookup.
        __builder2.AddComponentParameter(663, "GetItemText", (object) ((System.Func<string, string>) ((string item) => CYRODEX.Shared.Enum.EnumHelper.GetDescription((System.Enum) (CYRODEX.Shared.Enum.FilterType) System.Enum.Parse(typeof (FilterType), item)))));
        __builder2.AddComponentParameter(664, "Placeholder", (object) "Gpa Type");
        __builder2.AddComponentParameter(665, "SelectedValue", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<CYRODEX.Shared.Enum.FilterType?>(this.EvaluationFilter.GpaFilterType));
        __builder2.AddComponentParameter(666, "SelectedValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<CYRODEX.Shared.Enum.FilterType?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CYRODEX.Shared.Enum.FilterType?>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<CYRODEX.Shared.Enum.FilterType?>((object) this, (System.Action<CYRODEX.Shared.Enum.FilterType?>) (__value => this.EvaluationFilter.GpaFilterType = __value), this.EvaluationFilter.GpaFilterType))));
        __builder2.CloseComponent();
        // The GPA boxes depend on GpaFilterType: nothing is rendered for null, a From/To pair for
        // GreaterThanGPA, and a single box for any other member.
        CYRODEX.Shared.Enum.FilterType? selectedType = this.EvaluationFilter.GpaFilterType;
            CYRODEX.Shared.Enum.FilterType comparedType;
        if (selectedType.HasValue)
        {
          selectedType = this.EvaluationFilter.GpaFilterType;
          comparedType = FilterType.GreaterThanGPA;
          // The HasValue term keeps a null from matching when GetValueOrDefault returns the enum
          // default; inside this branch it is always true.
          if (selectedType.GetValueOrDefault() == comparedType & selectedType.HasValue)
          {
            // Range case: two decimal boxes side by side (d-flex gap-1), bound to
            // GpaFilter.FromGpa and GpaFilter.ToGpa. This branch uses sequences 667–681 and the
            // single-box branch uses 682–689, so switching type replaces the block rather than
            // patching one into the other.
            __builder2.OpenElement(667, "div");
            __builder2.AddAttribute(668, "class", (object) "d-flex gap-1 mt-2");
            __builder2.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<decimal>>(669);
            // Both OnInput and ValueChanged are wired. OnInput calls OnFromGpaInput with the typed
            // number and GpaFilterType.Value, which is read when the input fires, not at render
            // time, and ValueChanged stores the number in FromGpa.
            __builder2.AddComponentParameter(670, "OnInput", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>((object) this, (System.Func<decimal, System.Threading.Tasks.Task>) (e => this.OnFromGpaInput(e, this.EvaluationFilter.GpaFilterType.Value)))));
            __builder2.AddComponentParameter(671, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddComponentParameter(672, "Label", (object) "From");
            __builder2.AddComponentParameter(673, "Value", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<decimal>(this.EvaluationFilter.GpaFilter.FromGpa));
            __builder2.AddComponentParameter(674, "ValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<decimal>((object) this, (System.Action<decimal>) (__value => this.EvaluationFilter.GpaFilter.FromGpa = __value), this.EvaluationFilter.GpaFilter.FromGpa))));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(675, "\n                    ");
            __builder2.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<decimal>>(676);
            // The To box sends its input to OnToGpaInput, which takes only the number; no filter
            // type is passed for the upper bound.
            __builder2.AddComponentParameter(677, "OnInput", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>((object) this, new System.Func<decimal, System.Threading.Tasks.Task>(this.OnToGpaInput))));
            __builder2.AddComponentParameter(678, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddComponentParameter(679, "Label", (object) "To");
            __builder2.AddComponentParameter(680, "Value", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<decimal>(this.EvaluationFilter.GpaFilter.ToGpa));
            __builder2.AddComponentParameter(681, "ValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<decimal>((object) this, (System.Action<decimal>) (__value => this.EvaluationFilter.GpaFilter.ToGpa = __value), this.EvaluationFilter.GpaFilter.ToGpa))));
            __builder2.CloseComponent();
            __builder2.CloseElement();
          }
          else
          {
            // Single-value case, for any non-null type other than GreaterThanGPA: one box whose
            // value is stored in FromGpa. ToGpa is not bound in this branch.
            __builder2.OpenElement(682, "div");
            __builder2.AddAttribute(683, "class", (object) "mt-2");
            __builder2.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<decimal>>(684);
            __builder2.AddComponentParameter(685, "OnInput", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>((object) this, (System.Func<decimal, System.Threading.Tasks.Task>) (e => this.OnFromGpaInput(e, this.EvaluationFilter.GpaFilterType.Value)))));
            __builder2.AddComponentParameter(686, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // GpaFilterType is non-null in this branch, so boxing it to Enum gives the member
            // itself, and its description becomes the box label.
            __builder2.AddComponentParameter(687, "Label", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CYRODEX.Shared.Enum.EnumHelper.GetDescription((System.Enum) this.EvaluationFilter.GpaFilterType)));
            __builder2.AddComponentParameter(688, "Value", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<decimal>(this.EvaluationFilter.GpaFilter.FromGpa));
            __builder2.AddComponentParameter(689, "ValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<decimal>((object) this, (System.Action<decimal>) (__value => this.EvaluationFilter.GpaFilter.FromGpa = __value), this.EvaluationFilter.GpaFilter.FromGpa))));
            __builder2.CloseComponent();
            __builder2.CloseElement();
          }
        }
        // The local is reloaded before each test, so every comparison sees the current
        // GpaFilterType.
        selectedType = this.EvaluationFilter.GpaFilterType;
        comparedType = FilterType.DueAmountZero;
        // The Due block is skipped only when GpaFilterType is DueAmountZero. For null,
        // GetValueOrDefault returns the enum default, which could equal DueAmountZero; the
        // HasValue term makes the comparison false, so the negation still renders the Due Type
        // dropdown when no GPA type is chosen.
        if (!(selectedType.GetValueOrDefault() == comparedType & selectedType.HasValue))
        {
          __builder2.OpenElement(690, "div");
          __builder2.AddAttribute(691, "class", (object) "mt-2");
          // The Due Type dropdown lists the same FilterType names, parsing and descriptions as Gpa
          // Type, and is bound both ways to EvaluationFilter.DueFilterType.
          __builder2.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<CYRODEX.Shared.Enum.FilterType?, string>>(692);
          __builder2.AddComponentParameter(693, "EnableFilter", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
          __builder2.AddComponentParameter(694, "Label", (object) "Due Type");
          __builder2.AddComponentParameter(695, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
          __builder2.AddComponentParameter(696, "Clearable", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
          __builder2.AddComponentParameter(697, "DataSource", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<string>>((System.Collections.Generic.IEnumerable<string>) System.Enum.GetNames(typeof (FilterType))));
          __builder2.AddComponentParameter(698, "GetItemValue", (object) ((System.Func<string, FilterType?>) ((string item) => new FilterType?((CYRODEX.Shared.Enum.FilterType) System.Enum.Parse(typeof (FilterType), item)))));
          __builder2.AddComponentParameter(699, "GetItemText", (object) ((System.Func<string, string>) ((string item) => CYRODEX.Shared.Enum.EnumHelper.GetDescription((System.Enum) (CYRODEX.Shared.Enum.FilterType) System.Enum.Parse(typeof (FilterType), item)))));
          __builder2.AddComponentParameter(700, "Placeholder", (object) "Due Type");
          __builder2.AddComponentParameter(701, "SelectedValue", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<CYRODEX.Shared.Enum.FilterType?>(this.EvaluationFilter.DueFilterType));
          __builder2.AddComponentParameter(702, "SelectedValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<CYRODEX.Shared.Enum.FilterType?>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CYRODEX.Shared.Enum.FilterType?>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<CYRODEX.Shared.Enum.FilterType?>((object) this, (System.Action<CYRODEX.Shared.Enum.FilterType?>) (__value => this.EvaluationFilter.DueFilterType = __value), this.EvaluationFilter.DueFilterType))));
          __builder2.CloseComponent();
          __builder2.CloseElement();
          // The same local now holds DueFilterType, and the amount boxes below depend on it the
          // way the GPA boxes depend on GpaFilterType: none for null.
          selectedType = this.EvaluationFilter.DueFilterType;
          if (selectedType.HasValue)
          {
            selectedType = this.EvaluationFilter.DueFilterType;
            comparedType = FilterType.GreaterThanGPA;
            // As with GPA, the GreaterThanGPA member selects the two-box range form, and any other
            // non-null member gets a single box.
            if (selectedType.GetValueOrDefault() == comparedType & selectedType.HasValue)
            {
              // Range case for dues: boxes bound to DueFilter.StartAmount and DueFilter.EndAmount
              // with plain two-way binding and no OnInput handler, unlike the GPA boxes.
              __builder2.OpenElement(703, "div");
              __builder2.AddAttribute(704, "class", (object) "d-flex gap-1 mt-2");
              // These boxes use double while the GPA boxes use decimal, matching the types of the
              // DueFilter and GpaFilter fields they bind to.
              __builder2.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<double>>(705);
              __builder2.AddComponentParameter(706, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
              __builder2.AddComponentParameter(707, "Label", (object) "From");
              __builder2.AddComponentParameter(708, "Value", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(this.EvaluationFilter.DueFilter.StartAmount));
              __builder2.AddComponentParameter(709, "ValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<double>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<double>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<double>((object) this, (System.Action<double>) (__value => this.EvaluationFilter.DueFilter.StartAmount = __value), this.EvaluationFilter.DueFilter.StartAmount))));
              __builder2.CloseComponent();
              __builder2.AddMarkupContent(710, "\n                        ");
              __builder2.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<double>>(711);
              __builder2.AddComponentParameter(712, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
              __builder2.AddComponentParameter(713, "Label", (object) "To");
              __builder2.AddComponentParameter(714, "Value", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(this.EvaluationFilter.DueFilter.EndAmount));
              __builder2.AddComponentParameter(715, "ValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<double>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<double>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<double>((object) this, (System.Action<double>) (__value => this.EvaluationFilter.DueFilter.EndAmount = __value), this.EvaluationFilter.DueFilter.EndAmount))));
              __builder2.CloseComponent();
              __builder2.CloseElement();
            }
            else
            {
              // Single-amount case: the label is the description of DueFilterType and the value is
              // stored in StartAmount; EndAmount is not bound here.
              __builder2.OpenElement(716, "div");
              __builder2.AddAttribute(717, "class", (object) "mt-2");
              __builder2.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<double>>(718);
              __builder2.AddComponentParameter(719, "FloatingLabel", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
              // DueFilterType is non-null in this branch, so boxing it to Enum gives the member
              // whose description becomes the label.
              __builder2.AddComponentParameter(720, "Label", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CYRODEX.Shared.Enum.EnumHelper.GetDescription((System.Enum) this.EvaluationFilter.DueFilterType)));
              __builder2.AddComponentParameter(721, "Value", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(this.EvaluationFilter.DueFilter.StartAmount));
              __builder2.AddComponentParameter(722, "ValueChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<double>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<double>((object) this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<double>((object) this, (System.Action<double>) (__value => this.EvaluationFilter.DueFilter.StartAmount = __value), this.EvaluationFilter.DueFilter.StartAmount))));
              __builder2.CloseComponent();
              __builder2.CloseElement();
            }
          }
        }
    }
}
