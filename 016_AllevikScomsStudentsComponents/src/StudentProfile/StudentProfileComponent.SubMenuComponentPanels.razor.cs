/*
 * Renders the panels for one student-profile submenu. For each component entry listed in the
 * submenu, it emits the matching Blazor child component into the render tree. Each child gets the
 * profile's URLs, the submenu id and student data read from StudentMain, StudentDetails, Id and
 * PdfStudentInfo. Known names map to typed components with explicit parameters, while
 * "StudentCalendar" and every unmatched name go through DynamicComponent with a type from GetType
 * and a parameter dictionary. Some children receive callbacks into LoadStudentData or
 * OnBalanceAmountRefresh to push changes back. The method only reads this component's state, so
 * that state must be loaded before it renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;

using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Students.Components.BusMap;
using Allevik.Scoms.Utilities.Components.GPS;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileComponent : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Writes one child component per entry of the submenu's Components into the given builder, in
    /// list order. The submenu must be a non-null DtoForMenuDetails: another subtype makes the
    /// explicit cast throw, and a null submenu or null Components list makes the foreach throw. An
    /// empty list renders nothing. The numeric argument of each Open and Add call is the
    /// render-tree sequence number, which Blazor's diffing uses to match frames between renders.
    /// Each case keeps its own fixed block of numbers, so a new parameter needs a number that
    /// clashes with no other.
    /// </summary>
    private void addStudentFormComponent(RenderTreeBuilder __builder3, DtoForSubMenus? submenu)
    {
        // Each entry may appear several times. A repeated ComponentName simply renders that panel
        // again with the same parameters, because nothing here filters duplicates.
        foreach (DtoForComponents? studentProfile in ((DtoForMenuDetails)submenu)?.Components)
        {
            // The match is an exact, case-sensitive string comparison. A name with different
            // casing falls through to the default DynamicComponent branch rather than the typed
            // case.
            switch (studentProfile.ComponentName)
            {
                // Every case ends with continue, which moves straight to the next list entry once
                // the component is closed.
                case "GpsTrackerComponent":
                    __builder3.OpenComponent<GpsTrackerComponent>(229);
                    __builder3.AddComponentParameter(230, "ForStudentProfile", (object)true);
                    // The null-forgiving operator only silences the compiler warning. If
                    // StudentDetails is empty, reading BusRouteId throws, so this panel requires
                    // at least one detail row.
                    __builder3.AddComponentParameter(231, "RouteId", (object)(int)this.StudentDetails.FirstOrDefault()!.BusRouteId);
                    __builder3.AddComponentParameter(232, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(233, "MapHeight", (object)"558px");
                    __builder3.AddComponentParameter(234, "ApplicationUrl", (object)this.ApplicationUrl);
                    // The cast unwraps the nullable result of submenu?.SubMenuId. It throws
                    // InvalidOperationException when no id is present, instead of passing an empty
                    // Guid.
                    __builder3.AddComponentParameter(235, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "BusRouteMapComponent":
                    __builder3.OpenComponent<BusRouteMapComponent>(222);
                    __builder3.AddComponentParameter(223, "StudentId", (object)this.StudentMain.StudentID);
                    // Same bus route as the tracker above, taken from the first detail row, but
                    // the map is shorter (300px against 558px) and is keyed by
                    // StudentMain.StudentID.
                    __builder3.AddComponentParameter(224, "StudentBusRouteId", (object)(int)this.StudentDetails.FirstOrDefault().BusRouteId);
                    __builder3.AddComponentParameter(225, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(226, "MapHeight", (object)"300px");
                    __builder3.AddComponentParameter(227, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(228, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "DailyLessonPlansComponent":
                    __builder3.OpenComponent<Documentation.Components.LessonPlans.DailyLessonPlansComponent>(244);
                    // The cast to int unwraps a nullable chain. If StudentDetails is null or
                    // empty, the chain yields null and the conversion throws, so ClassId,
                    // SectionId and GroupId all need a first detail row.
                    __builder3.AddComponentParameter(245, "ClassId", (object)(int)this.StudentDetails?.FirstOrDefault()?.ClassId);
                    __builder3.AddComponentParameter(246, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(247, "ForStudentProfile", (object)true);
                    __builder3.AddComponentParameter(248, "SectionId", (object)(int)this.StudentDetails?.FirstOrDefault()?.SectionId);
                    __builder3.AddComponentParameter(249, "GroupId", (object)(int)this.StudentDetails?.FirstOrDefault()?.GroupId);
                    __builder3.AddComponentParameter(250, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(251, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentDepositComponent":
                    __builder3.OpenComponent<StudentDepositComponent>(252);
                    __builder3.AddComponentParameter(253, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(254, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(255, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    // This panel and several others pass this.Id as StudentId, while others pass
                    // StudentMain.StudentID. Both must identify the same student for the panels to
                    // agree.
                    __builder3.AddComponentParameter(256, "StudentId", (object)this.Id);
                    __builder3.CloseComponent();
                    continue;
                case "StudentActivityComponent":
                    __builder3.OpenComponent<StudentActivityComponent>(209);
                    // StudentMain is dereferenced without a null check here, so it must be loaded
                    // before this case renders.
                    __builder3.AddComponentParameter(210, "StudentId", (object)this.StudentMain.StudentID);
                    __builder3.AddComponentParameter(211, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(212, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(213, "PdfStudentInfo", (object)this.PdfStudentInfo);
                    __builder3.AddComponentParameter(214, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentLearningComponent":
                    __builder3.OpenComponent<StudentLearningComponent>(198);
                    // Gets only layout limits and the class, with no URLs or submenu id.
                    __builder3.AddComponentParameter(199, "ChapterMaxWidth", (object)"300px");
                    __builder3.AddComponentParameter(200, "ContentMaxHeight", (object)"auto");
                    __builder3.AddComponentParameter(201, "ClassId", (object)(int)this.StudentDetails?.FirstOrDefault()?.ClassId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentAcademicDetailsComponent":
                    __builder3.OpenComponent<StudentAcademicDetailsComponent>(159);
                    __builder3.AddComponentParameter(160, "StudentId", (object)this.Id);
                    __builder3.AddComponentParameter(161, "MenuUrl", (object)this.MenuUrl);
                    // The callback is created with this component as receiver. When the child
                    // invokes it, LoadStudentData runs, and Blazor then re-renders this profile so
                    // refreshed data flows back into every panel.
                    __builder3.AddComponentParameter(162, "RefreshStudentProfile", (object)EventCallback.Factory.Create((object)this, new Func<Task>(this.LoadStudentData)));
                    __builder3.AddComponentParameter(163, "PdfStudentInfo", (object)this.PdfStudentInfo);
                    __builder3.AddComponentParameter(164, "ApplicationUrl", (object)this.ApplicationUrl);
                    // Unlike most cases, SubMenuId is passed without the Guid cast and submenu is
                    // dereferenced directly. The value goes through as SubMenuId's declared type.
                    __builder3.AddComponentParameter(165, "SubMenuId", (object)submenu.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentCalendar":
                    __builder3.OpenComponent<DynamicComponent>(166);
                    // The component type comes from StudentProfileComponent.GetType, given the
                    // entry's Type and ComponentName. DynamicComponent renders whatever type that
                    // returns.
                    __builder3.AddComponentParameter(167, "Type", (object)StudentProfileComponent.GetType(studentProfile?.Type, studentProfile?.ComponentName));
                    // DynamicComponent assigns each dictionary key as a parameter of the resolved
                    // component, so that component must declare a parameter named for every key.
                    // StudentId is sent as a string here, unlike the typed cases. ClassId,
                    // SubMenuId and StudentStatus are boxed nullables that arrive as null when the
                    // detail row or submenu is missing, instead of throwing.
                    __builder3.AddComponentParameter(168, "Parameters", (object)new Dictionary<string, object>()
                    {
                        {
                            "ApplicationUrl",
                            (object)this.ApplicationUrl
                        },
                        {
                            "MenuUrl",
                            (object)this.MenuUrl
                        },
                        {
                            "SubMenuId",
                            (object)submenu?.SubMenuId
                        },
                        {
                            "StudentId",
                            (object)this.Id.ToString()
                        },
                        {
                            "ClassId",
                            (object)this.StudentDetails?.FirstOrDefault()?.ClassId
                        },
                        {
                            "PdfStudentInfo",
                            (object)this.PdfStudentInfo
                        },
                        {
                            "StudentStatus",
                            (object)this.StudentDetails.FirstOrDefault()?.IsActive
                        }
                    });
                    __builder3.CloseComponent();
                    continue;
                case "StudentLibraryComponent":
                    __builder3.OpenComponent<StudentLibraryComponent>(215);
                    // Like the activity panel, this reads StudentMain without a null check.
                    __builder3.AddComponentParameter(216, "StudentId", (object)this.StudentMain.StudentID);
                    __builder3.AddComponentParameter(217, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(218, "Height", (object)"439px");
                    __builder3.AddComponentParameter(219, "PdfStudentInfo", (object)this.PdfStudentInfo);
                    __builder3.AddComponentParameter(220, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(221, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentInventoryComponent":
                    __builder3.OpenComponent<StudentInventoryComponent>(202);
                    __builder3.AddComponentParameter(203, "StudentId", (object)this.StudentMain.StudentID);
                    __builder3.AddComponentParameter(204, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(205, "MaxHeight", (object)"615px");
                    // ClassId uses the same throwing int conversion as the lesson plans, so an
                    // empty StudentDetails list stops this panel from rendering.
                    __builder3.AddComponentParameter(206, "ClassId", (object)(int)this.StudentDetails?.FirstOrDefault()?.ClassId);
                    __builder3.AddComponentParameter(207, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(208, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentDocumentsComponent":
                    __builder3.OpenComponent<StudentDocumentsComponent>(189);
                    __builder3.AddComponentParameter(190, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(191, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(192, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.AddComponentParameter(193, "StudentId", (object)this.Id);
                    __builder3.AddComponentParameter(194, "StudentMain", (object)this.StudentMain);
                    // Address parts come from the parent record through null-conditional chains,
                    // so a missing parent passes null for each part, including the ward number.
                    // The formatting option falls back to its type's default via GetValueOrDefault
                    // when AuthResponse or its office profile is absent.
                    __builder3.AddComponentParameter(195, "Address", (object)AddressHelper.GenerateAddress(
                        this.StudentMain?.Parent?.ZoneName,
                        this.StudentMain?.Parent?.DistrictName,
                        this.StudentMain?.Parent?.VdcName,
                        this.StudentMain?.Parent?.WardNo.ToString(),
                        this.StudentMain?.Parent?.Tole,
                        (this.AuthResponse?.TenantOfficesProfile?.AddressFormatting).GetValueOrDefault()));
                    // Only the first detail row is sent, which is null when the list is empty or
                    // null.
                    __builder3.AddComponentParameter(196, "StudentDetails", (object)this.StudentDetails?.FirstOrDefault());
                    __builder3.AddComponentParameter(197, "PdfStudentInfo", (object)this.PdfStudentInfo);
                    __builder3.CloseComponent();
                    continue;
                case "StudentExamRoutineComponent":
                    __builder3.OpenComponent<StudentExamRoutineComponent>(182);
                    __builder3.AddComponentParameter(183, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(184, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(185, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.AddComponentParameter(186, "ClassName", (object)this.StudentDetails?.FirstOrDefault()?.ClassName);
                    // LevelId and ClassId are converted to short here, while other panels take
                    // int. A missing first detail row makes these conversions throw.
                    __builder3.AddComponentParameter(187, "LevelId", (object)(short)this.StudentDetails?.FirstOrDefault()?.LevelId);
                    __builder3.AddComponentParameter(188, "ClassId", (object)(short)this.StudentDetails?.FirstOrDefault()?.ClassId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentTeacherSubjectComponent":
                    __builder3.OpenComponent<StudentTeacherSubjectComponent>(236);
                    // ClassId and SectionId are narrowed to short, and both need a first detail
                    // row.
                    __builder3.AddComponentParameter(237, "ClassId", (object)(short)this.StudentDetails?.FirstOrDefault()?.ClassId);
                    __builder3.AddComponentParameter(238, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(239, "ForStudentProfile", (object)true);
                    __builder3.AddComponentParameter(240, "Height", (object)"506px");
                    __builder3.AddComponentParameter(241, "SectionId", (object)(short)this.StudentDetails?.FirstOrDefault()?.SectionId);
                    __builder3.AddComponentParameter(242, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(243, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentHomeworkComponent":
                    __builder3.OpenComponent<StudentHomeworkComponent>(176);
                    __builder3.AddComponentParameter(177, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(178, "ApplicationUrl", (object)this.ApplicationUrl);
                    __builder3.AddComponentParameter(179, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    // Homework is scoped by class and section from the first detail row. Both
                    // casts throw when that row is absent.
                    __builder3.AddComponentParameter(180, "ClassId", (object)(short)this.StudentDetails?.FirstOrDefault()?.ClassId);
                    __builder3.AddComponentParameter(181, "SectionId", (object)(short)this.StudentDetails?.FirstOrDefault()?.SectionId);
                    __builder3.CloseComponent();
                    continue;
                case "TransportationHistoryComponent":
                    __builder3.OpenComponent<TransportationHistoryComponent>(169);
                    __builder3.AddComponentParameter(170, "StudentId", (object)this.Id);
                    __builder3.AddComponentParameter(171, "MenuUrl", (object)this.MenuUrl);
                    // Shares the LoadStudentData refresh callback with the academic details panel,
                    // so either child can trigger a reload of the whole profile.
                    __builder3.AddComponentParameter(172, "RefreshStudentProfile", (object)EventCallback.Factory.Create((object)this, new Func<Task>(this.LoadStudentData)));
                    __builder3.AddComponentParameter(173, "PdfStudentInfo", (object)this.PdfStudentInfo);
                    __builder3.AddComponentParameter(174, "ApplicationUrl", (object)this.ApplicationUrl);
                    // Like the academic details case, this passes SubMenuId uncast and needs a
                    // non-null submenu.
                    __builder3.AddComponentParameter(175, "SubMenuId", (object)submenu.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                case "StudentProfileTransactionComponent":
                    __builder3.OpenComponent<StudentProfileTransactionComponent>(142);
                    __builder3.AddComponentParameter(143, "StudentId", (object)this.Id);
                    __builder3.AddComponentParameter(144, "MenuUrl", (object)this.MenuUrl);
                    __builder3.AddComponentParameter(145, "PdfStudentInfo", (object)this.PdfStudentInfo);
                    __builder3.AddComponentParameter(146, "ApplicationUrl", (object)this.ApplicationUrl);
                    // ParentId uses a throwing int conversion, so StudentMain must be loaded even
                    // though the surrounding lines use null-conditional access.
                    __builder3.AddComponentParameter(147, "ParentId", (object)(int)this.StudentMain?.ParentId);
                    // The typed EventCallback<double> wraps the synchronous OnBalanceAmountRefresh
                    // handler. The child reports a new balance amount through it, and this
                    // component re-renders afterwards.
                    __builder3.AddComponentParameter(148, "OnBalanceAmountRefresh", (object)EventCallback.Factory.Create<double>((object)this, new Action<double>(this.OnBalanceAmountRefresh)));
                    // String concatenation treats null as empty. With FirstName "Asha" and
                    // LastName null the result is "Asha ", and with StudentMain null the name is a
                    // single space rather than null.
                    __builder3.AddComponentParameter(149, "StudentName", (object)(this.StudentMain?.FirstName + " " + this.StudentMain?.LastName));
                    __builder3.AddComponentParameter(150, "ParentName", (object)(this.StudentMain?.Parent?.PFirstName + " " + this.StudentMain?.Parent?.PLastName));
                    __builder3.AddComponentParameter(151, "MobileNo", (object)this.StudentMain?.Parent?.MobileNo);
                    __builder3.AddComponentParameter(152, "TransactionGridMaxHeight", (object)"475px");
                    // This panel alone receives the whole StudentDetails list rather than its
                    // first row.
                    __builder3.AddComponentParameter(153, "StudentDetails", (object)this.StudentDetails);
                    // Here missing values fall back to zero instead of throwing. With an empty
                    // StudentDetails list, ClassId, LevelId, GroupId and ShiftId each arrive as
                    // (short)0, so the transaction panel still renders.
                    __builder3.AddComponentParameter(154, "ClassId", (object)(this.StudentDetails?.FirstOrDefault()?.ClassId ?? (short)0));
                    __builder3.AddComponentParameter(155, "LevelId", (object)(this.StudentDetails?.FirstOrDefault()?.LevelId ?? (short)0));
                    __builder3.AddComponentParameter(156, "GroupId", (object)(this.StudentDetails?.FirstOrDefault()?.GroupId ?? (short)0));
                    __builder3.AddComponentParameter(157, "ShiftId", (object)(this.StudentDetails?.FirstOrDefault()?.ShiftId ?? (short)0));
                    __builder3.AddComponentParameter(158, "SubMenuId", (object)(Guid)submenu?.SubMenuId);
                    __builder3.CloseComponent();
                    continue;
                default:
                    __builder3.OpenComponent<DynamicComponent>(257);
                    // Any ComponentName not matched above is resolved through GetType and rendered
                    // dynamically, so new panels can be listed in the submenu without a typed case
                    // here.
                    __builder3.AddComponentParameter(258, "Type", (object)StudentProfileComponent.GetType(studentProfile?.Type, studentProfile?.ComponentName));
                    // The default set of parameters is smaller than the calendar's. StudentId is
                    // passed as the raw Id value rather than a string, and there is no ClassId or
                    // StudentStatus, so a dynamically resolved panel must accept exactly these
                    // five keys.
                    __builder3.AddComponentParameter(259, "Parameters", (object)new Dictionary<string, object>()
                    {
                        {
                            "ApplicationUrl",
                            (object)this.ApplicationUrl
                        },
                        {
                            "MenuUrl",
                            (object)this.MenuUrl
                        },
                        {
                            "SubMenuId",
                            (object)submenu?.SubMenuId
                        },
                        {
                            "StudentId",
                            (object)this.Id
                        },
                        {
                            "PdfStudentInfo",
                            (object)this.PdfStudentInfo
                        }
                    });
                    __builder3.CloseComponent();
                    continue;
            }
        }
    }
}
