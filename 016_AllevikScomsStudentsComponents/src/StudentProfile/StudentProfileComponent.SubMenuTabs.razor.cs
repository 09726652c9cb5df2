/*
 * Builds the student profile's tab strip by turning each entry of SubMenus into a ScomsTab,
 * emitted by hand through RenderTreeBuilder. A submenu is skipped if it is not published as Beta
 * or Production, if its key is "settings", or if its first component is a conversation or meeting
 * component. Each tab gets a header template chosen by ShowMenuLabel and IsMobileDevice. Its body
 * maps every component name in the submenu to a concrete child component, with parameters taken
 * from the parent's Id, StudentMain, StudentDetails, URLs and callbacks. Names the switch does not
 * know fall back to DynamicComponent, with the type resolved through GetType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.StringHelper;
using Allevik.Scoms.Documentation.Components.LessonPlans;
using Allevik.Scoms.Shared.Components.Tabs;
using Allevik.Scoms.Shared.Components.Tooltip;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Students.Components.BusMap;
using Allevik.Scoms.Utilities.Components.GPS;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileComponent : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Emits one tab per eligible submenu, in the order SubMenus yields them; an empty SubMenus
    /// emits nothing. Several branches read StudentMain and the first StudentDetails row directly,
    /// so those must be loaded before a tab that uses them renders.
    /// </summary>
    private void RenderSubMenuTabs(RenderTreeBuilder builder)
    {
        foreach (DtoForSubMenus submenu in SubMenus)
        {
            // Only these two publish modes make a tab visible; any other PublishMode value hides
            // the submenu entirely.
            var isPublished = submenu.PublishMode == PublishMode.Beta || submenu.PublishMode == PublishMode.Production;
            if (!isPublished || submenu.Key == "settings")
                continue;

            // Only the first component is inspected, so a submenu that lists a
            // ConversationComponent second still renders. For an empty Components list the name is
            // null, no skip happens, and the tab renders with an empty body.
            var firstComponentName = submenu.Components.FirstOrDefault()?.ComponentName;
            if (firstComponentName == "ConversationComponent" || firstComponentName == "MeetingComponent")
                continue;

            // Sequence numbers are hard-coded literals, as Blazor expects, so the diff can match
            // frames to source positions on every render. The same numbers repeat on each loop
            // iteration, and they must not be computed or renumbered at runtime.
            builder.OpenComponent<ScomsTab>(124);
            // DisplayName is the tab's text parameter and is also reused as the visible label
            // inside the header template below.
            builder.AddComponentParameter(125, "Text", submenu.DisplayName);
            // The lambda captures the foreach variable. Since C# 5 each iteration has its own
            // submenu, so every tab's template renders its own icon and names rather than the last
            // one's.
            builder.AddAttribute(126, "TabTemplate", (RenderFragment)(tabBuilder =>
            {
                // ShowMenuLabel is checked before IsMobileDevice, so when both are true the full
                // icon-plus-name header wins. Mobile gets a bare icon, and any other case gets the
                // icon wrapped in a tooltip.
                if (ShowMenuLabel)
                {
                    tabBuilder.OpenElement(127, "i");
                    tabBuilder.AddAttribute(128, "class", submenu.Icon);
                    tabBuilder.CloseElement();
                    // A literal space separates the icon element from the label span so the two do
                    // not touch.
                    tabBuilder.AddMarkupContent(129, " ");
                    tabBuilder.OpenElement(130, "span");
                    tabBuilder.AddAttribute(131, "class", "ms-1");
                    tabBuilder.AddContent(132, submenu.DisplayName);
                    tabBuilder.CloseElement();
                }
                else if (IsMobileDevice)
                {
                    tabBuilder.OpenElement(133, "i");
                    tabBuilder.AddAttribute(134, "class", submenu.Icon);
                    tabBuilder.CloseElement();
                }
                else
                {
                    // The desktop header shows only the icon, so the tooltip carries the text. It
                    // uses submenu.Title rather than DisplayName, so the two can differ.
                    tabBuilder.OpenComponent<ScomsTooltip>(135);
                    tabBuilder.AddComponentParameter(136, "Title", submenu.Title);
                    tabBuilder.AddComponentParameter(137, "Position", TooltipPosition.Bottom);
                    tabBuilder.AddAttribute(138, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenElement(139, "i");
                        tooltipBuilder.AddAttribute(140, "class", submenu.Icon);
                        tooltipBuilder.CloseElement();
                    }));
                    tabBuilder.CloseComponent();
                }
            }));
            // The body renders every component in the submenu, in list order, so a submenu with
            // several components stacks them inside one tab.
            builder.AddAttribute(141, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                foreach (DtoForComponents component in submenu.Components)
                {
                    // Matching is by exact, case-sensitive name string. A name with a typo or
                    // different casing falls through to the dynamic default branch instead of the
                    // typed one.
                    switch (component.ComponentName)
                    {
                        case "StudentProfileTransactionComponent":
                            contentBuilder.OpenComponent<StudentProfileTransactionComponent>(142);
                            contentBuilder.AddComponentParameter(143, "StudentId", Id);
                            contentBuilder.AddComponentParameter(144, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(145, "PdfStudentInfo", PdfStudentInfo);
                            contentBuilder.AddComponentParameter(146, "ApplicationUrl", ApplicationUrl);
                            // Explicitly casting a null int? throws InvalidOperationException, so
                            // this branch requires StudentMain and its ParentId to be present.
                            contentBuilder.AddComponentParameter(147, "ParentId", (int)(StudentMain?.ParentId));
                            // The child reports a double back through this callback, which lets a
                            // balance change inside the transaction tab update the parent.
                            contentBuilder.AddComponentParameter(148, "OnBalanceAmountRefresh", EventCallback.Factory.Create<double>(this, OnBalanceAmountRefresh));
                            // Null parts interpolate as empty strings. With no StudentMain loaded,
                            // the name becomes a single space rather than null.
                            contentBuilder.AddComponentParameter(149, "StudentName", $"{StudentMain?.FirstName} {StudentMain?.LastName}");
                            contentBuilder.AddComponentParameter(150, "ParentName", $"{StudentMain?.Parent?.PFirstName} {StudentMain?.Parent?.PLastName}");
                            contentBuilder.AddComponentParameter(151, "MobileNo", StudentMain?.Parent?.MobileNo);
                            contentBuilder.AddComponentParameter(152, "TransactionGridMaxHeight", "475px");
                            contentBuilder.AddComponentParameter(153, "StudentDetails", StudentDetails);
                            // GetValueOrDefault yields 0 when StudentDetails is null or empty, so
                            // these four IDs never throw. This differs from the casts used in
                            // later branches.
                            contentBuilder.AddComponentParameter(154, "ClassId", (StudentDetails?.FirstOrDefault()?.ClassId).GetValueOrDefault());
                            contentBuilder.AddComponentParameter(155, "LevelId", (StudentDetails?.FirstOrDefault()?.LevelId).GetValueOrDefault());
                            contentBuilder.AddComponentParameter(156, "GroupId", (StudentDetails?.FirstOrDefault()?.GroupId).GetValueOrDefault());
                            contentBuilder.AddComponentParameter(157, "ShiftId", (StudentDetails?.FirstOrDefault()?.ShiftId).GetValueOrDefault());
                            contentBuilder.AddComponentParameter(158, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentAcademicDetailsComponent":
                            contentBuilder.OpenComponent<StudentAcademicDetailsComponent>(159);
                            contentBuilder.AddComponentParameter(160, "StudentId", Id);
                            contentBuilder.AddComponentParameter(161, "MenuUrl", MenuUrl);
                            // Wiring RefreshStudentProfile to LoadStudentData lets edits made in
                            // the academic tab reload the whole profile's data.
                            contentBuilder.AddComponentParameter(162, "RefreshStudentProfile", EventCallback.Factory.Create(this, LoadStudentData));
                            contentBuilder.AddComponentParameter(163, "PdfStudentInfo", PdfStudentInfo);
                            contentBuilder.AddComponentParameter(164, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(165, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        // The calendar is built through DynamicComponent with a type from
                        // GetType(component.Type, component.ComponentName), not a compile-time
                        // type. Each dictionary key is passed as a parameter by name, so every key
                        // must match a parameter on the resolved component, or Blazor throws when
                        // setting parameters.
                        case "StudentCalendar":
                            contentBuilder.OpenComponent<DynamicComponent>(166);
                            contentBuilder.AddComponentParameter(167, "Type", GetType(component.Type, component.ComponentName));
                            // StudentId is passed as a string here, unlike the int Id in the
                            // default branch. ClassId and StudentStatus are nullable and arrive as
                            // null when StudentDetails has no rows.
                            contentBuilder.AddComponentParameter(168, "Parameters", (IDictionary<string, object>)new Dictionary<string, object>
                            {
                                { "ApplicationUrl", ApplicationUrl },
                                { "MenuUrl", MenuUrl },
                                { "SubMenuId", submenu.SubMenuId },
                                { "StudentId", Id.ToString() },
                                { "ClassId", StudentDetails?.FirstOrDefault()?.ClassId },
                                { "PdfStudentInfo", PdfStudentInfo },
                                { "StudentStatus", StudentDetails.FirstOrDefault()?.IsActive }
                            });
                            contentBuilder.CloseComponent();
                            break;

                        case "TransportationHistoryComponent":
                            contentBuilder.OpenComponent<TransportationHistoryComponent>(169);
                            contentBuilder.AddComponentParameter(170, "StudentId", Id);
                            contentBuilder.AddComponentParameter(171, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(172, "RefreshStudentProfile", EventCallback.Factory.Create(this, LoadStudentData));
                            contentBuilder.AddComponentParameter(173, "PdfStudentInfo", PdfStudentInfo);
                            contentBuilder.AddComponentParameter(174, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(175, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentHomeworkComponent":
                            contentBuilder.OpenComponent<StudentHomeworkComponent>(176);
                            contentBuilder.AddComponentParameter(177, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(178, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(179, "SubMenuId", submenu.SubMenuId);
                            // Casting the nullable IDs to short throws InvalidOperationException
                            // when there is no detail row or the ID is null. A first
                            // StudentDetails row with ClassId and SectionId is required.
                            contentBuilder.AddComponentParameter(180, "ClassId", (short)(StudentDetails?.FirstOrDefault()?.ClassId));
                            contentBuilder.AddComponentParameter(181, "SectionId", (short)(StudentDetails?.FirstOrDefault()?.SectionId));
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentExamRoutineComponent":
                            contentBuilder.OpenComponent<StudentExamRoutineComponent>(182);
                            contentBuilder.AddComponentParameter(183, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(184, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(185, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.AddComponentParameter(186, "ClassName", StudentDetails?.FirstOrDefault()?.ClassName);
                            // Same requirement as the homework branch: the cast needs a first
                            // detail row with LevelId and ClassId set. ClassName alone may be
                            // null.
                            contentBuilder.AddComponentParameter(187, "LevelId", (short)(StudentDetails?.FirstOrDefault()?.LevelId));
                            contentBuilder.AddComponentParameter(188, "ClassId", (short)(StudentDetails?.FirstOrDefault()?.ClassId));
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentDocumentsComponent":
                            contentBuilder.OpenComponent<StudentDocumentsComponent>(189);
                            contentBuilder.AddComponentParameter(190, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(191, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(192, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.AddComponentParameter(193, "StudentId", Id);
                            contentBuilder.AddComponentParameter(194, "StudentMain", StudentMain);
                            // The address is assembled from the parent's location fields plus the
                            // tenant's formatting choice. The formatting falls back to the default
                            // enum value when AuthResponse or its office profile is null.
                            contentBuilder.AddComponentParameter(195, "Address", AddressHelper.GenerateAddress(
                                StudentMain?.Parent?.ZoneName,
                                StudentMain?.Parent?.DistrictName,
                                StudentMain?.Parent?.VdcName,
                                StudentMain?.Parent?.WardNo.ToString(),
                                StudentMain?.Parent?.Tole,
                                (AuthResponse?.TenantOfficesProfile?.AddressFormatting).GetValueOrDefault()));
                            // Only the first detail row is handed over, not the whole
                            // StudentDetails collection passed to the transaction tab.
                            contentBuilder.AddComponentParameter(196, "StudentDetails", StudentDetails?.FirstOrDefault());
                            contentBuilder.AddComponentParameter(197, "PdfStudentInfo", PdfStudentInfo);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentLearningComponent":
                            contentBuilder.OpenComponent<StudentLearningComponent>(198);
                            contentBuilder.AddComponentParameter(199, "ChapterMaxWidth", "300px");
                            contentBuilder.AddComponentParameter(200, "ContentMaxHeight", "auto");
                            // The int cast of the nullable ClassId throws when no detail row or
                            // ClassId exists.
                            contentBuilder.AddComponentParameter(201, "ClassId", (int)(StudentDetails?.FirstOrDefault()?.ClassId));
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentInventoryComponent":
                            contentBuilder.OpenComponent<StudentInventoryComponent>(202);
                            // This branch and the next three read StudentMain.StudentID without a
                            // null check, so StudentMain must be loaded. The other branches use
                            // the component's Id instead.
                            contentBuilder.AddComponentParameter(203, "StudentId", StudentMain.StudentID);
                            contentBuilder.AddComponentParameter(204, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(205, "MaxHeight", "615px");
                            // The int cast of the nullable ClassId requires a first StudentDetails
                            // row with a ClassId value.
                            contentBuilder.AddComponentParameter(206, "ClassId", (int)(StudentDetails?.FirstOrDefault()?.ClassId));
                            contentBuilder.AddComponentParameter(207, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(208, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentActivityComponent":
                            contentBuilder.OpenComponent<StudentActivityComponent>(209);
                            // The activity tab gets its student ID from StudentMain, so it depends
                            // on the profile having loaded.
                            contentBuilder.AddComponentParameter(210, "StudentId", StudentMain.StudentID);
                            contentBuilder.AddComponentParameter(211, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(212, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(213, "PdfStudentInfo", PdfStudentInfo);
                            contentBuilder.AddComponentParameter(214, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentLibraryComponent":
                            contentBuilder.OpenComponent<StudentLibraryComponent>(215);
                            // Height is fixed at 439px for the library grid when shown inside the
                            // profile.
                            contentBuilder.AddComponentParameter(216, "StudentId", StudentMain.StudentID);
                            contentBuilder.AddComponentParameter(217, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(218, "Height", "439px");
                            contentBuilder.AddComponentParameter(219, "PdfStudentInfo", PdfStudentInfo);
                            contentBuilder.AddComponentParameter(220, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(221, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "BusRouteMapComponent":
                            contentBuilder.OpenComponent<BusRouteMapComponent>(222);
                            contentBuilder.AddComponentParameter(223, "StudentId", StudentMain.StudentID);
                            // The null-forgiving operator only silences the compiler; an empty
                            // StudentDetails still throws NullReferenceException here. A null
                            // BusRouteId also throws on the cast.
                            contentBuilder.AddComponentParameter(224, "StudentBusRouteId", (int)StudentDetails.FirstOrDefault()!.BusRouteId);
                            contentBuilder.AddComponentParameter(225, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(226, "MapHeight", "300px");
                            contentBuilder.AddComponentParameter(227, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(228, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "GpsTrackerComponent":
                            contentBuilder.OpenComponent<GpsTrackerComponent>(229);
                            // ForStudentProfile tells the tracker it is embedded in a profile. Its
                            // route comes from the student's first detail row, under the same
                            // non-empty requirement as the bus map.
                            contentBuilder.AddComponentParameter(230, "ForStudentProfile", true);
                            contentBuilder.AddComponentParameter(231, "RouteId", (int)StudentDetails.FirstOrDefault()!.BusRouteId);
                            contentBuilder.AddComponentParameter(232, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(233, "MapHeight", "558px");
                            contentBuilder.AddComponentParameter(234, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(235, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentTeacherSubjectComponent":
                            contentBuilder.OpenComponent<StudentTeacherSubjectComponent>(236);
                            // Both short casts require ClassId and SectionId on a first
                            // StudentDetails row, or an InvalidOperationException is thrown.
                            contentBuilder.AddComponentParameter(237, "ClassId", (short)(StudentDetails?.FirstOrDefault()?.ClassId));
                            contentBuilder.AddComponentParameter(238, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(239, "ForStudentProfile", true);
                            contentBuilder.AddComponentParameter(240, "Height", "506px");
                            contentBuilder.AddComponentParameter(241, "SectionId", (short)(StudentDetails?.FirstOrDefault()?.SectionId));
                            contentBuilder.AddComponentParameter(242, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(243, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "DailyLessonPlansComponent":
                            contentBuilder.OpenComponent<DailyLessonPlansComponent>(244);
                            // ClassId, SectionId and GroupId are all cast to int. All three must
                            // be present on the first detail row, and a missing GroupId fails here
                            // even if the others exist.
                            contentBuilder.AddComponentParameter(245, "ClassId", (int)(StudentDetails?.FirstOrDefault()?.ClassId));
                            contentBuilder.AddComponentParameter(246, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(247, "ForStudentProfile", true);
                            contentBuilder.AddComponentParameter(248, "SectionId", (int)(StudentDetails?.FirstOrDefault()?.SectionId));
                            contentBuilder.AddComponentParameter(249, "GroupId", (int)(StudentDetails?.FirstOrDefault()?.GroupId));
                            contentBuilder.AddComponentParameter(250, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(251, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.CloseComponent();
                            break;

                        case "StudentDepositComponent":
                            // The deposit tab needs only the URLs, SubMenuId and the component's
                            // own Id, so it does not depend on StudentMain or StudentDetails.
                            contentBuilder.OpenComponent<StudentDepositComponent>(252);
                            contentBuilder.AddComponentParameter(253, "MenuUrl", MenuUrl);
                            contentBuilder.AddComponentParameter(254, "ApplicationUrl", ApplicationUrl);
                            contentBuilder.AddComponentParameter(255, "SubMenuId", submenu.SubMenuId);
                            contentBuilder.AddComponentParameter(256, "StudentId", Id);
                            contentBuilder.CloseComponent();
                            break;

                        // Any unrecognised name is resolved through GetType and given this common
                        // five-parameter set. Per DynamicComponent's rules, the resolved type must
                        // declare all five parameters, with StudentId as the type of Id.
                        default:
                            contentBuilder.OpenComponent<DynamicComponent>(257);
                            contentBuilder.AddComponentParameter(258, "Type", GetType(component.Type, component.ComponentName));
                            contentBuilder.AddComponentParameter(259, "Parameters", (IDictionary<string, object>)new Dictionary<string, object>
                            {
                                { "ApplicationUrl", ApplicationUrl },
                                { "MenuUrl", MenuUrl },
                                { "SubMenuId", submenu.SubMenuId },
                                { "StudentId", Id },
                                { "PdfStudentInfo", PdfStudentInfo }
                            });
                            contentBuilder.CloseComponent();
                            break;
                    }
                }
            }));
            // The tab is closed only after both template attributes have been added. Component
            // attributes must follow OpenComponent directly, before any child frames.
            builder.CloseComponent();
        }
    }
}
