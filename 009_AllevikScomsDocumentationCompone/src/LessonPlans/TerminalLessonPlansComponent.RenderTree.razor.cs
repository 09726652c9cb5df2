/*
 * Builds the whole component UI by hand with a RenderTreeBuilder. It draws an export spinner, then
 * either a page spinner or a card of action buttons and filter dropdowns, then a mobile list or a
 * desktop grid of lesson plans, and after those three dialogs that are always in the tree and
 * shown by flags. The filter dropdowns read from TerminalLessonPlanFilter and call the handlers
 * that reload the dependent lists and the data. The entry dialog writes straight into
 * TerminalLessonPlan and runs a three-tab Previous/Next wizard through _activeTabId, PrevTab and
 * NextTabAsync. EnableSectionGroupsSelection decides whether section and group controls and
 * columns appear anywhere.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.Tabs;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using System.Text.Json;

namespace Allevik.Scoms.Documentation.Components.LessonPlans;

public partial class TerminalLessonPlansComponent : ComponentBase
{
    #region <-------------------------- Build Render Tree ------------------------>
    /// <summary>
    /// Every frame gets a literal sequence number so the renderer can match frames between renders
    /// and send only what changed. Each source position keeps its own number, and reusing one
    /// inside a loop is expected. If two different positions in the same builder shared a number,
    /// the diff could pair the wrong frames. If a position's number changed, the diff would treat
    /// it as new content and rebuild that subtree.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The export spinner sits outside the ShowSpinner branch, so it can show at the same time
        // as either the page spinner or the loaded card. Centered asks the spinner component to
        // place itself in the middle.
        if (ShowExportSpinner)
        {
            __builder.OpenComponent<ScomsSpinner>(0);
            __builder.AddComponentParameter(1, "Label", "Exporting...");
            __builder.AddComponentParameter(2, "Centered", true);
            __builder.CloseComponent();
        }

        // ShowSpinner is true while OnInitializedAsync loads, and it is cleared in that method's
        // finally block. While it is set, none of the card, filters, list or grid is built. The
        // three dialogs further down lie outside this if/else, so they are in the tree in both
        // states.
        if (ShowSpinner)
        {
            __builder.OpenComponent<ScomsSpinner>(3);
            __builder.CloseComponent();
        }
        else
        {
            // The card holds only the header row. The closes after both filter branches end it
            // before the list or grid starts, so the lesson plans render below the card rather
            // than inside it.
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "card");
            __builder.AddAttribute(6, "style", "border-top: 3px solid #002a5c");

            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "card-header py-1 px-2");

            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "d-flex gap-1 align-items-md-end flex-column flex-md-row");

            // This first group holds one button per sub-menu action. It sits ahead of either
            // filter layout, so the toolbar looks the same whichever branch
            // EnableSectionGroupsSelection picks.
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "d-flex gap-1");
            // The fallback to an empty collection keeps the loop from running when SubMenu or its
            // Actions is null. On mobile devices OnInitializedAsync has already removed the
            // actions keyed pdfBtn and excelBtn, so those buttons never appear here.
            foreach (var action in (SubMenu?.Actions ?? []))
            {
                __builder.OpenComponent<ScomsButton>(13);
                __builder.AddComponentParameter(14, "Title", action?.Title);
                __builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
                __builder.AddComponentParameter(16, "ButtonClass", action?.ButtonClass);
                // The lambda captures the foreach variable, and C# gives each iteration its own
                // copy, so every button calls ActionService with its own action's Function rather
                // than the last one. The header buttons pass no row, unlike the per-row buttons in
                // the list and the grid.
                __builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                // Whether each button is enabled is worked out on every render from the action's
                // Method, so a later render can change it. No teacher name or approval status is
                // passed here, unlike the row-level calls.
                __builder.AddComponentParameter(18, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                // The button body is only an icon element whose class comes from the action's
                // Icon, so an action with no Icon shows an empty icon.
                __builder.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(20, "i");
                    content.AddAttribute(21, "class", action?.Icon);
                    content.CloseElement();
                }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();

            // Two filter layouts follow, with separate sequence-number ranges. Without section
            // groups the bar shows Class, Exam Type, Subject and Search. With them it adds Section
            // and Group Type, between Class and Exam Type. Because the numbers differ, switching
            // EnableSectionGroupsSelection rebuilds the bar instead of patching it.
            if (!EnableSectionGroupsSelection)
            {
                __builder.OpenElement(22, "div");
                __builder.AddAttribute(23, "class", "d-flex gap-1 align-items-end");

                __builder.OpenElement(24, "div");
                __builder.AddAttribute(25, "class", "flex-grow-1 flex-md-grow-0");
                // The dropdown is typed by its key and its item, and the two Func parameters below
                // turn each DtoForStudentClasses into that int key and into its display text.
                __builder.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(26);
                __builder.AddComponentParameter(27, "Label", "Class");
                __builder.AddComponentParameter(28, "EnableFilter", true);
                __builder.AddComponentParameter(29, "Clearable", true);
                __builder.AddComponentParameter(30, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
                __builder.AddComponentParameter(31, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                // SelectedValue always reads from the filter. When handlers such as
                // OnGridClassChangedAsync set filter ids to the first loaded item, the dropdowns
                // show that choice on the next render with no separate binding.
                __builder.AddComponentParameter(32, "SelectedValue", TerminalLessonPlanFilter.ClassId);
                // Choosing a class runs OnGridClassChangedAsync, which reloads sections, groups,
                // subjects and exam types, resets the page to 1 and refreshes the plans. A value
                // of 0 takes that method's branch that empties the dependent lists and sets their
                // filter ids to 0.
                __builder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridClassChangedAsync));
                __builder.AddComponentParameter(34, "Placeholder", "Class");
                // DistinctBy keeps the first entry for each ClassId, so a class that appears more
                // than once in GridClasses is listed once. For example, two rows with ClassId 7
                // show as one option.
                __builder.AddComponentParameter(35, "DataSource", GridClasses.DistinctBy(x => x.ClassId));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.OpenElement(37, "div");
                __builder.AddAttribute(38, "class", "flex-grow-1 flex-md-grow-0");
                // ShowGridFilterSpinner is true while OnGridClassChangedAsync reloads the
                // dependent lists. Each dependent dropdown is replaced by a fixed 300 by 40 pixel
                // skeleton, so the user cannot pick from a stale list. The class dropdown is never
                // replaced.
                if (ShowGridFilterSpinner)
                {
                    __builder.OpenComponent<ScomsSkeleton>(39);
                    __builder.AddComponentParameter(40, "Width", "300px");
                    __builder.AddComponentParameter(41, "Height", "40px");
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ScomsDropdownList<int, DtoForExamType>>(42);
                    __builder.AddComponentParameter(43, "Label", "Exam Type");
                    __builder.AddComponentParameter(44, "EnableFilter", true);
                    __builder.AddComponentParameter(45, "Clearable", true);
                    __builder.AddComponentParameter(46, "GetItemValue", new Func<DtoForExamType, int>(item => item.ExamTypeId));
                    __builder.AddComponentParameter(47, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
                    __builder.AddComponentParameter(48, "SelectedValue", TerminalLessonPlanFilter.ExamTypeId);
                    __builder.AddComponentParameter(49, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnExamTypeChangedAsync));
                    __builder.AddComponentParameter(50, "Placeholder", "Exam Type");
                    // GridExamTypes depends on the level of the selected class. It is loaded in
                    // OnInitializedAsync and OnGridClassChangedAsync, and this dropdown only reads
                    // it.
                    __builder.AddComponentParameter(51, "DataSource", GridExamTypes);
                    __builder.CloseComponent();
                }
                // The first close ends the exam-type wrapper and the second ends the row opened
                // for Class and Exam Type.
                __builder.CloseElement();
                __builder.CloseElement();

                // The second row grows to fill the remaining width, so the spacer inside it can
                // push the search box to the far end.
                __builder.OpenElement(53, "div");
                __builder.AddAttribute(54, "class", "d-flex align-items-end gap-1 flex-grow-1");

                __builder.OpenElement(55, "div");
                __builder.AddAttribute(56, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    __builder.OpenComponent<ScomsSkeleton>(57);
                    __builder.AddComponentParameter(58, "Width", "300px");
                    __builder.AddComponentParameter(59, "Height", "40px");
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(60);
                    __builder.AddComponentParameter(61, "Label", "Subject");
                    __builder.AddComponentParameter(62, "EnableFilter", true);
                    __builder.AddComponentParameter(63, "Clearable", true);
                    __builder.AddComponentParameter(64, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
                    __builder.AddComponentParameter(65, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
                    __builder.AddComponentParameter(66, "SelectedValue", TerminalLessonPlanFilter.SubjectId);
                    __builder.AddComponentParameter(67, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSubjectChangedAsync));
                    __builder.AddComponentParameter(68, "Placeholder", "Subject");
                    // Subjects are deduplicated by SubjectId, like the classes. The
                    // null-conditional gives a null DataSource when GridSubjects is null, and what
                    // the dropdown then shows is up to the dropdown component.
                    __builder.AddComponentParameter(69, "DataSource", GridSubjects?.DistinctBy(x => x.SubjectId));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();

                // The empty div with auto horizontal margins takes up the free space in the flex
                // row, so the search box sits at the right edge from medium width up.
                __builder.AddMarkupContent(70, "<div class=\"mx-auto\"></div>");

                __builder.OpenElement(71, "div");
                __builder.AddAttribute(72, "class", "flex-grow-1 flex-md-grow-0");
                __builder.OpenComponent<ScomsTextBox>(73);
                __builder.AddComponentParameter(74, "Placeholder", "Search");
                // Every input event passes the current text to LessonPlanGlobalSearchAsync. The
                // search box has no bound value, so its text is not re-applied from component
                // state when the component re-renders.
                __builder.AddComponentParameter(75, "OnInput", EventCallback.Factory.Create<string>(this, e => LessonPlanGlobalSearchAsync(e)));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.CloseElement();
            }
            else
            {
                // Same layout as the branch above, plus Section and Group Type dropdowns. All four
                // dependent dropdowns share ShowGridFilterSpinner, so they turn into skeletons
                // together during a class change.
                __builder.OpenElement(76, "div");
                __builder.AddAttribute(77, "class", "d-flex gap-1 align-items-end");

                __builder.OpenElement(78, "div");
                __builder.AddAttribute(79, "class", "flex-grow-1 flex-md-grow-0");
                __builder.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(80);
                __builder.AddComponentParameter(81, "Label", "Class");
                __builder.AddComponentParameter(82, "EnableFilter", true);
                __builder.AddComponentParameter(83, "Clearable", true);
                __builder.AddComponentParameter(84, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
                __builder.AddComponentParameter(85, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                __builder.AddComponentParameter(86, "SelectedValue", TerminalLessonPlanFilter.ClassId);
                __builder.AddComponentParameter(87, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridClassChangedAsync));
                __builder.AddComponentParameter(88, "Placeholder", "Class");
                __builder.AddComponentParameter(89, "DataSource", GridClasses.DistinctBy(x => x.ClassId));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.OpenElement(91, "div");
                __builder.AddAttribute(92, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    __builder.OpenComponent<ScomsSkeleton>(93);
                    __builder.AddComponentParameter(94, "Width", "300px");
                    __builder.AddComponentParameter(95, "Height", "40px");
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ScomsDropdownList<int, DtoForStudentSection>>(96);
                    __builder.AddComponentParameter(97, "Label", "Section");
                    __builder.AddComponentParameter(98, "EnableFilter", true);
                    __builder.AddComponentParameter(99, "Clearable", true);
                    __builder.AddComponentParameter(100, "GetItemValue", new Func<DtoForStudentSection, int>(item => item.SectionID));
                    __builder.AddComponentParameter(101, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
                    __builder.AddComponentParameter(102, "SelectedValue", TerminalLessonPlanFilter.SectionId);
                    // Changing the section only sets SectionId, resets PageNumber to 1 and
                    // refreshes. Nothing else is reloaded, because the other lists depend on the
                    // class, not the section.
                    __builder.AddComponentParameter(103, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSectionChangedAsync));
                    __builder.AddComponentParameter(104, "Placeholder", "Section");
                    __builder.AddComponentParameter(105, "DataSource", GridSections);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(107, "div");
                __builder.AddAttribute(108, "class", "d-flex align-items-end gap-1");

                __builder.OpenElement(109, "div");
                __builder.AddAttribute(110, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    __builder.OpenComponent<ScomsSkeleton>(111);
                    __builder.AddComponentParameter(112, "Width", "300px");
                    __builder.AddComponentParameter(113, "Height", "40px");
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ScomsDropdownList<int, DtoForGroupType>>(114);
                    __builder.AddComponentParameter(115, "Label", "Group Type");
                    __builder.AddComponentParameter(116, "EnableFilter", true);
                    __builder.AddComponentParameter(117, "Clearable", true);
                    __builder.AddComponentParameter(118, "GetItemValue", new Func<DtoForGroupType, int>(item => item.GroupID));
                    __builder.AddComponentParameter(119, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
                    __builder.AddComponentParameter(120, "SelectedValue", TerminalLessonPlanFilter.GroupId);
                    // The group filter works like the section filter: it sets GroupId, goes back
                    // to page 1 and refreshes the plans, without touching the other dropdowns.
                    __builder.AddComponentParameter(121, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridGroupChangedAsync));
                    __builder.AddComponentParameter(122, "Placeholder", "Group Type");
                    __builder.AddComponentParameter(123, "DataSource", GridGroupTypes);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();

                __builder.OpenElement(125, "div");
                __builder.AddAttribute(126, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    __builder.OpenComponent<ScomsSkeleton>(127);
                    __builder.AddComponentParameter(128, "Width", "300px");
                    __builder.AddComponentParameter(129, "Height", "40px");
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ScomsDropdownList<int, DtoForExamType>>(130);
                    __builder.AddComponentParameter(131, "Label", "Exam Type");
                    __builder.AddComponentParameter(132, "EnableFilter", true);
                    __builder.AddComponentParameter(133, "Clearable", true);
                    __builder.AddComponentParameter(134, "GetItemValue", new Func<DtoForExamType, int>(item => item.ExamTypeId));
                    __builder.AddComponentParameter(135, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
                    __builder.AddComponentParameter(136, "SelectedValue", TerminalLessonPlanFilter.ExamTypeId);
                    __builder.AddComponentParameter(137, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnExamTypeChangedAsync));
                    __builder.AddComponentParameter(138, "Placeholder", "Exam Type");
                    __builder.AddComponentParameter(139, "DataSource", GridExamTypes);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(141, "div");
                __builder.AddAttribute(142, "class", "d-flex align-items-end gap-1 flex-grow-1");

                __builder.OpenElement(143, "div");
                __builder.AddAttribute(144, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    __builder.OpenComponent<ScomsSkeleton>(145);
                    __builder.AddComponentParameter(146, "Width", "300px");
                    __builder.AddComponentParameter(147, "Height", "40px");
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(148);
                    __builder.AddComponentParameter(149, "Label", "Subject");
                    __builder.AddComponentParameter(150, "EnableFilter", true);
                    __builder.AddComponentParameter(151, "Clearable", true);
                    __builder.AddComponentParameter(152, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
                    __builder.AddComponentParameter(153, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
                    __builder.AddComponentParameter(154, "SelectedValue", TerminalLessonPlanFilter.SubjectId);
                    __builder.AddComponentParameter(155, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSubjectChangedAsync));
                    __builder.AddComponentParameter(156, "Placeholder", "Subject");
                    __builder.AddComponentParameter(157, "DataSource", GridSubjects?.DistinctBy(x => x.SubjectId));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();

                __builder.AddMarkupContent(158, "<div class=\"mx-auto\"></div>");

                __builder.OpenElement(159, "div");
                __builder.AddAttribute(160, "class", "flex-grow-1 flex-md-grow-0");
                __builder.OpenComponent<ScomsTextBox>(161);
                __builder.AddComponentParameter(162, "Placeholder", "Search");
                __builder.AddComponentParameter(163, "OnInput", EventCallback.Factory.Create<string>(this, e => LessonPlanGlobalSearchAsync(e)));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.CloseElement();
            }

            // These three closes end the header's flex row, the card header and the card, in that
            // order. That is why the list or grid below is a sibling of the card.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            // Mobile devices get a card-style list with load-more. Other devices get a sortable,
            // paged grid. Only one of the two is in the tree, so the grid's component reference is
            // captured only on non-mobile renders.
            if (ScomsConfig.IsMobileDevice)
            {
                __builder.OpenComponent<ScomsListViewComponent<DtoForTerminalLessonPlan>>(164);
                // Tapping a list item opens the details dialog for that plan through
                // OpenLessonPlanDetails. The grid has no matching row click, and there the plans
                // are reached through the action buttons.
                __builder.AddComponentParameter(165, "OnListItemClick", EventCallback.Factory.Create<DtoForTerminalLessonPlan>(this, new Action<DtoForTerminalLessonPlan>(OpenLessonPlanDetails)));
                __builder.AddComponentParameter(166, "DividerWidth", "94%");
                __builder.AddComponentParameter(167, "DataSource", TerminalLessonPlans);
                // The total is read from the first returned row's TotalCount, since every row
                // carries it. A null or empty list gives 0. For example, 3 rows each reporting 42
                // give a total of 42.
                __builder.AddComponentParameter(168, "TotalCount", (int?)(TerminalLessonPlans?.FirstOrDefault()?.TotalCount ?? 0));
                // Load more calls OnLoadMoreAsync with a new page size. That copies the size into
                // the filter and refetches, so the list reloads as one larger page rather than
                // adding a second page.
                __builder.AddComponentParameter(169, "PageSize", ListViewPageSize);
                __builder.AddComponentParameter(170, "OnLoadMore", EventCallback.Factory.Create<int>(this, OnLoadMoreAsync));
                __builder.AddComponentParameter(171, "CssClass", "mt-1");
                __builder.AddComponentParameter(172, "Style", "background-color: whitesmoke");
                // The template is a RenderFragment of the plan type. For each list item the outer
                // lambda gets the plan as context, and the inner lambda writes that item's markup
                // into the builder passed to it.
                __builder.AddAttribute(173, "Template", (RenderFragment<DtoForTerminalLessonPlan>)(context => item =>
                {
                    item.OpenElement(174, "div");

                    item.OpenElement(175, "div");
                    item.AddAttribute(176, "class", "d-flex align-items-center justify-content-between mb-1");
                    item.OpenElement(177, "div");
                    item.AddMarkupContent(178, "<i class=\"fa fa-chalkboard-teacher\" style=\"color: darkslateblue\"></i>");
                    item.OpenElement(179, "span");
                    item.AddAttribute(180, "style", "color: darkslateblue");
                    item.AddContent(181, context?.TeacherName);
                    item.CloseElement();
                    item.CloseElement();
                    item.OpenElement(182, "span");
                    item.AddMarkupContent(183, "<i class=\"fa fa-clock\"></i>");
                    item.OpenElement(184, "span");
                    // Only the part of SubmissionDateInfo after the first comma is shown, with
                    // surrounding spaces trimmed. For example, "a, b" shows as "b".
                    item.AddContent(185, context.SubmissionDateInfo.Split(",")[1].Trim());
                    item.CloseElement();
                    item.CloseElement();
                    item.CloseElement();

                    item.OpenElement(186, "div");
                    item.AddAttribute(187, "class", "mb-2");
                    item.OpenElement(188, "p");
                    item.AddAttribute(189, "class", "m-0");
                    item.AddContent(190, "Class: ");
                    item.OpenElement(191, "strong");
                    item.AddContent(192, context?.ClassName);
                    item.CloseElement();
                    item.CloseElement();
                    item.OpenElement(193, "p");
                    item.AddAttribute(194, "class", "m-0");
                    item.AddContent(195, "Subject: ");
                    item.OpenElement(196, "strong");
                    item.AddContent(197, context?.SubjectName);
                    item.CloseElement();
                    item.CloseElement();
                    item.CloseElement();

                    item.OpenElement(198, "div");
                    item.AddAttribute(199, "class", "d-flex align-items-center justify-content-between");

                    item.OpenElement(200, "div");
                    item.AddAttribute(201, "class", "d-flex gap-1 align-items-center");
                    item.OpenElement(202, "span");
                    // The class, icon and label below all go through the same checks in the same
                    // order. An EstimatedPeriod of 0 means Default, null means Missing, and any
                    // other value means Modified when IsModified is set and Submitted otherwise.
                    // For example, EstimatedPeriod 5 with IsModified false gives the class
                    // "period-count submitted", the icon fa-people-carry-box and "(Submitted)".
                    // Zero is tested before null, and a null value fails the == 0 test, so the two
                    // cases never overlap.
                    item.AddAttribute(203, "class", "period-count " + (context.EstimatedPeriod == 0 ? "unmodified" : context.EstimatedPeriod == null ? "submission" : context.IsModified ? "modified" : "submitted"));
                    item.OpenElement(204, "i");
                    item.AddAttribute(205, "class", "fa " + (context.EstimatedPeriod == 0 ? "fa-cog" : context.EstimatedPeriod == null ? "fa-circle-exclamation" : context.IsModified ? "fa-pen-to-square" : "fa-people-carry-box"));
                    item.CloseElement();
                    item.AddContent(206, context.EstimatedPeriod == 0 ? "(Default)" : context.EstimatedPeriod == null ? "(Missing)" : context.IsModified ? "(Modified)" : "(Submitted)");
                    item.CloseElement();
                    // The extra badge appears only when the plan's EditDataLogs contains an entry
                    // with this plan's LessonPlanID. In that case it reads Edited with a tag icon,
                    // and the row's action buttons are disabled by the check further down.
                    if (context.EditDataLogs.Any(x => x.LessonPlanID == context.LessonPlanID))
                    {
                        item.OpenElement(207, "span");
                        item.AddAttribute(208, "class", "period-count submission");
                        item.OpenElement(209, "i");
                        item.AddAttribute(210, "class", "fa " + (context.EditDataLogs.Any(x => x.LessonPlanID == context.LessonPlanID) ? "fa-tag" : "fa-trash"));
                        item.CloseElement();
                        item.AddContent(211, context.EditDataLogs.Any(x => x.LessonPlanID == context.LessonPlanID) ? "Edited" : "Deleted");
                        item.CloseElement();
                    }
                    item.CloseElement();

                    item.OpenElement(212, "div");
                    item.AddAttribute(213, "class", "d-flex gap-1");
                    // The row buttons repeat the header's sub-menu actions but pass this plan as
                    // context, so ActionService knows which plan a button acts on.
                    foreach (var action in (SubMenu?.Actions ?? []))
                    {
                        item.OpenComponent<ScomsButton>(214);
                        item.AddComponentParameter(215, "Title", action?.Title);
                        item.AddComponentParameter(216, "TooltipPosition", TooltipPosition.Bottom);
                        item.AddComponentParameter(217, "ButtonClass", action?.ButtonClass);
                        item.AddComponentParameter(218, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(e => ActionService.HandleActionClick(this, action?.Function, context))));
                        // A row button is disabled when ActionService says so for this action's
                        // method, this teacher and this approval status, or when the plan has a
                        // matching edit-log entry. The == true turns the null that the
                        // null-conditional chain can produce into false.
                        item.AddComponentParameter(219, "IsDisabled", ActionService.DisableBtn(this, action?.Method, context?.TeacherName, context?.ApprovalStatus) || context?.EditDataLogs.Any(x => x.LessonPlanID == context.LessonPlanID) == true);
                        item.AddAttribute(220, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(221, "i");
                            content.AddAttribute(222, "class", action?.Icon);
                            content.CloseElement();
                        }));
                        item.CloseComponent();
                    }
                    item.CloseElement();

                    item.CloseElement();

                    item.CloseElement();
                }));
                __builder.CloseComponent();
            }
            else
            {
                // The desktop grid hands sorting and paging to OnLessonPlanSortAsync and
                // OnLessonPlanPageChangedAsync instead of sorting or paging in memory. The data it
                // shows is whatever page TerminalLessonPlans currently holds.
                __builder.OpenComponent<ScomsGridView<DtoForTerminalLessonPlan>>(256);
                __builder.AddComponentParameter(257, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForTerminalLessonPlan>.GridSort>(this, OnLessonPlanSortAsync));
                __builder.AddComponentParameter(258, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnLessonPlanPageChangedAsync));
                __builder.AddComponentParameter(259, "SortField", GridSort.Field);
                __builder.AddComponentParameter(260, "SortingMode", GridSort.SortingMode);
                __builder.AddComponentParameter(261, "EnableSorting", true);
                __builder.AddComponentParameter(262, "EnablePagination", true);
                __builder.AddComponentParameter(263, "EnableDynamicPagination", true);
                __builder.AddComponentParameter(264, "DataSource", TerminalLessonPlans);
                // Page size and current page come straight from the filter. Every filter handler
                // resets PageNumber to 1, so changing a filter moves the grid back to the first
                // page on the next render.
                __builder.AddComponentParameter(265, "PageSize", TerminalLessonPlanFilter.PageSize);
                __builder.AddComponentParameter(266, "CurrentPage", TerminalLessonPlanFilter.PageNumber);
                // The row total is taken from the first row's TotalCount, as in the mobile list.
                // An empty page reports 0 rows, which drives the grid's pager.
                __builder.AddComponentParameter(267, "TotalRows", TerminalLessonPlans?.FirstOrDefault()?.TotalCount ?? 0);
                __builder.AddAttribute(268, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(269);
                    grid.AddAttribute(270, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(271);
                        columns.AddComponentParameter(272, "Heading", "Class");
                        columns.AddComponentParameter(273, "Field", "ClassName");
                        columns.CloseComponent();

                        // The Section and Group Type columns follow the same flag as the filter
                        // bar, so the grid shows these columns only when the matching filters are
                        // shown.
                        if (EnableSectionGroupsSelection)
                        {
                            columns.OpenComponent<GridColumn>(274);
                            columns.AddComponentParameter(275, "Heading", "Section");
                            columns.AddComponentParameter(276, "Field", "SectionName");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(278);
                            columns.AddComponentParameter(279, "Heading", "Group Type");
                            columns.AddComponentParameter(280, "Field", "GroupName");
                            columns.CloseComponent();
                        }

                        columns.OpenComponent<GridColumn>(281);
                        columns.AddComponentParameter(282, "Heading", "Exam Type");
                        columns.AddComponentParameter(283, "Field", "ExamTypeName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(285);
                        columns.AddComponentParameter(286, "Heading", "Teacher");
                        columns.AddComponentParameter(287, "Field", "TeacherName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(289);
                        columns.AddComponentParameter(290, "Heading", "Subject");
                        columns.AddComponentParameter(291, "Field", "SubjectName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(293);
                        columns.AddComponentParameter(294, "Heading", "Lesson/Unit");
                        columns.AddComponentParameter(295, "Field", "Lesson");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(297);
                        columns.AddComponentParameter(298, "Heading", "Estimated Period");
                        columns.AddComponentParameter(299, "Field", "EstimatedPeriod");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(301);
                        // The Action column is marked as not exportable, and it has no Field, only
                        // a template of buttons.
                        columns.AddComponentParameter(302, "Exportable", false);
                        columns.AddComponentParameter(303, "Heading", "Action");
                        // The column template is typed by object, so the row is pattern-matched
                        // back to DtoForTerminalLessonPlan. A value of any other type leaves the
                        // cell empty.
                        columns.AddAttribute(304, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            if (context is DtoForTerminalLessonPlan lessonPlan)
                            {
                                cell.OpenElement(305, "div");
                                cell.AddAttribute(306, "class", "d-flex gap-1");
                                foreach (var action in (SubMenu?.Actions ?? []))
                                {
                                    cell.OpenComponent<ScomsButton>(307);
                                    cell.AddComponentParameter(308, "Title", action?.Title);
                                    cell.AddComponentParameter(309, "TooltipPosition", TooltipPosition.Bottom);
                                    cell.AddComponentParameter(310, "IsSmall", true);
                                    cell.AddComponentParameter(311, "ButtonClass", action?.ButtonClass);
                                    cell.AddComponentParameter(312, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(e => ActionService.HandleActionClick(this, action?.Function, lessonPlan))));
                                    // The disable rule matches the mobile list's: the
                                    // ActionService check for this teacher and approval status, or
                                    // an edit-log entry for this plan.
                                    cell.AddComponentParameter(313, "IsDisabled", ActionService.DisableBtn(this, action?.Method, lessonPlan?.TeacherName, lessonPlan?.ApprovalStatus) || lessonPlan.EditDataLogs.Any(x => x.LessonPlanID == lessonPlan.LessonPlanID));
                                    cell.AddAttribute(314, "ChildContent", (RenderFragment)(content =>
                                    {
                                        content.OpenElement(315, "i");
                                        content.AddAttribute(316, "class", action?.Icon);
                                        content.CloseElement();
                                    }));
                                    cell.CloseComponent();
                                }
                                cell.CloseElement();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // The grid instance is stored in TerminalLessonPlansGridView, which
                // OnGridClassChangedAsync uses to switch the grid's own spinner on and off during
                // a class change. The capture runs only when this non-mobile branch renders.
                __builder.AddComponentReferenceCapture(323, value => TerminalLessonPlansGridView = (ScomsGridView<DtoForTerminalLessonPlan>)value);
                __builder.CloseComponent();
            }
        }

        // The entry dialog is always in the tree and shown only while ShowEntryPanel is true, so
        // its tab state and editor references persist between openings unless other code resets
        // them.
        __builder.OpenComponent<ScomsDialog>(324);
        __builder.AddComponentParameter(325, "Width", "1000px");
        __builder.AddComponentParameter(326, "DisablePrimaryButton", DisablePrimaryBtn());
        // The callback ignores the bool the dialog reports. Every close just sets ShowEntryPanel
        // to false, and saving goes through the footer's Next/Save button instead.
        __builder.AddComponentParameter(327, "OnClose", EventCallback.Factory.Create<bool>(this, new Action(() => ShowEntryPanel = false)));
        __builder.AddComponentParameter(328, "ShowDialog", ShowEntryPanel);
        __builder.AddAttribute(329, "Title", (RenderFragment)(title =>
        {
            title.AddContent(330, EntryPanelTitle);
        }));
        __builder.AddAttribute(331, "ChildContent", (RenderFragment)(panel =>
        {
            // ShowPanelSpinner replaces the whole tab set, so no field or editor exists while it
            // is true, and the editor references are re-captured when the tabs render again.
            if (ShowPanelSpinner)
            {
                panel.OpenComponent<ScomsSpinner>(332);
                panel.CloseComponent();
            }
            else
            {
                panel.OpenComponent<ScomsTabs>(333);
                // OnTabSelectionChanged only relabels the footer button, to Save on the experiment
                // tab and Next elsewhere. The active tab itself is tracked by the binding pair
                // below.
                panel.AddComponentParameter(334, "OnSelectionChange", EventCallback.Factory.Create<string>(this, new Action<string>(OnTabSelectionChanged)));
                panel.AddComponentParameter(335, "BackgroundColor", ScomsConfig.ColorPalette?.Secondary);
                panel.AddComponentParameter(336, "ActiveTabId", _activeTabId);
                // ActiveTabId and ActiveTabIdChanged form a two-way binding on _activeTabId. When
                // PrevTab or NextTabAsync set the field, the next render moves the tabs, and
                // clicking a tab header writes back through this lambda.
                panel.AddComponentParameter(337, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => _activeTabId = value)));
                panel.AddAttribute(338, "ChildContent", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<ScomsTab>(339);
                    tabs.AddComponentParameter(340, "Text", "Lesson");
                    tabs.AddComponentParameter(341, "Id", LessonTabId);
                    tabs.AddComponentParameter(342, "IsDisabled", DisableLessonTab);
                    tabs.AddAttribute(343, "ChildContent", (RenderFragment)(lesson =>
                    {
                        // For example, with section groups off and IsAdmin true, each field takes
                        // 3 of Bootstrap's 12 columns at medium width, so four fit in a row.
                        // Otherwise each takes 4, so three fit. Below medium width every field is
                        // col-6, two to a row.
                        var fieldColumnClass = (!EnableSectionGroupsSelection && IsAdmin ? "col-md-3" : "col-md-4") + " col-6";

                        lesson.OpenElement(344, "div");
                        lesson.AddAttribute(345, "class", "row g-2 ");

                        lesson.OpenElement(346, "div");
                        lesson.AddAttribute(347, "class", fieldColumnClass);
                        lesson.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(348);
                        lesson.AddComponentParameter(349, "Label", "Class");
                        lesson.AddComponentParameter(350, "EnableFilter", true);
                        lesson.AddComponentParameter(351, "EnableRequiredSymbol", true);
                        lesson.AddComponentParameter(352, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
                        lesson.AddComponentParameter(353, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                        lesson.AddComponentParameter(354, "SelectedValue", TerminalLessonPlan.ClassId);
                        // Picking a class in the form runs OnClassChangedAsync, which loads that
                        // class's sections, exam types and subjects together. It then resets the
                        // form's section, group and exam type to the first loaded item, or 0 when
                        // the list is empty.
                        lesson.AddComponentParameter(355, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnClassChangedAsync));
                        lesson.AddComponentParameter(356, "Placeholder", "Class");
                        // The form draws from FormClasses, not from the grid's GridClasses, so the
                        // entry panel's class list is kept separately from the filter bar's.
                        lesson.AddComponentParameter(357, "DataSource", FormClasses.DistinctBy(x => x.ClassId));
                        lesson.CloseComponent();
                        lesson.CloseElement();

                        if (EnableSectionGroupsSelection)
                        {
                            lesson.OpenElement(358, "div");
                            lesson.AddAttribute(359, "class", "col-md-4 col-6");
                            // ShowFormFilterSpinner covers the section, group and teacher fields,
                            // while ShowSubjectSpinner covers exam type and subject.
                            // OnClassChangedAsync raises and clears both together, so all five
                            // swap to skeletons during a class change.
                            if (ShowFormFilterSpinner)
                            {
                                lesson.OpenComponent<ScomsSkeleton>(360);
                                lesson.AddComponentParameter(361, "Width", "100%");
                                lesson.AddComponentParameter(362, "Height", "50px");
                                lesson.CloseComponent();
                            }
                            else
                            {
                                lesson.OpenComponent<ScomsDropdownList<int, DtoForStudentSection>>(363);
                                lesson.AddComponentParameter(364, "Label", "Section");
                                lesson.AddComponentParameter(365, "EnableFilter", true);
                                lesson.AddComponentParameter(366, "EnableRequiredSymbol", true);
                                lesson.AddComponentParameter(367, "GetItemValue", new Func<DtoForStudentSection, int>(item => item.SectionID));
                                lesson.AddComponentParameter(368, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
                                lesson.AddComponentParameter(369, "Placeholder", "Section");
                                lesson.AddComponentParameter(370, "DataSource", FormSections);
                                lesson.AddComponentParameter(371, "SelectedValue", TerminalLessonPlan.SectionId);
                                // The section, group, exam-type, subject and teacher dropdowns in
                                // the form only write their value into TerminalLessonPlan. Unlike
                                // the grid filters, choosing one triggers no reload.
                                lesson.AddComponentParameter(372, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => TerminalLessonPlan.SectionId = value)));
                                lesson.CloseComponent();
                            }
                            lesson.CloseElement();

                            lesson.OpenElement(373, "div");
                            lesson.AddAttribute(374, "class", "col-md-4 col-6");
                            if (ShowFormFilterSpinner)
                            {
                                lesson.OpenComponent<ScomsSkeleton>(375);
                                lesson.AddComponentParameter(376, "Width", "100%");
                                lesson.AddComponentParameter(377, "Height", "50px");
                                lesson.CloseComponent();
                            }
                            else
                            {
                                lesson.OpenComponent<ScomsDropdownList<int, DtoForGroupType>>(378);
                                lesson.AddComponentParameter(379, "Label", "Group Type");
                                lesson.AddComponentParameter(380, "EnableFilter", true);
                                lesson.AddComponentParameter(381, "EnableRequiredSymbol", true);
                                lesson.AddComponentParameter(382, "GetItemValue", new Func<DtoForGroupType, int>(item => item.GroupID));
                                lesson.AddComponentParameter(383, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
                                lesson.AddComponentParameter(384, "Placeholder", "Group Type");
                                lesson.AddComponentParameter(385, "DataSource", FormGroupTypes);
                                lesson.AddComponentParameter(386, "SelectedValue", TerminalLessonPlan.GroupId);
                                lesson.AddComponentParameter(387, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => TerminalLessonPlan.GroupId = value)));
                                lesson.CloseComponent();
                            }
                            lesson.CloseElement();
                        }

                        lesson.OpenElement(388, "div");
                        lesson.AddAttribute(389, "class", fieldColumnClass);
                        if (ShowSubjectSpinner)
                        {
                            lesson.OpenComponent<ScomsSkeleton>(390);
                            lesson.AddComponentParameter(391, "Width", "100%");
                            lesson.AddComponentParameter(392, "Height", "50px");
                            lesson.CloseComponent();
                        }
                        else
                        {
                            lesson.OpenComponent<ScomsDropdownList<int, DtoForExamType>>(393);
                            lesson.AddComponentParameter(394, "Label", "Exam Type");
                            lesson.AddComponentParameter(395, "EnableFilter", true);
                            lesson.AddComponentParameter(396, "EnableRequiredSymbol", true);
                            lesson.AddComponentParameter(397, "GetItemValue", new Func<DtoForExamType, int>(item => item.ExamTypeId));
                            lesson.AddComponentParameter(398, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
                            lesson.AddComponentParameter(399, "Placeholder", "Exam Type");
                            lesson.AddComponentParameter(400, "DataSource", FormExamTypes);
                            lesson.AddComponentParameter(401, "SelectedValue", TerminalLessonPlan.ExamTypeId);
                            lesson.AddComponentParameter(402, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => TerminalLessonPlan.ExamTypeId = value)));
                            lesson.CloseComponent();
                        }
                        lesson.CloseElement();

                        lesson.OpenElement(404, "div");
                        lesson.AddAttribute(405, "class", fieldColumnClass);
                        if (ShowSubjectSpinner)
                        {
                            lesson.OpenComponent<ScomsSkeleton>(406);
                            lesson.AddComponentParameter(407, "Width", "100%");
                            lesson.AddComponentParameter(408, "Height", "50px");
                            lesson.CloseComponent();
                        }
                        else
                        {
                            lesson.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(409);
                            lesson.AddComponentParameter(410, "Label", "Subject");
                            lesson.AddComponentParameter(411, "EnableFilter", true);
                            lesson.AddComponentParameter(412, "EnableRequiredSymbol", true);
                            lesson.AddComponentParameter(413, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
                            lesson.AddComponentParameter(414, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
                            lesson.AddComponentParameter(415, "Placeholder", "Subject");
                            lesson.AddComponentParameter(416, "DataSource", FormSubjects?.DistinctBy(x => x.SubjectId));
                            lesson.AddComponentParameter(417, "SelectedValue", TerminalLessonPlan.SubjectId);
                            lesson.AddComponentParameter(418, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => TerminalLessonPlan.SubjectId = value)));
                            lesson.CloseComponent();
                        }
                        lesson.CloseElement();

                        // AuthorizeView renders the Authorized fragment only for users in at least
                        // one of the comma-separated roles, here the descriptions of Employee and
                        // Teacher. Users in neither role get no teacher field, and the row has one
                        // field fewer.
                        lesson.OpenComponent<AuthorizeView>(420);
                        lesson.AddComponentParameter(421, "Roles", RolesOfUser.Employee.GetDescription() + "," + RolesOfUser.Teacher.GetDescription());
                        lesson.AddAttribute(422, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                        {
                            authorized.OpenElement(423, "div");
                            authorized.AddAttribute(424, "class", fieldColumnClass);
                            if (ShowFormFilterSpinner)
                            {
                                authorized.OpenComponent<ScomsSkeleton>(425);
                                authorized.AddComponentParameter(426, "Width", "100%");
                                authorized.AddComponentParameter(427, "Height", "50px");
                                authorized.CloseComponent();
                            }
                            else
                            {
                                authorized.OpenComponent<ScomsDropdownList<int, DtoForEmployeeDashboard>>(428);
                                authorized.AddComponentParameter(429, "Label", "Teacher");
                                authorized.AddComponentParameter(430, "EnableFilter", true);
                                authorized.AddComponentParameter(431, "EnableRequiredSymbol", true);
                                authorized.AddComponentParameter(432, "GetItemValue", new Func<DtoForEmployeeDashboard, int>(item => item.StaffId));
                                // The teacher option shows first and last name joined by a space,
                                // while the value stored in TerminalLessonPlan.TeacherId is the
                                // employee's StaffId.
                                authorized.AddComponentParameter(433, "GetItemText", new Func<DtoForEmployeeDashboard, string>(item => item.FirstName + " " + item.LastName));
                                authorized.AddComponentParameter(434, "Placeholder", "Teacher");
                                authorized.AddComponentParameter(435, "DataSource", Employees);
                                authorized.AddComponentParameter(436, "SelectedValue", TerminalLessonPlan.TeacherId);
                                authorized.AddComponentParameter(437, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => TerminalLessonPlan.TeacherId = value)));
                                authorized.CloseComponent();
                            }
                            authorized.CloseElement();
                        }));
                        lesson.CloseComponent();

                        lesson.OpenElement(439, "div");
                        lesson.AddAttribute(440, "class", "col-md-9");
                        lesson.OpenComponent<ScomsTextBox>(441);
                        lesson.AddComponentParameter(442, "Label", "Lesson/Unit");
                        lesson.AddComponentParameter(443, "Placeholder", "Lesson/Unit");
                        lesson.AddComponentParameter(444, "EnableRequiredSymbol", true);
                        lesson.AddComponentParameter(445, "Value", TerminalLessonPlan.Lesson);
                        lesson.AddComponentParameter(446, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => TerminalLessonPlan.Lesson = value)));
                        lesson.CloseComponent();
                        lesson.CloseElement();

                        lesson.OpenElement(448, "div");
                        lesson.AddAttribute(449, "class", "col-md-3");
                        lesson.OpenComponent<ScomsNumericTextBox<int>>(450);
                        lesson.AddComponentParameter(451, "Label", "Estimated Period");
                        lesson.AddComponentParameter(452, "Placeholder", "Estimated Period");
                        lesson.AddComponentParameter(453, "EnableRequiredSymbol", true);
                        // The estimated period is bound as an int and written back on every
                        // change. The list view shows 0 as Default and null as Missing.
                        lesson.AddComponentParameter(454, "Value", TerminalLessonPlan.EstimatedPeriod);
                        lesson.AddComponentParameter(455, "ValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => TerminalLessonPlan.EstimatedPeriod = value)));
                        lesson.CloseComponent();
                        lesson.CloseElement();

                        lesson.CloseElement();
                    }));
                    tabs.CloseComponent();

                    tabs.OpenComponent<ScomsTab>(457);
                    tabs.AddComponentParameter(458, "Text", "Project Work");
                    tabs.AddComponentParameter(459, "Id", ProjectWorkTabId);
                    tabs.AddComponentParameter(460, "IsDisabled", DisableProjectWorkTab);
                    tabs.AddAttribute(461, "ChildContent", (RenderFragment)(projectWork =>
                    {
                        // The project-work editor is filled once from
                        // TerminalLessonPlan.ProjectWork. Later typing stays in the editor until
                        // NextTabAsync reads it back with GetHTML, so
                        // TerminalLessonPlan.ProjectWork does not follow each keystroke.
                        projectWork.OpenComponent<ScomsRichEditor>(462);
                        projectWork.AddComponentParameter(463, "Placeholder", "Write Project Work...");
                        projectWork.AddComponentParameter(464, "MinHeight", "300px");
                        projectWork.AddComponentParameter(465, "MaxHeight", "300px");
                        // BuildEditorToolbar fits the RenderFragment signature, so the static
                        // method group is cast and passed directly. Both editors share the same
                        // toolbar markup.
                        projectWork.AddAttribute(466, "ToolbarContent", (RenderFragment)BuildEditorToolbar);
                        projectWork.AddAttribute(492, "EditorContent", (RenderFragment)(editor =>
                        {
                            // The stored HTML is cast to MarkupString, so it renders as markup
                            // rather than escaped text. A null plan or null ProjectWork gives no
                            // content.
                            editor.AddContent(493, (MarkupString)TerminalLessonPlan?.ProjectWork);
                        }));
                        // The captured reference lets NextTabAsync call GetHTML on this editor. It
                        // is replaced whenever the editor is re-created, for example after the
                        // panel spinner.
                        projectWork.AddComponentReferenceCapture(494, value => ProjectWorkRichEditorRef = (ScomsRichEditor)value);
                        projectWork.CloseComponent();
                    }));
                    tabs.CloseComponent();

                    tabs.OpenComponent<ScomsTab>(496);
                    tabs.AddComponentParameter(497, "Text", "Experiment");
                    tabs.AddComponentParameter(498, "Id", ExperimentTabId);
                    // The experiment tab stays disabled until NextTabAsync leaves the project-work
                    // tab, and the project-work tab likewise until the lesson tab is left. The
                    // wizard therefore opens its tabs one at a time.
                    tabs.AddComponentParameter(499, "IsDisabled", DisableExperimentTab);
                    tabs.AddAttribute(500, "ChildContent", (RenderFragment)(experiment =>
                    {
                        experiment.OpenComponent<ScomsRichEditor>(501);
                        experiment.AddComponentParameter(502, "Placeholder", "Write experiment...");
                        experiment.AddComponentParameter(503, "MinHeight", "300px");
                        experiment.AddComponentParameter(504, "MaxHeight", "300px");
                        experiment.AddAttribute(505, "ToolbarContent", (RenderFragment)BuildEditorToolbar);
                        experiment.AddAttribute(531, "EditorContent", (RenderFragment)(editor =>
                        {
                            editor.AddContent(532, (MarkupString)TerminalLessonPlan?.Experiment);
                        }));
                        // The experiment editor's reference is kept in ExperimentRichEditorRef, a
                        // separate field, so both editors' HTML can be read independently.
                        experiment.AddComponentReferenceCapture(533, value => ExperimentRichEditorRef = (ScomsRichEditor)value);
                        experiment.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                panel.CloseComponent();
            }
        }));
        __builder.AddAttribute(534, "FooterTemplate", (RenderFragment)(footer =>
        {
            footer.OpenElement(535, "div");
            footer.AddAttribute(536, "class", "d-flex flex-grow-1 gap-1");
            footer.AddMarkupContent(537, "<div class=\"mx-auto\"></div>");

            footer.OpenComponent<ScomsButton>(538);
            footer.AddComponentParameter(539, "ButtonClass", "btn-secondary");
            // Previous is disabled when PrevTab lands back on the lesson tab and enabled again by
            // each NextTabAsync call.
            footer.AddComponentParameter(540, "IsDisabled", PrevButtonDisabled);
            footer.AddComponentParameter(541, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(PrevTab)));
            footer.AddAttribute(542, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(543, "<i class=\"fa fa-arrow-left\"></i> Previous");
            }));
            footer.CloseComponent();

            footer.OpenComponent<ScomsButton>(545);
            // The Next/Save button is disabled when NextButtonDisabled is set or when
            // DisablePrimaryBtn reports true. DisablePrimaryBtn is the same check that drives the
            // dialog's own primary button.
            footer.AddComponentParameter(546, "IsDisabled", NextButtonDisabled || DisablePrimaryBtn());
            // Wrapping NextTabAsync as a Func of Task lets the event callback await it, so the
            // component re-renders after the tab switch and the save have finished.
            footer.AddComponentParameter(547, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(NextTabAsync)));
            footer.AddAttribute(548, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(549, "span");
                content.AddAttribute(550, "class", "me-1");
                content.AddContent(551, NextButtonText);
                content.CloseElement();

                // The icon follows the label: an arrow for Next and a floppy disk for anything
                // else, which is Save on the experiment tab.
                if (NextButtonText.Equals("Next"))
                {
                    content.AddMarkupContent(552, "<i class=\"fa fa-arrow-right\"></i>");
                }
                else
                {
                    content.AddMarkupContent(553, "<i class=\"fa fa-floppy-disk\"></i>");
                }
            }));
            footer.CloseComponent();

            footer.CloseElement();
        }));
        __builder.CloseComponent();

        // Delete Confirmation
        __builder.OpenComponent<ScomsDialog>(555);
        __builder.AddComponentParameter(556, "ShowDialog", ShowDeleteConfirmation);
        __builder.AddComponentParameter(557, "PrimaryButtonText", DeleteConfirmationPrimaryBtnText);
        __builder.AddComponentParameter(558, "DisablePrimaryButton", DisableDeleteConfirmationPrimaryBtn);
        // DeleteLessonPlanAsync receives the dialog's bool. True deletes LessonPlanToDelete and
        // refreshes the list, false just closes the dialog. While the delete runs, the primary
        // button reads Deleting... and is disabled.
        __builder.AddComponentParameter(559, "OnClose", EventCallback.Factory.Create<bool>(this, DeleteLessonPlanAsync));
        __builder.AddAttribute(560, "Title", (RenderFragment)(title =>
        {
            title.AddContent(561, "Confirmation");
        }));
        __builder.AddAttribute(562, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(563, "p");
            // The newline characters are ordinary whitespace in HTML, so the question shows as one
            // sentence around the bold subject and lesson.
            content.AddMarkupContent(564, "Are you sure you want to delete\n");
            content.OpenElement(565, "strong");
            // The subject and lesson come from LessonPlanToDelete, which OpenDeleteConfirmation
            // sets just before it shows this dialog.
            content.AddContent(566, LessonPlanToDelete?.SubjectName);
            content.AddContent(567, " - ");
            content.AddContent(568, LessonPlanToDelete?.Lesson);
            content.CloseElement();
            content.AddMarkupContent(569, "\nlesson plan?");
            content.CloseElement();
        }));
        __builder.CloseComponent();

        // Preview Dialog
        __builder.OpenComponent<ScomsDialog>(571);
        __builder.AddComponentParameter(572, "ShowDialog", ShowDetailsDialog);
        __builder.AddComponentParameter(573, "Width", "1000px");
        __builder.AddComponentParameter(574, "PrimaryButtonText", "Print");
        // The footer, and with it the Print button, is hidden on mobile, so PDF printing is
        // offered only on other devices.
        __builder.AddComponentParameter(575, "ShowFooter", !ScomsConfig.IsMobileDevice);
        // OnDetailsSubmitAsync closes the dialog when the bool is false. When it is true, it
        // converts the element whose id is LessonPlanDetailId to a PDF and opens that in the
        // previewer.
        __builder.AddComponentParameter(576, "OnClose", EventCallback.Factory.Create<bool>(this, OnDetailsSubmitAsync));
        __builder.AddAttribute(577, "Title", (RenderFragment)(title =>
        {
            title.AddContent(578, LessonPlanDetails?.ClassName);
            title.AddContent(579, " (");
            title.AddContent(580, LessonPlanDetails?.SubjectName);
            title.AddContent(581, ")");
        }));
        __builder.AddAttribute(582, "ChildContent", (RenderFragment)(details =>
        {
            details.OpenElement(583, "div");
            // The fixed-height scrolling box wraps the element with the id, so the PDF is made
            // from the inner content and not from this scroll container.
            details.AddAttribute(584, "style", "height: 500px; max-height: 500px; overflow-y: auto");
            details.OpenElement(585, "div");
            details.AddAttribute(586, "id", LessonPlanDetailId);

            // The dialog title already shows the class and subject, so this header is added only
            // outside mobile and becomes part of the printed PDF.
            if (!ScomsConfig.IsMobileDevice)
            {
                details.OpenElement(587, "div");
                details.AddAttribute(588, "class", "d-flex align-items-center justify-content-between mb-2");
                details.OpenElement(589, "p");
                details.AddContent(590, "Class: ");
                details.OpenElement(591, "strong");
                details.AddContent(592, LessonPlanDetails?.ClassName);
                details.CloseElement();
                details.CloseElement();
                details.OpenElement(594, "p");
                details.AddContent(595, "Subject: ");
                details.OpenElement(596, "strong");
                details.AddContent(597, LessonPlanDetails?.SubjectName);
                details.CloseElement();
                details.CloseElement();
                details.CloseElement();
            }

            details.OpenElement(598, "div");
            details.AddAttribute(599, "class", "card mb-2");
            details.AddMarkupContent(600, "<div class=\"card-header p-1\"><h6><i class=\"fa fa-book-open\"></i> Lesson</h6></div>");
            details.OpenElement(601, "div");
            details.AddAttribute(602, "class", "card-body p-1");
            // The lesson text goes through AddContent, so it is HTML-encoded and shown as plain
            // text.
            details.AddContent(603, LessonPlanDetails?.Lesson);
            details.CloseElement();
            details.CloseElement();

            details.OpenElement(605, "div");
            details.AddAttribute(606, "class", "card mb-2");
            details.AddMarkupContent(607, "<div class=\"card-header p-1\"><h6><i class=\"fa fa-chalkboard\"></i> Project Work/Activity</h6></div>");
            details.OpenElement(608, "div");
            details.AddAttribute(609, "class", "card-body p-1");
            // Project work is passed through Ganss.Xss HtmlSanitizer, which drops markup the
            // sanitizer does not allow, and is then rendered as markup. A null value becomes an
            // empty string first. A new sanitizer instance is created on each render.
            details.AddContent(610, (MarkupString)new Ganss.Xss.HtmlSanitizer().Sanitize(LessonPlanDetails.ProjectWork ?? string.Empty));
            details.CloseElement();
            details.CloseElement();

            details.OpenElement(612, "div");
            details.AddAttribute(613, "class", "card");
            details.AddMarkupContent(614, "<div class=\"card-header p-1\"><h6><i class=\"fa fa-shapes\"></i> Experiment</h6></div>");
            details.OpenElement(615, "div");
            details.AddAttribute(616, "class", "card-body p-1");
            details.AddContent(617, (MarkupString)new Ganss.Xss.HtmlSanitizer().Sanitize(LessonPlanDetails.Experiment ?? string.Empty));
            details.CloseElement();
            details.CloseElement();

            details.CloseElement();
            details.CloseElement();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// The toolbar uses Quill's ql- class names, such as ql-header, ql-bold, ql-list and ql-link.
    /// Its sequence numbers start at 0 because it renders into the rich editor's own builder.
    /// </summary>
    private static void BuildEditorToolbar(RenderTreeBuilder toolbar)
    {
        toolbar.OpenElement(0, "select");
        toolbar.AddAttribute(1, "class", "ql-header");
        // The first option has no value and is marked selected, so the header picker starts at
        // normal text rather than a heading level.
        toolbar.OpenElement(2, "option");
        toolbar.AddAttribute(3, "selected");
        toolbar.CloseElement();
        // Adds one option per heading level with values "1" to "5". For example, headerLevel 3
        // yields an option with value "3". Every iteration reuses sequence numbers 4 and 5 because
        // they come from one source position.
        for (var headerLevel = 1; headerLevel <= 5; headerLevel++)
        {
            toolbar.OpenElement(4, "option");
            toolbar.AddAttribute(5, "value", headerLevel.ToString());
            toolbar.CloseElement();
        }
        toolbar.CloseElement();
        toolbar.AddMarkupContent(6, "<span class=\"ql-formats\"><button class=\"ql-bold\"></button><button class=\"ql-italic\"></button><button class=\"ql-underline\"></button><button class=\"ql-strike\"></button></span>");
        toolbar.AddMarkupContent(7, "<span class=\"ql-formats\"><select class=\"ql-color\"></select><select class=\"ql-background\"></select></span>");
        toolbar.AddMarkupContent(8, "<span class=\"ql-formats\"><button class=\"ql-list\" value=\"ordered\"></button><button class=\"ql-list\" value=\"bullet\"></button></span>");
        toolbar.AddMarkupContent(9, "<span class=\"ql-formats\"><button class=\"ql-link\"></button></span>");
        toolbar.AddMarkupContent(10, "<span class=\"ql-formats\"><button class=\"ql-code-block\"></button></span>");
    }
    #endregion
}
