/*
 * Renders the lesson plan screens with bUnit against recording stubs of every service they take,
 * then checks the filters each screen sends to the lesson plan client and what its grid shows.
 * Each stub's Results dictionary gives a named method its answer, and its Calls list keeps each
 * call's name and arguments. A test can therefore swap an answer between steps and read back the
 * last filter sent. The JS call calculatePageSize is answered with 10, which fixes the grid at ten
 * plans a page, so a TotalCount of 25 makes three pages. Helpers build the services for an exam
 * controller and for a class teacher, and one generic test body drives the daily and yearly
 * screens.
 */
using System.Reflection;
using Allevik.Scoms.Documentation.Components.LessonPlans;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Services;
using Bunit;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using Allevik.Scoms.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>
/// Each test gets its own bUnit context, so the Services and JSInterop set-up it makes apply to
/// that test alone.
/// </summary>
public class TerminalLessonPlansComponentTests : BunitContext
{
    [Fact]
    public void AnAdminsFilterStartsFromTheFirstUpperLevelClassItsFirstSubjectAndExamType()
    {
        // These are the same registrations as AddServicesOfTheScreen, written out here so this
        // test can give the master data two classes of different levels.
        Services.AddNEAPESUI();
        Services.AddScoped<GridColumnsStateHandler>();
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<DebounceService>();
        RecordingStub.Add<ILocalStorageService>(Services); // the screen reads it from two threads at once
        AddAuthorization();
        // Loose mode lets JS calls that have no set-up return defaults instead of failing the
        // render; only the page size needs a real answer.
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int>("calculatePageSize").SetResult(10);
        RecordingStub.Add<IToastService>(Services);
        RecordingStub.Add<IPreviewer>(Services);
        RecordingStub.Add<IExportService>(Services);
        RecordingStub.Add<IAssignmentClient>(Services);
        RecordingStub.Add<IEmployeeInfoClient>(Services);
        // With the exam controller role, the test expects the starting filter to come from the
        // master data classes, exam types and class subjects below, not from a teacher's
        // assignments.
        RecordingStub.Add<IAuthService>(Services, s => s.Results["GetRolesFromClaimAsync"] = new List<string> { RolesOfUser.ExamController.GetDescription() });
        // Class 9 is at level 6, above class 1 at level 3, and the expected filter takes class 9.
        RecordingStub.Add<IMasterDataService>(Services, s => s.Results["GetClassesAsync"] = new List<DtoForStudentClasses>
        {
            new() { ClassId = 1, ClassName = "Three", LevelId = 3 },
            new() { ClassId = 9, ClassName = "Nine", LevelId = 6 }
        });
        // Kept so the test can check which level the exam types were asked for.
        var examTypes = RecordingStub.Add<IExamTypeService>(Services, s => s.Results["GetAllExamTypesAsync"] = new List<DtoForExamType> { new() { ExamTypeId = 7, ExamType = "First term" }, new() { ExamTypeId = 8 } });
        RecordingStub.Add<IClassSubjectService>(Services, s => s.Results["ClassWiseSubjectAsync"] = new List<DtoForClassSubject> { new() { SubjectId = 4, SubjectName = "Science" }, new() { SubjectId = 5 } });
        // Kept for its recorded calls, which hold the filter the screen sent.
        var plans = RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results["GetTerminalLessonPlansAsync"] = new List<DtoForTerminalLessonPlan>
        {
            new() { Id = 3, ClassName = "Nine", SubjectName = "Science", Lesson = "Cells", EstimatedPeriod = 6, TotalCount = 1, EditDataLogs = [] }
        });

        // The menu's row action (edit) is drawn on each plan.
        var subMenuId = Guid.NewGuid();
        // ScomsConfig is static, so the current permissions are saved here and put back as soon as
        // Render returns, keeping this entry out of other tests. The edit button checked below
        // comes from the entry that was in place during that render.
        var permissions = ScomsConfig.OfficeApplicationsPermissions;
        // The application and menu URLs match the ApplicationUrl and MenuUrl passed to the screen,
        // and the Edit action sits under the same SubMenuId.
        ScomsConfig.OfficeApplicationsPermissions = [new OfficeApplicationsPermission
        {
            Application = new ApplicationDto { Url = "/academic" },
            ApplicationMenus = [new DtoForMainMenus { Url = "/lessonplans", ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = subMenuId,
                Actions = [new DtoForActions { Title = "Edit", Function = "OnEditBtnClicked", ButtonClass = "btn-edit", Icon = "fa fa-edit", IsActive = true }] }] }]
        }];
        var cut = Render<TerminalLessonPlansComponent>(p => p.Add(x => x.SubMenuId, subMenuId).Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "lessonplans"));
        ScomsConfig.OfficeApplicationsPermissions = permissions;

        // The first fetch finishes asynchronously, so the test waits for its plan to appear before
        // reading the stubs.
        cut.WaitForAssertion(() => Assert.Contains("Cells", cut.Markup));
        Assert.NotNull(cut.Find("tbody button.btn-edit"));
        // Single also proves the screen fetched the plans only once while starting up.
        var filter = (TerminalLessonPlanFilter)plans.Calls.Single(c => c.Name == "GetTerminalLessonPlansAsync").Args[0]!;
        // Traced through: class 9 is the level-6 class, subject 4 and exam type 7 are the first of
        // their lists, and TeacherId is left at 0.
        Assert.Equal((9, 4, 7, 0), (filter.ClassId, filter.SubjectId, filter.ExamTypeId, filter.TeacherId));
        // The exam types were asked for once, with the chosen class's level 6 passed as a short.
        Assert.Equal((short)6, examTypes.Calls.Single().Args[0]);
    }

    [Fact]
    public async Task AnExportFromPageTwoTakesEveryPlanAndTheGridKeepsPagingByTen()
    {
        // Plans(1, 10) is page one of 25 plans; every plan carries TotalCount 25, so the pager
        // shows three pages of ten.
        static List<DtoForTerminalLessonPlan> Plans(int from, int to) =>
            Enumerable.Range(from, to - from + 1).Select(i => new DtoForTerminalLessonPlan { Id = i, Lesson = $"Lesson {i}", TotalCount = 25, EditDataLogs = [] }).ToList();
        var export = AddServicesOfAnExamController(new DtoForClassSubject { SubjectId = 4 });
        var plans = RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results["GetTerminalLessonPlansAsync"] = Plans(1, 10));
        var cut = Render<TerminalLessonPlansComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "lessonplans"));
        cut.WaitForAssertion(() => Assert.Contains("Lesson 10", cut.Markup));
        // Swapped before the click so that the page-two fetch gets plans 11 to 20.
        plans.Results["GetTerminalLessonPlansAsync"] = Plans(11, 20);
        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        cut.WaitForAssertion(() => Assert.Contains("Lesson 11", cut.Markup));

        // The export's fetch gets all 25 plans in one answer.
        plans.Results["GetTerminalLessonPlansAsync"] = Plans(1, 25);
        // As the menu's Export Excel does; called outside a click so that, as after the app's awaited fetch, a render is not held back.
        await cut.InvokeAsync(cut.Instance.ExportToExcelAsync);
        // All 25 plans reach the export service, not only the ten in view.
        Assert.Equal(25, ((ExportDto<DtoForTerminalLessonPlan>)export.Calls.Single().Args[0]!).Data.Count);
        // Plan 11 still heads the grid, so the export did not replace the page being shown.
        Assert.Contains("Lesson 11", cut.Find("tbody tr").TextContent);

        plans.Results["GetTerminalLessonPlansAsync"] = Plans(21, 25);
        // The next-page arrow is clicked from page 2. The filter sent must still ask for ten a
        // page and for page 3, which shows the export left the paging as it was.
        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.InnerHtml.Contains("fa-angle-right")).Click());
        var filter = (TerminalLessonPlanFilter)plans.Calls.Last().Args[0]!;
        Assert.Equal((10, 3), (filter.PageSize, filter.PageNumber));
    }

    [Fact]
    public async Task ASearchTypedOrSubjectPickedOnPageTwoListsTheFirstPageOfItsPlans()
    {
        // count sets how many plans come back and total sets what TotalCount reports, so Plans(10,
        // 21) is a first page of ten out of 21, which is three pages.
        static List<DtoForTerminalLessonPlan> Plans(int count, int total) =>
            Enumerable.Range(1, count).Select(i => new DtoForTerminalLessonPlan { Id = i, Lesson = $"Lesson {i}", TotalCount = total, EditDataLogs = [] }).ToList();
        AddServicesOfAnExamController(new() { SubjectId = 4, SubjectName = "Science" }, new() { SubjectId = 5, SubjectName = "Mathematics" });
        var plans = RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results["GetTerminalLessonPlansAsync"] = Plans(10, 25));
        var cut = Render<TerminalLessonPlansComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "lessonplans"));
        cut.WaitForAssertion(() => Assert.Contains("Lesson 10", cut.Markup));
        // Reads the filter of the most recent plan fetch.
        TerminalLessonPlanFilter LastFilter() => (TerminalLessonPlanFilter)plans.Calls.Last().Args[0]!;

        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        // 25 plans at ten a page give three pages, and page 2 is now in view.
        cut.WaitForAssertion(() => Assert.Contains("2 of 3 pages", cut.Markup));
        plans.Results["GetTerminalLessonPlansAsync"] = Plans(10, 21);
        // The search is typed while page 2 is shown, and the answer reports 21 plans in all.
        await cut.InvokeAsync(() => cut.Find("input[placeholder=Search]").Input("Lesson"));
        // The wait is three seconds rather than the default to allow for the search being sent
        // some time after the typing.
        cut.WaitForAssertion(() => Assert.Equal("Lesson", LastFilter().GlobalSearch), TimeSpan.FromSeconds(3));
        // The search starts again at page 1 even though page 2 was in view.
        Assert.Equal(1, LastFilter().PageNumber);
        cut.WaitForAssertion(() => Assert.Contains("1 of 3 pages", cut.Markup));

        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        cut.WaitForAssertion(() => Assert.Contains("2 of 3 pages", cut.Markup));
        // Mathematics has three plans: one page, the first.
        plans.Results["GetTerminalLessonPlansAsync"] = Plans(3, 3);
        // Clicking the input opens the subject dropdown so its items are drawn; the Mathematics
        // item, SubjectId 5, is then clicked.
        await cut.InvokeAsync(() => cut.Find("input[placeholder=Subject]").Click());
        await cut.InvokeAsync(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "Mathematics").Click());
        cut.WaitForAssertion(() => Assert.Contains("1 of 1 pages", cut.Markup));
        // Subject 5 at page 1: picking a subject also starts the paging again.
        Assert.Equal((5, 1), (LastFilter().SubjectId, LastFilter().PageNumber));
    }

    /// <summary>The services the lesson plan screens take, ten plans a page; returns the export's recorder.</summary>
    private RecordingStub AddServicesOfTheScreen()
    {
        Services.AddNEAPESUI();
        Services.AddScoped<GridColumnsStateHandler>();
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<DebounceService>();
        RecordingStub.Add<ILocalStorageService>(Services);
        AddAuthorization();
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int>("calculatePageSize").SetResult(10);
        RecordingStub.Add<IToastService>(Services);
        RecordingStub.Add<IPreviewer>(Services);
        return RecordingStub.Add<IExportService>(Services);
    }

    /// <summary>The services the terminal plans take, as an exam controller has them for class Nine with <paramref name="subjects"/>; returns the export's recorder.</summary>
    private RecordingStub AddServicesOfAnExamController(params DtoForClassSubject[] subjects)
    {
        var export = AddServicesOfTheScreen();
        RecordingStub.Add<IAssignmentClient>(Services);
        RecordingStub.Add<IEmployeeInfoClient>(Services);
        RecordingStub.Add<IAuthService>(Services, s => s.Results["GetRolesFromClaimAsync"] = new List<string> { RolesOfUser.ExamController.GetDescription() });
        // There is only one class, so the starting filter has just class 9 to take.
        RecordingStub.Add<IMasterDataService>(Services, s => s.Results["GetClassesAsync"] = new List<DtoForStudentClasses> { new() { ClassId = 9, ClassName = "Nine", LevelId = 6 } });
        RecordingStub.Add<IExamTypeService>(Services, s => s.Results["GetAllExamTypesAsync"] = new List<DtoForExamType> { new() { ExamTypeId = 7 } });
        // The subjects passed in become the class's subject list, in the order given.
        RecordingStub.Add<IClassSubjectService>(Services, s => s.Results["ClassWiseSubjectAsync"] = subjects.ToList());
        return export;
    }

    /// <summary>The services the daily and yearly plans take, as class One's teacher has them, ten plans a page; returns the export's recorder.</summary>
    private RecordingStub AddServicesOfClassOnesTeacher()
    {
        var export = AddServicesOfTheScreen();
        // Class One is the teacher's only assigned class, and subject 1 is its only subject.
        RecordingStub.Add<IAssignmentClient>(Services, s => s.Results["GetTeacherAssignedClassAsync"] = new List<DtoForStudentClasses> { new() { ClassId = 1, ClassName = "One" } });
        RecordingStub.Add<IEmployeeInfoClient>(Services, s => s.Results["GetTeacherSubjectsAsync"] = new List<DtoForTeacherSubject> { new() { ClassId = 1, SubjectId = 1 } });
        // The auth stub gets no roles answer here, unlike the exam controller set-up.
        RecordingStub.Add<IAuthService>(Services);
        RecordingStub.Add<IMasterDataService>(Services);
        RecordingStub.Add<IClassSubjectService>(Services);
        return export;
    }

    [Fact]
    public async Task ADailyExportFromPageTwoTakesEveryPlanAndTheGridKeepsPagingByTen()
    {
        static List<DtoForDailyLessonPlan> Plans(int from, int to) =>
            Enumerable.Range(from, to - from + 1).Select(i => new DtoForDailyLessonPlan { Id = i, Lesson = $"Lesson {i}", TotalCount = 25 }).ToList();
        // The same steps as the terminal export test, run on the daily screen with a class
        // teacher's services.
        var export = AddServicesOfClassOnesTeacher();
        var plans = RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results["GetDailyLessonPlansAsync"] = Plans(1, 10));
        var cut = Render<DailyLessonPlansComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "lessonplans"));
        cut.WaitForAssertion(() => Assert.Contains("Lesson 10", cut.Markup));
        plans.Results["GetDailyLessonPlansAsync"] = Plans(11, 20);
        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        cut.WaitForAssertion(() => Assert.Contains("Lesson 11", cut.Markup));

        plans.Results["GetDailyLessonPlansAsync"] = Plans(1, 25);
        await cut.InvokeAsync(cut.Instance.ExportToExcelAsync);
        Assert.Equal(25, ((ExportDto<DtoForDailyLessonPlan>)export.Calls.Single().Args[0]!).Data.Count);
        // Plan 11 still heads the grid after the export.
        Assert.Contains("Lesson 11", cut.Find("tbody tr").TextContent);

        plans.Results["GetDailyLessonPlansAsync"] = Plans(21, 25);
        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.InnerHtml.Contains("fa-angle-right")).Click());
        var filter = (DailyLessonPlanFilter)plans.Calls.Last().Args[0]!;
        // Ten a page, and page 3 after the next arrow from page 2.
        Assert.Equal((10, 3), (filter.PageSize, filter.PageNumber));
    }

    [Fact]
    public async Task AYearlyExportFromPageTwoTakesEveryPlanAndTheGridKeepsPagingByTen()
    {
        // Yearly plans are told apart by ClassName, so the waits below look for Class 10 and Class
        // 11.
        static List<DtoForYearlyLessonPlan> Plans(int from, int to) =>
            Enumerable.Range(from, to - from + 1).Select(i => new DtoForYearlyLessonPlan { Id = i, ClassName = $"Class {i}", TotalCount = 25 }).ToList();
        var export = AddServicesOfClassOnesTeacher();
        var plans = RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results["GetYearlyLessonPlansAsync"] = Plans(1, 10));
        var cut = Render<YearlyLessonPlansComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "lessonplans"));
        cut.WaitForAssertion(() => Assert.Contains("Class 10", cut.Markup));
        plans.Results["GetYearlyLessonPlansAsync"] = Plans(11, 20);
        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        cut.WaitForAssertion(() => Assert.Contains("Class 11", cut.Markup));

        plans.Results["GetYearlyLessonPlansAsync"] = Plans(1, 25);
        await cut.InvokeAsync(cut.Instance.ExportToExcelAsync);
        Assert.Equal(25, ((ExportDto<DtoForYearlyLessonPlan>)export.Calls.Single().Args[0]!).Data.Count);
        // The export leaves the second page in view, with Class 11 first.
        Assert.Contains("Class 11", cut.Find("tbody tr").TextContent);

        plans.Results["GetYearlyLessonPlansAsync"] = Plans(21, 25);
        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.InnerHtml.Contains("fa-angle-right")).Click());
        var filter = (YearlyLessonPlanFilter)plans.Calls.Last().Args[0]!;
        Assert.Equal((10, 3), (filter.PageSize, filter.PageNumber));
    }

    /// <summary>
    /// Runs the shared search and subject steps on the yearly screen, whose plans carry their
    /// number in ClassName.
    /// </summary>
    [Fact]
    public Task AYearlySearchTypedOrSubjectPickedOnPageTwoListsTheFirstPageOfItsPlans() =>
        SearchTypedOrSubjectPickedOnPageTwoListsTheFirstPageOfItsPlans<YearlyLessonPlansComponent, YearlyLessonPlanFilter>("GetYearlyLessonPlansAsync",
            (count, total) => Enumerable.Range(1, count).Select(i => new DtoForYearlyLessonPlan { Id = i, ClassName = $"Class {i}", TotalCount = total }).ToList(),
            "Class 10", f => (f.GlobalSearch, f.SubjectId, f.PageNumber));

    /// <summary>
    /// Runs the shared search and subject steps on the daily screen, whose plans carry their number
    /// in Lesson.
    /// </summary>
    [Fact]
    public Task ADailySearchTypedOrSubjectPickedOnPageTwoListsTheFirstPageOfItsPlans() =>
        SearchTypedOrSubjectPickedOnPageTwoListsTheFirstPageOfItsPlans<DailyLessonPlansComponent, DailyLessonPlanFilter>("GetDailyLessonPlansAsync",
            (count, total) => Enumerable.Range(1, count).Select(i => new DtoForDailyLessonPlan { Id = i, Lesson = $"Lesson {i}", TotalCount = total }).ToList(),
            "Lesson 10", f => (f.GlobalSearch, f.SubjectId, f.PageNumber));

    /// <summary>Lists page 2 of 25 plans, then types a search and, from page 2 again, picks Mathematics: each asks for page 1.</summary>
    private async Task SearchTypedOrSubjectPickedOnPageTwoListsTheFirstPageOfItsPlans<TScreen, TFilter>(string listMethod,
        Func<int, int, object> plans, string tenthPlan, Func<TFilter, (string Search, int SubjectId, int Page)> read)
        where TScreen : Microsoft.AspNetCore.Components.IComponent
    {
        AddServicesOfClassOnesTeacher();
        // Registered again after the helper's teacher subjects, now with two subjects so that
        // Mathematics, SubjectId 2, can be picked. The test relies on this later registration
        // being the one the screen gets.
        RecordingStub.Add<IEmployeeInfoClient>(Services, s => s.Results["GetTeacherSubjectsAsync"] = new List<DtoForTeacherSubject>
        {
            new() { ClassId = 1, SubjectId = 1, SubjectName = "English" },
            new() { ClassId = 1, SubjectId = 2, SubjectName = "Mathematics" }
        });
        var client = RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results[listMethod] = plans(10, 25));
        // DynamicComponent renders the type given as TScreen and passes the parameters by name, so
        // one body serves both the daily and yearly screens.
        var cut = Render<Microsoft.AspNetCore.Components.DynamicComponent>(p => p.Add(x => x.Type, typeof(TScreen))
            .Add(x => x.Parameters, new Dictionary<string, object> { ["ApplicationUrl"] = "academic", ["MenuUrl"] = "lessonplans" }));
        cut.WaitForAssertion(() => Assert.Contains(tenthPlan, cut.Markup));
        (string Search, int SubjectId, int Page) LastFilter() => read((TFilter)client.Calls.Last().Args[0]!);

        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        cut.WaitForAssertion(() => Assert.Contains("2 of 3 pages", cut.Markup));
        client.Results[listMethod] = plans(10, 21);
        await cut.InvokeAsync(() => cut.Find("input[placeholder=Search]").Input("Lesson"));
        // As on the terminal screen, the search must be sent with the typed text and must ask for
        // page 1.
        cut.WaitForAssertion(() => Assert.Equal("Lesson", LastFilter().Search), TimeSpan.FromSeconds(3));
        Assert.Equal(1, LastFilter().Page);
        cut.WaitForAssertion(() => Assert.Contains("1 of 3 pages", cut.Markup));

        await cut.InvokeAsync(() => cut.FindAll(".pagination-container button").First(b => b.TextContent == "2").Click());
        cut.WaitForAssertion(() => Assert.Contains("2 of 3 pages", cut.Markup));
        // Mathematics has three plans: one page, the first.
        client.Results[listMethod] = plans(3, 3);
        await cut.InvokeAsync(() => cut.Find("input[placeholder=Subject]").Click());
        await cut.InvokeAsync(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "Mathematics").Click());
        cut.WaitForAssertion(() => Assert.Contains("1 of 1 pages", cut.Markup));
        // Subject 2 at page 1, read through the screen-specific read function.
        Assert.Equal((2, 1), (LastFilter().SubjectId, LastFilter().Page));
    }

    [Fact]
    public void AUserWithoutClassesWhoIsNoAdminHereStillGetsThePlansListed()
    {
        // The same set-up as the first test but with the admin role; the master data, exam type
        // and class subject stubs get no answers.
        Services.AddNEAPESUI();
        Services.AddScoped<GridColumnsStateHandler>();
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<DebounceService>();
        RecordingStub.Add<ILocalStorageService>(Services);
        AddAuthorization();
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int>("calculatePageSize").SetResult(10);
        var toast = RecordingStub.Add<IToastService>(Services);
        RecordingStub.Add<IPreviewer>(Services);
        RecordingStub.Add<IExportService>(Services);
        RecordingStub.Add<IAssignmentClient>(Services);
        RecordingStub.Add<IEmployeeInfoClient>(Services);
        RecordingStub.Add<IAuthService>(Services, s => s.Results["GetRolesFromClaimAsync"] = new List<string> { RolesOfUser.Admin.GetDescription() });
        RecordingStub.Add<IMasterDataService>(Services);
        RecordingStub.Add<IExamTypeService>(Services);
        RecordingStub.Add<IClassSubjectService>(Services);
        RecordingStub.Add<ILessonPlanClient>(Services, s => s.Results["GetTerminalLessonPlansAsync"] = new List<DtoForTerminalLessonPlan>
        {
            new() { Id = 3, ClassName = "Nine", Lesson = "Cells", TotalCount = 1, EditDataLogs = [] }
        });

        // No SubMenuId is passed, so no row actions are expected here; the test only checks that
        // the list loads.
        var cut = Render<TerminalLessonPlansComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "lessonplans"));

        cut.WaitForAssertion(() => Assert.Contains("Cells", cut.Markup));
        // The plans must be listed with no error toast, even though there are no classes to build
        // a filter from.
        Assert.DoesNotContain(toast.Calls, c => c.Name == "ShowError");
    }
}
