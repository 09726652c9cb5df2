/*
 * Builds the marks-entry screen directly on a RenderTreeBuilder. It first renders an exam header
 * whose callbacks clear or reload the component's state. Below that comes a card with a subject
 * picker, the chosen subject's theory and practical limit boxes, min and max totals, and an action
 * toolbar. The students' marks follow, as a sortable card list on mobile devices or as a column
 * grid elsewhere. Four dialogs come last, one each for deleting a subject's marks, moving marks
 * between subjects, choosing a print option and importing practical marks from evaluation; each is
 * toggled by its own flag and reports its close through a bool callback. A local FindSubject
 * lookup ties all of these to the Subjects list, and the numeric boxes write edits straight into
 * the subject and student objects they show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.Evalutaions;

namespace Allevik.Scoms.Examination.Components.MarksEntry;

public partial class MarksEntryComponent : ComponentBase
{
    /// <summary>
    /// Blazor calls this on every render. Every sequence number below is a fixed literal so that
    /// diffing can match each frame to the same place in the code between renders. Renumbering a
    /// frame, or reusing a number within one builder scope outside a loop, makes Blazor rebuild
    /// that content or mismatch it with other content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Returns the first subject whose SubjectId matches, or null when Subjects is null or has
        // no match. It scans the list each time, and this method calls it many times per render.
        // Because it takes the first match, it lands on the same entry that DistinctBy keeps for
        // the subject dropdown.
        DtoForSubjectsWithMark? FindSubject(int subjectId) =>
            Subjects?.FirstOrDefault(x => x.SubjectId == subjectId);

        // Renders one editable limit box and consumes five sequence numbers, from sequence to
        // sequence + 4. Callers must therefore leave a gap of at least five between calls. For
        // example, the call with 31 uses 31 through 35, and the next free number is 36. The
        // setValue delegate writes the edited value back onto the subject object, so no separate
        // save state is kept here.
        void AddMarksLimitBox(RenderTreeBuilder builder, int sequence, string label, float value, Action<float> setValue)
        {
            builder.OpenComponent<ScomsNumericTextBox<float>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "FloatingLabel", true);
            builder.AddComponentParameter(sequence + 3, "Value", value);
            builder.AddComponentParameter(sequence + 4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.CloseComponent();
        }

        // The header is wrapped in its own div and always renders, even while a spinner replaces
        // the card below.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "mt-1");
        __builder.OpenComponent<ExaminationHeadComponent>(2);
        __builder.AddComponentParameter(3, "ClassSectionByTeacher", true);
        // Any change of selection in the header clears the grid, so marks for a previous class or
        // exam are never left on screen.
        __builder.AddComponentParameter(4, "OnSelectionChanged", EventCallback.Factory.Create(this, new Action(ClearGrid)));
        // The Func type must match OnHandleRefreshButtonAsync's parameter list exactly. That list
        // is six shorts, five strings, two lists and one DtoForExamType, and it returns a Task.
        // Changing that method's signature means changing this type too.
        __builder.AddComponentParameter(5, "OnRefresh", new Func<short, short, short, short, short, short, string, string, string, string, string, List<DtoForStudentClasses>, List<DtoForExamType>, DtoForExamType, Task>(OnHandleRefreshButtonAsync));
        __builder.CloseComponent();
        __builder.CloseElement();

        // The saving spinner sits outside the ShowSpinner branch, so it can show above the card or
        // above the loading spinner at the same time.
        if (ShowSubmitSpinner)
        {
            __builder.OpenComponent<ScomsSpinner>(6);
            __builder.AddComponentParameter(7, "Centered", true);
            __builder.AddComponentParameter(8, "Label", "Saving Marks...");
            __builder.CloseComponent();
        }

        // While ShowSpinner is set, the whole card and the student area are replaced by a plain
        // spinner. The dialogs at the end still render.
        if (ShowSpinner)
        {
            __builder.OpenComponent<ScomsSpinner>(9);
            __builder.CloseComponent();
        }
        else
        {
            // This opens three nested divs: the card, its header and a flex row that stacks on
            // narrow screens. They are closed together after the toolbar.
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "card");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "card-header py-1 px-2");
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "d-flex flex-column flex-md-row gap-2");
            __builder.OpenElement(16, "div");
            // The subject picker works on short values, so SubjectId is narrowed with a cast. The
            // ids must fit in a short for the selected item to match.
            __builder.OpenComponent<ScomsDropdownList<short, DtoForSubjectsWithMark>>(17);
            __builder.AddComponentParameter(18, "Label", "Subject");
            __builder.AddComponentParameter(19, "EnableFilter", true);
            __builder.AddComponentParameter(20, "GetItemValue", new Func<DtoForSubjectsWithMark, short>(item => (short)item.SubjectId));
            __builder.AddComponentParameter(21, "GetItemText", new Func<DtoForSubjectsWithMark, string>(item => item.SubjectName));
            __builder.AddComponentParameter(22, "SelectedValue", SubjectId);
            // Picking a subject goes through OnSubjectChangedAsync, not a plain assignment, so the
            // change can trigger whatever reload that method does.
            __builder.AddComponentParameter(23, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, new Func<short, Task>(OnSubjectChangedAsync)));
            __builder.AddComponentParameter(24, "Placeholder", "Subject");
            // DistinctBy keeps the first entry for each SubjectId, so a subject listed more than
            // once appears only once. For example, entries with ids 5, 5 and 7 show as two items.
            __builder.AddComponentParameter(25, "DataSource", Subjects?.DistinctBy(x => x.SubjectId));
            __builder.CloseComponent();
            __builder.CloseElement();
            // Markup text frames like this carry the whitespace between elements, so the
            // inline-flex children keep the same spacing as in the markup layout.
            __builder.AddMarkupContent(26, "\n                ");
            // This container holds the subject badges and limit boxes. It is emitted even when
            // ShowStudents is false, so the layout keeps its place.
            __builder.OpenElement(27, "div");
            __builder.AddAttribute(28, "class", "d-flex gap-2 justify-content-between align-items-center");

            if (ShowStudents)
            {
                // A subject that is not found gives a null IsOptional. Comparing with true turns
                // that null into false, so no badge is shown.
                if (FindSubject(SubjectId)?.IsOptional == true)
                {
                    __builder.AddMarkupContent(29, "<div><span class=\"badge brand-background-color\">Optional</span></div>");
                }

                // Grade subjects show only a badge. Every other case, including a subject not
                // found in Subjects, falls to the else branch, which expects
                // FindSubject(SubjectId) to return a subject.
                if (FindSubject(SubjectId)?.IsGrade == true)
                {
                    __builder.AddMarkupContent(30, "<div><span class=\"badge brand-background-color\">Grade</span></div>");
                }
                else
                {
                    // Sequence 31 is used by this call for 31 to 35. The markup after it takes 36,
                    // and the next box starts at 37.
                    AddMarksLimitBox(__builder, 31, "Theory (FM)", FindSubject(SubjectId)!.TheoryFm,
                        value => FindSubject(SubjectId)!.TheoryFm = value);
                    __builder.AddMarkupContent(36, "\n                            ");
                    AddMarksLimitBox(__builder, 37, "Theory (PM)", FindSubject(SubjectId)!.TheoryPm,
                        value => FindSubject(SubjectId)!.TheoryPm = value);
                    // Practical limit boxes appear only when the subject's own PracticalFm is
                    // positive. A subject with PracticalFm of 0 shows only the two theory boxes.
                    if (FindSubject(SubjectId)!.PracticalFm > 0)
                    {
                        // These two calls use 42 to 46 and 47 to 51. That is why the next frame
                        // after this block starts at 52.
                        AddMarksLimitBox(__builder, 42, "Practical (FM)", FindSubject(SubjectId)!.PracticalFm,
                            value => FindSubject(SubjectId)!.PracticalFm = value);
                        AddMarksLimitBox(__builder, 47, "Practical (PM)", FindSubject(SubjectId)!.PracticalPm,
                            value => FindSubject(SubjectId)!.PracticalPm = value);
                    }
                }
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(52, "\n                ");
            __builder.OpenElement(53, "div");
            __builder.AddAttribute(54, "class", "d-flex gap-2 justify-content-between");

            // The Any check keeps Min and Max from running on an empty list, where they would
            // throw. A subject that is not found yields null, and null == false is false, so grade
            // subjects and unknown subjects show no totals.
            if (StudentsMarks?.Any() == true && FindSubject(SubjectId)?.IsGrade == false)
            {
                // Each student's total is TheoryMark plus PracticalMark. For example, students
                // with 40 + 10 and 30 + 5 give a maxMarks of 50 and a minMarks of 35. The boxes
                // are read-only and are recomputed from StudentsMarks on every render.
                float minMarks = StudentsMarks?.Min(x => x.TheoryMark + x.PracticalMark) ?? 0f;
                float maxMarks = StudentsMarks?.Max(x => x.TheoryMark + x.PracticalMark) ?? 0f;
                __builder.OpenComponent<ScomsNumericTextBox<float>>(55);
                __builder.AddComponentParameter(56, "Label", "Max Marks");
                __builder.AddComponentParameter(57, "LabelClass", "text-success");
                __builder.AddComponentParameter(58, "InputClass", "text-success");
                __builder.AddComponentParameter(59, "ReadOnly", true);
                __builder.AddComponentParameter(60, "Value", maxMarks);
                __builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<float>(this, value => maxMarks = value));
                __builder.CloseComponent();
                __builder.OpenComponent<ScomsNumericTextBox<float>>(62);
                __builder.AddComponentParameter(63, "Label", "Min Marks");
                __builder.AddComponentParameter(64, "LabelClass", "text-danger");
                __builder.AddComponentParameter(65, "InputClass", "text-danger");
                __builder.AddComponentParameter(66, "ReadOnly", true);
                __builder.AddComponentParameter(67, "Value", minMarks);
                __builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<float>(this, value => minMarks = value));
                __builder.CloseComponent();
            }

            __builder.CloseElement();

            // The toolbar depends on StudentMarkEntry.StudentsMarks, not on the StudentsMarks list
            // used by the grid and totals, so the two can show or hide independently.
            if (StudentMarkEntry?.StudentsMarks?.Any() == true)
            {
                // In the md-and-up row layout, the empty div with auto margins pushes the toolbar
                // to the right edge of the header.
                __builder.AddMarkupContent(69, "<div class=\"mx-auto\"></div>\n                    ");
                __builder.OpenElement(70, "div");
                __builder.AddAttribute(71, "class", "d-flex gap-1 align-items-end");
                // Search is offered only off mobile. Its input goes to MarksEntryGridView, the
                // grid reference captured when the desktop grid renders.
                if (!ScomsConfig.IsMobileDevice)
                {
                    __builder.OpenElement(72, "div");
                    __builder.AddAttribute(73, "class", "flex-grow-1");
                    __builder.OpenComponent<ScomsTextBox>(74);
                    __builder.AddComponentParameter(75, "Placeholder", "Search");
                    __builder.AddComponentParameter(76, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(e => MarksEntryGridView.Search(e))));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }

                // A null SubMenu or a null Actions list gives an empty list here, so no action
                // buttons appear rather than the loop failing.
                foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    // Because is binds tighter than && and && binds tighter than ||, this skips an
                    // action in three cases. PDF and Excel are skipped while ShowExportAction is
                    // false. The transfer action is skipped for users with neither admin role. The
                    // delete button is skipped on mobile devices.
                    if (!ShowExportAction && action.Key is "pdfAction" or "excelAction" ||
                        (!UserRoles.Contains("Org Admin") && !UserRoles.Contains("School Admin") && action.Key == "transferMarksAction") ||
                        action.Key == "deleteBtn" && ScomsConfig.IsMobileDevice)
                    {
                        continue;
                    }

                    // All buttons made in this loop reuse sequences 77 to 85. Blazor allows this
                    // inside a loop and matches the repeated frames by their order.
                    __builder.OpenComponent<ScomsButton>(77);
                    __builder.AddComponentParameter(78, "Title", action?.Title);
                    __builder.AddComponentParameter(79, "TooltipPosition", TooltipPosition.Bottom);
                    __builder.AddComponentParameter(80, "ButtonClass", action?.ButtonClass);
                    // The click handler and the disabled check both go through ActionService with
                    // this component. The click handler passes the action's Function, while the
                    // disabled check passes its Method.
                    __builder.AddComponentParameter(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                    __builder.AddComponentParameter(82, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    // The button's content is only an icon element whose class comes from the
                    // action's Icon, with the Title serving as its tooltip.
                    __builder.AddAttribute(83, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        __builder2.OpenElement(84, "i");
                        __builder2.AddAttribute(85, "class", action?.Icon);
                        __builder2.CloseElement();
                    }));
                    __builder.CloseComponent();
                }

                // The import button depends on StudentMarkEntry.PracticalFm, while the practical
                // limit boxes above read the subject's PracticalFm.
                if (StudentMarkEntry?.PracticalFm > 0)
                {
                    __builder.OpenElement(86, "div");
                    __builder.OpenComponent<ScomsButton>(87);
                    __builder.AddComponentParameter(88, "Title", "Import from evaluation");
                    // The button stays disabled once marks have come from evaluation, or while no
                    // students are shown.
                    __builder.AddComponentParameter(89, "IsDisabled", MarksFromEvaluation || !ShowStudents);
                    // Clicking does not import directly. It opens the confirmation dialog rendered
                    // at the end of this method, which then calls ImportFromEvaluationAsync.
                    __builder.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OpenImportFromEvaluationConfirmation)));
                    __builder.AddAttribute(91, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        __builder2.AddMarkupContent(92, "<i class=\"fa fa-download\"></i>");
                    }));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }

                if (!ScomsConfig.IsMobileDevice)
                {
                    __builder.OpenElement(93, "div");
                    __builder.OpenComponent<ScomsButton>(94);
                    __builder.AddComponentParameter(95, "Title", "Choose Columns");
                    // The column chooser belongs to the desktop grid, so like the search box it is
                    // left out on mobile devices.
                    __builder.AddComponentParameter(96, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => MarksEntryGridView.ShowColumnSelector())));
                    __builder.AddAttribute(97, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        __builder2.AddMarkupContent(98, "<i class=\"fa fa-table-columns\"></i>");
                    }));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }

            // These three closes end, in order, the flex row, the card header and the card opened
            // at the top of the else branch. The student area below sits outside the card.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            if (ShowStudents)
            {
                // While student details load, this spinner takes the place of both the mobile list
                // and the desktop grid. The card header stays visible above it.
                if (ShowDetailsSpinner)
                {
                    __builder.OpenComponent<ScomsSpinner>(99);
                    __builder.CloseComponent();
                }
                else
                {
                    if (ScomsConfig.IsMobileDevice)
                    {
                        __builder.OpenElement(100, "div");
                        __builder.AddAttribute(101, "class", "mt-1");
                        // The sort dropdown is bound to enum names as strings. GetItemValue turns
                        // each name back into its MarksSortType member, and GetItemText shows the
                        // member's description. Clearable allows the selection to be removed.
                        __builder.OpenComponent<ScomsDropdownList<MarksSortType, string>>(102);
                        __builder.AddComponentParameter(103, "EnableFilter", true);
                        __builder.AddComponentParameter(104, "Label", "Sort By");
                        __builder.AddComponentParameter(105, "FloatingLabel", true);
                        __builder.AddComponentParameter(106, "Clearable", true);
                        __builder.AddComponentParameter(107, "SelectedValue", MarksSortType);
                        // Sorting on mobile is handed to MarksSortTypeChanged, which is expected
                        // to reorder the list's FilteredStudentsMarks source.
                        __builder.AddComponentParameter(108, "SelectedValueChanged", EventCallback.Factory.Create<MarksSortType>(this, new Action<MarksSortType>(MarksSortTypeChanged)));
                        __builder.AddComponentParameter(109, "DataSource", Enum.GetNames(typeof(MarksSortType)));
                        __builder.AddComponentParameter(110, "GetItemValue", new Func<string, MarksSortType>(item => (MarksSortType)Enum.Parse(typeof(MarksSortType), item)));
                        __builder.AddComponentParameter(111, "GetItemText", new Func<string, string>(item => CYRODEX.Shared.Enum.EnumHelper.GetDescription((MarksSortType)Enum.Parse(typeof(MarksSortType), item))));
                        __builder.AddComponentParameter(112, "Placeholder", "Sort By");
                        __builder.CloseComponent();
                        __builder.CloseElement();
                        __builder.OpenComponent<ScomsListViewComponent<DtoForStudentsMark>>(113);
                        __builder.AddComponentParameter(114, "Height", "94%");
                        // The mobile list shows FilteredStudentsMarks, while the desktop grid
                        // shows StudentsMarks, so sorting or filtering here does not touch the
                        // grid's source.
                        __builder.AddComponentParameter(115, "DataSource", FilteredStudentsMarks);
                        __builder.AddComponentParameter(116, "CssClass", "mt-1");
                        __builder.AddComponentParameter(117, "Style", "background-color: whitesmoke");
                        // Each student becomes a card showing the full name, academic number,
                        // gender and section. Below these come editable Theory and Practical
                        // boxes, and an optional summary row.
                        __builder.AddComponentParameter(118, "Template", (RenderFragment<DtoForStudentsMark>)(context => __builder2 =>
                        {
                            __builder2.AddMarkupContent(119, "\n                                ");
                            __builder2.OpenElement(120, "div");
                            __builder2.AddAttribute(121, "class", "card mb-1 p-1 rounded-3");
                            __builder2.AddAttribute(122, "style", "border: 1px solid lightgray");
                            __builder2.AddMarkupContent(123, "\n                                    ");
                            __builder2.OpenElement(124, "div");
                            __builder2.AddAttribute(125, "class", "d-flex gap-1");
                            __builder2.OpenElement(126, "div");
                            __builder2.AddAttribute(127, "class", "flex-grow-1");
                            __builder2.AddMarkupContent(128, "\n                                            ");
                            __builder2.OpenElement(129, "strong");
                            // Name parts are joined with single spaces. A missing middle name
                            // leaves two spaces between the first and last name.
                            __builder2.AddContent(130, context.StudentProfile?.FirstName);
                            __builder2.AddMarkupContent(131, " ");
                            __builder2.AddContent(132, context.StudentProfile?.MiddleName);
                            __builder2.AddMarkupContent(133, " ");
                            __builder2.AddContent(134, context.StudentProfile?.LastName);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(135, "\n                                            ");
                            __builder2.OpenElement(136, "div");
                            __builder2.AddMarkupContent(137, "\n                                                ");
                            __builder2.OpenElement(138, "span");
                            __builder2.AddAttribute(139, "class", "text-primary");
                            __builder2.AddContent(140, "RN: ");
                            __builder2.AddContent(141, context.StudentProfile?.AcademicNo);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(142, "\n                                                ");
                            __builder2.OpenElement(143, "span");
                            __builder2.AddAttribute(144, "class", "text-success");
                            __builder2.AddContent(145, "Gender: ");
                            __builder2.AddContent(146, context.StudentProfile?.Gender);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(147, "\n                                                ");
                            __builder2.OpenElement(148, "span");
                            __builder2.AddAttribute(149, "class", "brand-primary-color");
                            __builder2.AddContent(150, "Section: ");
                            __builder2.AddContent(151, context.StudentProfile?.Section);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(152, "\n                                            ");
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(153, "\n                                        ");
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(154, "\n                                        ");
                            __builder2.OpenElement(155, "div");
                            __builder2.OpenComponent<ScomsNumericTextBox<float>>(156);
                            __builder2.AddComponentParameter(157, "Label", "Theory");
                            // The null-conditional read with a 0 fallback shows 0 for a missing
                            // context. The ValueChanged lambdas, however, assume the context
                            // exists.
                            __builder2.AddComponentParameter(158, "Value", context?.TheoryMark ?? 0f);
                            // Edits write straight into the DtoForStudentsMark instance from the
                            // list. They change the shared StudentsMarks data without a separate
                            // copy.
                            __builder2.AddComponentParameter(159, "ValueChanged", EventCallback.Factory.Create<float>(this, value => context!.TheoryMark = value));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(160, "\n                                        ");
                            __builder2.OpenComponent<ScomsNumericTextBox<float>>(161);
                            __builder2.AddComponentParameter(162, "Label", "Practical");
                            __builder2.AddComponentParameter(163, "Value", context?.PracticalMark ?? 0f);
                            __builder2.AddComponentParameter(164, "ValueChanged", EventCallback.Factory.Create<float>(this, value => context!.PracticalMark = value));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(165, "\n                                    ");
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(166, "\n                                ");
                            // The summary row of total, mark type, grade system and grade point
                            // appears only when the entry has practical full marks above zero.
                            if (StudentMarkEntry?.PracticalFm > 0)
                            {
                                __builder2.AddMarkupContent(167, "\n                                    ");
                                __builder2.OpenElement(168, "div");
                                __builder2.AddAttribute(169, "class", "d-flex gap-1");
                                __builder2.OpenElement(170, "div");
                                __builder2.AddAttribute(171, "class", "flex-grow-1");
                                __builder2.AddMarkupContent(172, "\n                                            ");
                                __builder2.OpenElement(173, "strong");
                                __builder2.AddContent(174, context?.Total.ToString());
                                __builder2.CloseElement();
                                __builder2.AddMarkupContent(175, "\n                                            ");
                                __builder2.OpenElement(176, "span");
                                __builder2.AddAttribute(177, "class", "mx-2");
                                __builder2.AddContent(178, context?.MarkType.ToString());
                                __builder2.CloseElement();
                                __builder2.AddMarkupContent(179, "\n                                            ");
                                __builder2.OpenElement(180, "span");
                                __builder2.AddAttribute(181, "class", "mx-2");
                                __builder2.AddContent(182, context?.GradeSystem);
                                __builder2.CloseElement();
                                __builder2.AddMarkupContent(183, "\n                                            ");
                                __builder2.OpenElement(184, "span");
                                // N2 formats with two decimals in the current culture, so a
                                // GradePoint of 3.6 shows as 3.60.
                                __builder2.AddContent(185, context?.GradePoint.ToString("N2"));
                                __builder2.CloseElement();
                                __builder2.AddMarkupContent(186, "\n                                        ");
                                __builder2.CloseElement();
                                __builder2.AddMarkupContent(187, "\n                                    ");
                                __builder2.CloseElement();
                                __builder2.AddMarkupContent(188, "\n                                ");
                            }

                            __builder2.AddMarkupContent(189, "\n                            ");
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(190, "\n                            ");
                        }));
                        __builder.CloseComponent();
                    }
                    else
                    {
                        // The desktop grid binds StudentsMarks with sorting, hover and column
                        // selection enabled. The Choose Columns button and the search box drive it
                        // through the captured reference.
                        __builder.OpenComponent<ScomsGridView<DtoForStudentsMark>>(191);
                        __builder.AddComponentParameter(192, "DataSource", StudentsMarks);
                        __builder.AddComponentParameter(193, "AllowColumnsSelection", true);
                        __builder.AddComponentParameter(194, "EmptyMessage", "No mark sheet report available");
                        __builder.AddComponentParameter(195, "MaxHeight", "60vh");
                        __builder.AddComponentParameter(196, "EnableSorting", true);
                        __builder.AddComponentParameter(197, "EnableHover", true);
                        __builder.AddAttribute(198, "ChildContent", (RenderFragment)(__builder2 =>
                        {
                            __builder2.OpenComponent<GridColumns>(199);
                            __builder2.AddAttribute(200, "ChildContent", (RenderFragment)(__builder3 =>
                            {
                                // The Name column binds by field name, so StudentName must stay a
                                // property of DtoForStudentsMark for this column to fill.
                                __builder3.OpenComponent<GridColumn>(202);
                                __builder3.AddComponentParameter(203, "Heading", "Name");
                                __builder3.AddComponentParameter(204, "Field", "StudentName");
                                __builder3.CloseComponent();
                                // A grade subject takes a grade per student; any other takes theory and, when it has
                                // practical full marks, practical marks, each with its absent box.
                                if (FindSubject(SubjectId)?.IsGrade == true)
                                {
                                    __builder3.OpenComponent<GridColumn>(205);
                                    __builder3.AddComponentParameter(206, "Heading", "Grade");
                                    // Grade cells come from GradeColumnTemplate, cast to
                                    // RenderFragment<object> as the column's Template parameter
                                    // expects.
                                    __builder3.AddComponentParameter(207, "Template", (RenderFragment<object>)GradeColumnTemplate);
                                    __builder3.CloseComponent();
                                }
                                else
                                {
                                    __builder3.OpenComponent<GridColumn>(208);
                                    __builder3.AddComponentParameter(209, "Heading", "Theory");
                                    // Theory gets both a custom heading template and a cell
                                    // template. The Heading text remains for uses such as the
                                    // column chooser.
                                    __builder3.AddComponentParameter(210, "HeadingTemplate", (RenderFragment)TheoryMarksHeader);
                                    __builder3.AddComponentParameter(211, "Template", (RenderFragment<object>)TheoryMarksColumnTemplate);
                                    __builder3.CloseComponent();
                                    __builder3.OpenComponent<GridColumn>(212);
                                    __builder3.AddComponentParameter(213, "Heading", "Th Absent");
                                    __builder3.AddComponentParameter(214, "Template", (RenderFragment<object>)ThAbsentColumnTemplate);
                                    __builder3.CloseComponent();
                                    // Practical and practical-absent columns follow the same
                                    // PracticalFm check as the import button, so they appear and
                                    // disappear together.
                                    if (StudentMarkEntry?.PracticalFm > 0)
                                    {
                                        __builder3.OpenComponent<GridColumn>(215);
                                        __builder3.AddComponentParameter(216, "Heading", "Practical");
                                        __builder3.AddComponentParameter(217, "HeadingTemplate", (RenderFragment)PracticalMarksHeader);
                                        __builder3.AddComponentParameter(218, "Template", (RenderFragment<object>)PracticalMarksColumnTemplate);
                                        __builder3.CloseComponent();
                                        __builder3.OpenComponent<GridColumn>(219);
                                        __builder3.AddComponentParameter(220, "Heading", "Pr Absent");
                                        __builder3.AddComponentParameter(221, "Template", (RenderFragment<object>)PrAbsentColumnTemplate);
                                        __builder3.CloseComponent();
                                    }
                                }
                            }));
                            __builder2.CloseComponent();
                        }));
                        // The reference capture must come after the grid's parameters and child
                        // content and before CloseComponent. It fills MarksEntryGridView, which
                        // the search box and column chooser call.
                        __builder.AddComponentReferenceCapture(333, CaptureMarksEntryGridView);
                        __builder.CloseComponent();
                    }
                }
            }
        }

        // The delete confirmation always renders and is shown only by
        // ShowDeleteConfirmationDialog. DeleteSubjectMarksAsync receives the dialog's bool on
        // close, and the primary button's text and disabled state come from component state.
        __builder.OpenComponent<ScomsDialog>(334);
        __builder.AddComponentParameter(335, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(DeleteSubjectMarksAsync)));
        __builder.AddComponentParameter(336, "PrimaryButtonText", DeleteBtnText);
        __builder.AddComponentParameter(337, "DisablePrimaryButton", DisableDeleteBtn);
        __builder.AddComponentParameter(338, "ShowDialog", ShowDeleteConfirmationDialog);
        __builder.AddAttribute(339, "Title", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(340, "Confirmation");
        }));
        __builder.AddAttribute(341, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddMarkupContent(342, "\n        Are you sure you want to delete the marks for ");
            // The question names the current subject. A subject that is not found leaves the
            // sentence without a name.
            __builder2.AddContent(343, FindSubject(SubjectId)?.SubjectName);
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(344, "\n\n");
        __builder.OpenComponent<ScomsDialog>(345);
        __builder.AddComponentParameter(346, "PrimaryButtonText", MarksTransferDialogPrimaryBtnText);
        // ValidateMarkTransfer runs on every render, so the primary button is re-enabled or
        // disabled as the From and To choices change.
        __builder.AddComponentParameter(347, "DisablePrimaryButton", DisableMarksTransferDialogPrimaryBtn || !ValidateMarkTransfer());
        __builder.AddComponentParameter(348, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(HandleMarksTransferDialogAsync)));
        __builder.AddComponentParameter(349, "ShowDialog", ShowMarksTransferDialog);
        __builder.AddAttribute(350, "Title", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(351, "Marks Transfer");
        }));
        __builder.AddAttribute(352, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(353, "div");
            __builder2.AddAttribute(354, "class", "d-flex gap-2");
            __builder2.OpenElement(355, "div");
            __builder2.AddAttribute(356, "class", "d-flex flex-column gap-1 flex-grow-1");
            __builder2.OpenElement(357, "div");
            __builder2.AddAttribute(358, "class", "flex-grow-1");
            __builder2.OpenComponent<ScomsDropdownList<short, DtoForSubjectsWithMark>>(359);
            __builder2.AddComponentParameter(360, "FloatingLabel", true);
            // The source subject is shown read-only. Its list is the full Subjects list without
            // DistinctBy, and its value comes from MoveSubjectMark.FromSubjectId.
            __builder2.AddComponentParameter(361, "ReadOnly", true);
            __builder2.AddComponentParameter(362, "Label", "From");
            __builder2.AddComponentParameter(363, "EnableFilter", true);
            __builder2.AddComponentParameter(364, "GetItemValue", new Func<DtoForSubjectsWithMark, short>(item => (short)item.SubjectId));
            __builder2.AddComponentParameter(365, "GetItemText", new Func<DtoForSubjectsWithMark, string>(item => item.SubjectName));
            __builder2.AddComponentParameter(366, "DataSource", Subjects);
            __builder2.AddComponentParameter(367, "SelectedValue", MoveSubjectMark.FromSubjectId);
            __builder2.AddComponentParameter(368, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => MoveSubjectMark.FromSubjectId = value));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(369, "\n                ");
            __builder2.OpenElement(370, "div");
            __builder2.AddAttribute(371, "class", "p-2 rounded-2");
            __builder2.AddAttribute(372, "style", "border: 1px solid lightgray");
            __builder2.OpenElement(373, "div");
            __builder2.AddAttribute(374, "class", "d-flex gap-1 justify-content-between");
            __builder2.OpenElement(375, "label");
            __builder2.AddAttribute(376, "class", "scoms-label");
            __builder2.AddContent(377, "Th (FM): ");
            __builder2.OpenElement(378, "strong");
            // The source's theory and practical limits are read through FindSubject, so unknown
            // ids show empty values instead of failing.
            __builder2.AddContent(379, FindSubject(MoveSubjectMark.FromSubjectId)?.TheoryFm);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(380, "\n                        ");
            __builder2.OpenElement(381, "label");
            __builder2.AddAttribute(382, "class", "scoms-label");
            __builder2.AddContent(383, "Th (PM): ");
            __builder2.OpenElement(384, "strong");
            __builder2.AddContent(385, FindSubject(MoveSubjectMark.FromSubjectId)?.TheoryPm);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(386, "\n                    ");
            __builder2.OpenElement(387, "div");
            __builder2.AddAttribute(388, "class", "d-flex gap-1 justify-content-between");
            __builder2.OpenElement(389, "label");
            __builder2.AddAttribute(390, "class", "scoms-label");
            __builder2.AddContent(391, "Pr (FM): ");
            __builder2.OpenElement(392, "strong");
            __builder2.AddContent(393, FindSubject(MoveSubjectMark.FromSubjectId)?.PracticalFm);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(394, "\n                        ");
            __builder2.OpenElement(395, "label");
            __builder2.AddAttribute(396, "class", "scoms-label");
            __builder2.AddContent(397, "Pr (PM): ");
            __builder2.OpenElement(398, "strong");
            __builder2.AddContent(399, FindSubject(MoveSubjectMark.FromSubjectId)?.PracticalPm);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(400, "\n\n            ");
            __builder2.OpenElement(401, "div");
            __builder2.AddAttribute(402, "class", "d-flex flex-column gap-1 flex-grow-1");
            __builder2.OpenElement(403, "div");
            __builder2.OpenComponent<ScomsDropdownList<short, DtoForSubjectsWithMark>>(404);
            __builder2.AddComponentParameter(405, "FloatingLabel", true);
            __builder2.AddComponentParameter(406, "Label", "To");
            __builder2.AddComponentParameter(407, "Placeholder", "Subject");
            __builder2.AddComponentParameter(408, "EnableFilter", true);
            __builder2.AddComponentParameter(409, "GetItemValue", new Func<DtoForSubjectsWithMark, short>(item => (short)item.SubjectId));
            __builder2.AddComponentParameter(410, "GetItemText", new Func<DtoForSubjectsWithMark, string>(item => item.SubjectName));
            // Targets are limited to optional subjects other than the one being edited, so marks
            // cannot be moved onto the same subject.
            __builder2.AddComponentParameter(411, "DataSource", Subjects?.Where(x => x.IsOptional && x.SubjectId != SubjectId).ToList());
            __builder2.AddComponentParameter(412, "SelectedValue", MoveSubjectMark.ToSubjectId);
            __builder2.AddComponentParameter(413, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => MoveSubjectMark.ToSubjectId = value));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            // A ToSubjectId of 0 means no target is chosen, so the target's limits panel is left
            // out until one is picked.
            if (MoveSubjectMark.ToSubjectId > 0)
            {
                __builder2.OpenElement(414, "div");
                __builder2.AddAttribute(415, "class", "p-2 rounded-2");
                __builder2.AddAttribute(416, "style", "border: 1px solid lightgray");
                __builder2.OpenElement(417, "div");
                __builder2.AddAttribute(418, "class", "d-flex gap-1 justify-content-between");
                __builder2.OpenElement(419, "label");
                __builder2.AddAttribute(420, "class", "scoms-label");
                __builder2.AddContent(421, "Th (FM): ");
                __builder2.OpenElement(422, "strong");
                __builder2.AddContent(423, FindSubject(MoveSubjectMark.ToSubjectId)?.TheoryFm);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(424, "\n                            ");
                __builder2.OpenElement(425, "label");
                __builder2.AddAttribute(426, "class", "scoms-label");
                __builder2.AddContent(427, "Th (PM): ");
                __builder2.OpenElement(428, "strong");
                __builder2.AddContent(429, FindSubject(MoveSubjectMark.ToSubjectId)?.TheoryPm);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(430, "\n                        ");
                __builder2.OpenElement(431, "div");
                __builder2.AddAttribute(432, "class", "d-flex gap-1 justify-content-between");
                __builder2.OpenElement(433, "label");
                __builder2.AddAttribute(434, "class", "scoms-label");
                __builder2.AddContent(435, "Pr (FM): ");
                __builder2.OpenElement(436, "strong");
                __builder2.AddContent(437, FindSubject(MoveSubjectMark.ToSubjectId)?.PracticalFm);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(438, "\n                            ");
                __builder2.OpenElement(439, "label");
                __builder2.AddAttribute(440, "class", "scoms-label");
                __builder2.AddContent(441, "Pr (PM): ");
                __builder2.OpenElement(442, "strong");
                __builder2.AddContent(443, FindSubject(MoveSubjectMark.ToSubjectId)?.PracticalPm);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }

            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(444, "\n\n");
        __builder.OpenComponent<ScomsDialog>(445);
        __builder.AddComponentParameter(446, "PrimaryButtonText", "Print");
        __builder.AddComponentParameter(447, "SecondaryButtonText", "Cancel");
        // The print dialog hands its bool result to ExportToPdfAsync, which can then read
        // WithMarks as chosen in the radio group.
        __builder.AddComponentParameter(448, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(ExportToPdfAsync)));
        __builder.AddComponentParameter(449, "ShowDialog", ShowPrintConfirmationDialog);
        __builder.AddAttribute(450, "Title", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(451, "Print Option");
        }));
        __builder.AddAttribute(452, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<ScomsRadioGroup<bool>>(453);
            // The two radios map With Marks to true and Without Marks to false, and each change is
            // stored in WithMarks.
            __builder2.AddComponentParameter(454, "SelectedOption", WithMarks);
            __builder2.AddComponentParameter(455, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, value => WithMarks = value));
            __builder2.AddAttribute(456, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<ScomsRadio<bool>>(457);
                __builder3.AddComponentParameter(458, "Value", true);
                __builder3.AddAttribute(459, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddMarkupContent(460, "\n                With Marks\n            ");
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(461, "\n            ");
                __builder3.OpenComponent<ScomsRadio<bool>>(462);
                __builder3.AddComponentParameter(463, "Value", false);
                __builder3.AddAttribute(464, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddMarkupContent(465, "\n                Without Marks\n            ");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(466, "\n\n");
        __builder.OpenComponent<ScomsDialog>(467);
        __builder.AddComponentParameter(468, "PrimaryButtonText", "Import");
        // Confirming the import calls ImportFromEvaluationAsync with the dialog's bool. The note
        // below warns that the import replaces the practical marks already entered.
        __builder.AddComponentParameter(469, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(ImportFromEvaluationAsync)));
        __builder.AddComponentParameter(470, "ShowDialog", ShowImportMarksFromEvaluationDialog);
        __builder.AddAttribute(471, "Title", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(472, "Import Marks");
        }));
        __builder.AddAttribute(473, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddMarkupContent(474, "<p>Are you sure you want to import marks from evaluation?</p>\n        ");
            __builder2.AddMarkupContent(475, "<p class=\"text-danger\">Note: This will overwrite the existing practical marks.</p>");
        }));
        __builder.CloseComponent();
    }
}
