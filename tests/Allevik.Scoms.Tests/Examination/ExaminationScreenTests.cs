/*
 * Drives the examination screens end to end. Each test signs in through the base class, stores the
 * office values the screens use, renders a screen by type inside a DynamicComponent, and then
 * clicks and types through its markup. It then checks the requests recorded in Sent, the toasts
 * raised and what the screen instance holds. Screens draw their action buttons from
 * ScomsConfig.OfficeApplicationsPermissions, which the constructor sets to one sub menu with Add
 * and Generate actions. Tests that need another action add it to that list before opening the
 * screen. Some tests first put data in through the client services or raw API posts built on
 * Api.CreateClient, so the screen has subjects, marks, routines or students to show.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Examination.Components.AttendanceEntry;
using Allevik.Scoms.Examination.Components.EvaluationEntry;
using Allevik.Scoms.Examination.Components.EvaluationReports;
using Allevik.Scoms.Examination.Components.IssueEvalutaionReports;
using Allevik.Scoms.Examination.Components.MarksEntry;
using Allevik.Scoms.Examination.Components.Setup;
using Allevik.Scoms.Examination.Components.SymbolNo;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using Allevik.Welnozo.Examination.Components.Support;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class ExaminationScreenTests : SignedInScreenTest
{
    /// <summary>
    /// Static so that the permission entry built in the constructor and the SubMenuId passed to
    /// every screen are the same value.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// xUnit builds a new instance for each test, so this constructor runs before every test, and
    /// actions that a test adds to the list stay with that test.
    /// </summary>
    public ExaminationScreenTests()
    {
        // Registered by MauiProgram from the Students namespace, which the base class does not scan.
        Services.AddScoped<CYRODEX.Client.Interface.Examination.IOverviewClient, CYRODEX.Client.Interface.Students.OverviewClient>();
        // ??= keeps any palette and passed-by settings already on the static config and fills them
        // only when they are null.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.PassedBy ??= new() { ["Subject"] = true, ["Total"] = false };
        // Assigned outright, unlike the two settings above, so each test starts from the Add and
        // Generate actions with Read, Create and Edit permissions.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/examination", Key = "examination" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Add", Function = "OnAddBtnClickedAsync", ButtonClass = "btn-add" },
                            new DtoForActions { Title = "Generate", Function = "OpenGenerateSymbolNoDialog", ButtonClass = "btn-generate" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.Create, PermissionType.Edit] }] }]
            }
        ];
    }

    /// <summary>
    /// Signs in before anything is stored or rendered. The TypeId 1 in officeDetails is the typeId
    /// that the level screens are expected to send.
    /// </summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenAsync(Type screen, string user = "admin", string password = "Admin@123")
    {
        await SignInAsync(user, password);
        Store("officeId", 1);
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        // The three parameters match the permission entry built in the constructor, which is what
        // lets the sub menu's actions be drawn.
        return Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "examination", ["MenuUrl"] = "setup" }));
    }

    [Theory]
    [InlineData(typeof(YearListComponent), "GET /general/api/1/Years/GetAllYear")]
    [InlineData(typeof(StudentClassComponent), "GET /general/api/1/StudentClasses/getclasses")]
    [InlineData(typeof(SectionComponent), "GET /general/api/1/StudentSections/getsectionsbyclass?classId=1")]
    [InlineData(typeof(GroupTypesComponent), "GET /general/api/1/Groups/getgroups")]
    [InlineData(typeof(HouseListComponent), "GET /general/api/1/Houses/gethouses")]
    [InlineData(typeof(BatchComponent), "GET /general/api/1/batch/batches")]
    [InlineData(typeof(ClassPeriodComponent), "GET /examination/api/1/StudentClass/listclassperiod?classId=1")]
    [InlineData(typeof(ClassSubjectsComponent), "GET /examination/api/1/ClassSubject/classwisesubects?classId=1")]
    [InlineData(typeof(EvaluationNameSetupComponent), "GET /examination/api/1/EvaluationSubject/getevaluations")]
    [InlineData(typeof(MarksEntryComponent), "GET /allevikhrm/api/1/Assignment/teachersubjectsformarkentry")]
    [InlineData(typeof(BoardMarksEntryComponent), "GET /allevikhrm/api/1/Assignment/teachersubjectsformarkentry")]
    [InlineData(typeof(EvaluationReportComponent), "GET /examination/api/1/ExamTypes/examtypesbylevel")]
    [InlineData(typeof(ResultComponent), "GET /examination/api/1/MarkProcessing/processingrequests")]
    [InlineData(typeof(IssueEvaluationReportComponent), "GET /examination/api/1/Evaluation/evaluationreports")]
    [InlineData(typeof(EvaluationSupportComponent), "GET /communication/api/1/IssueReports/")]
    public async Task EachScreenOpensFromItsMenuAndLoadsFromTheApi(Type screen, string request)
    {
        var cut = await OpenAsync(screen);

        // Each InlineData pairs a screen with the start of a request it must send; StartsWith
        // allows extra query text after it.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith(request)));
        // Once no spinner is left the loading has ended, and by then no error toast may have been
        // raised.
        cut.WaitForAssertion(() => Assert.DoesNotContain("spinner", cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Theory]
    [InlineData(typeof(BatchComponent), "POST /general/api/1/batch/submit", "New batch added successfully")]
    [InlineData(typeof(HouseListComponent), "POST /general/api/1/Houses/submithouse", "New house added successfully")]
    [InlineData(typeof(GroupTypesComponent), "POST /general/api/1/Groups/submitgroup", "New group type added successfully")]
    public async Task SetupPanelsSaveOnlyOnceTheNameIsGiven(Type screen, string request, string message)
    {
        var cut = await OpenAsync(screen);
        // The Add action comes from the constructor's permissions, and the panel's save button
        // must start out disabled.
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());

        cut.WaitForAssertion(() => Assert.True(cut.Find("button.btn-primary").HasAttribute("disabled")));
        // The name box is the panel's last input, and typing in it enables saving.
        cut.FindAll("input").Last().Input("Everest");
        cut.Find("button.btn-primary").Click();

        // After saving, the test expects the success toast, the POST in Sent and the new name in
        // the list.
        cut.WaitForAssertion(() => Assert.Contains(message, Toasts.Successes));
        Assert.Contains(request, Sent);
        cut.WaitForAssertion(() => Assert.Contains("Everest", cut.Markup));
    }

    [Fact]
    public async Task ExaminationSetupIsAddedForTheExamTypeShown()
    {
        // Both static values are set to 1 in one chained assignment.
        ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
        var cut = await OpenAsync(typeof(ExaminationSetupComponent));
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());

        cut.WaitForAssertion(() => Assert.Contains("Add Exam Setup", cut.Markup));
        // The three date pickers get their dates through their OnSelect callbacks, as a pick in
        // the calendar would.
        var dates = cut.FindComponents<DatePickerComponent>();
        foreach (var (picker, date) in dates.Zip(["2082/05/01", "2082/05/10", "2082/05/20"]))
            await picker.InvokeAsync(() => picker.Instance.OnSelect.InvokeAsync(date));
        var allClasses = cut.FindComponents<ScomsCheckbox>().Single(c => c.Instance.Label == "All Classes");
        // All Classes is ticked through its CheckedChanged callback.
        await allClasses.InvokeAsync(() => allClasses.Instance.CheckedChanged.InvokeAsync(true));
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        cut.WaitForAssertion(() => Assert.Contains("Examination setup submitted successfully", Toasts.Successes));
        // The third date showing in the list means the new setup is listed under the exam type in
        // view.
        cut.WaitForAssertion(() => Assert.Contains("2082/05/20", cut.Markup));
    }

    [Fact]
    public async Task ExaminationSetupShowsItsListAgainAfterARefresh()
    {
        ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
        // Adds a Refresh action that calls RefreshExamTypesAsync to this test's permission list.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Refresh", Function = "RefreshExamTypesAsync", ButtonClass = "btn-refresh" });
        var cut = await OpenAsync(typeof(ExaminationSetupComponent));
        cut.WaitForAssertion(() => Assert.Contains("Exam Type", cut.Markup));

        // The refresh is clicked with AnswerLater on. The list heading must come back, and no
        // spinner may remain.
        AnswerLater = true;
        cut.Find("button.btn-refresh").Click();

        cut.WaitForAssertion(() => Assert.Contains("Exam Type", cut.Markup));
        Assert.DoesNotContain("spinner", cut.Markup);
    }

    [Fact]
    public async Task ExaminationSetupListsTheSetupsOfTheExamTypeShownAfterARefresh()
    {
        ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Refresh", Function = "RefreshExamTypesAsync", ButtonClass = "btn-refresh" });
        var cut = await OpenAsync(typeof(ExaminationSetupComponent));
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Exam Type']").Click());
        // Choosing the Final Examination lists that exam type's setups.
        cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Final Examination")).Click();
        // The seed's setup of class One's Final Examination.
        cut.WaitForAssertion(() => Assert.Contains("2084/12/30", cut.Markup));

        cut.Find("button.btn-refresh").Click();

        // After the refresh the dropdown goes back to First Terminal, and the Final Examination
        // setup must no longer show.
        cut.WaitForAssertion(() => Assert.Equal("First Terminal", cut.Find("input[placeholder='Exam Type']").GetAttribute("value")));
        Assert.DoesNotContain("2084/12/30", cut.Markup);
    }

    [Fact]
    public async Task EvaluationClassSetupListsAndSavesTheEvaluationsByName()
    {
        ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Submit", Function = "OnEvaluationSubmit", ButtonClass = "btn-submit" });
        var cut = await OpenAsync(typeof(EvaluationClassSetupComponent));
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Exam Types']").Click());
        cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Final Examination")).Click();
        cut.WaitForAssertion(() => Assert.Contains("Project Work", cut.Markup));

        // The second number box is Project Work's full mark, which is set to 25.
        cut.FindAll("tbody input[type=number]")[1].Input("25");
        cut.Find("button.btn-submit").Click();
        // Submit asks for confirmation, and Yes sends the entries.
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Yes").Click();

        cut.WaitForAssertion(() => Assert.Contains("Evaluation entries submitted successfully", Toasts.Successes));
        // The list must be read twice: once when the exam type is picked and once after saving.
        cut.WaitForAssertion(() => Assert.Equal(2, Sent.Count(s => s.StartsWith("GET /examination/api/1/EvaluationSubject/getevaluationsubjectclas/getevaluationsubjectclass?examTypeId=2"))));
        var rows = cut.FindComponent<EvaluationClassSetupComponent>().Instance.Evaluations!;
        // Class Test keeps 10 and Project Work carries the 25 typed, in that order.
        Assert.Equal([("Class Test", 10m), ("Project Work", 25m)], rows.Select(r => (r.EvaluationName, r.FullMark)));
        Assert.Contains("Project Work", cut.Markup);
    }

    [Fact]
    public async Task ClassSubjectKeepsItsMarksWhenTheChangeToGradeIsDeclined()
    {
        // A class subject that uses marks, not grade, is saved through the client before the
        // screen opens.
        var classSubjects = new CYRODEX.Client.Services.Examination.ClassSubjectService(Api.CreateClient());
        await classSubjects.SubmitClassSubjectAsync(new DtoForClassSubject { SubjectId = 1, ClassId = 1, YearId = 1, OfficeId = 1, TheoryFm = 75, TheoryPm = 30, CrHrTh = 4 });
        Store("userYear", 1);
        var cut = await OpenAsync(typeof(ClassSubjectsComponent));
        cut.WaitForAssertion(() => cut.Find("button[title=Edit]").Click());
        // Switching to grade makes Update ask whether to change from Marks to Grade. No declines
        // the change, the switch is put back, and the second Update saves.
        cut.WaitForAssertion(() => cut.Find("#grade").Change(true));

        cut.FindAll("button").First(b => b.TextContent.Trim() == "Update").Click();
        cut.WaitForAssertion(() => Assert.Contains("from Marks to Grade?", cut.Markup));
        cut.FindAll("button").First(b => b.TextContent.Trim() == "No").Click();
        cut.WaitForAssertion(() => cut.Find("#grade").Change(false));
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Update").Click();

        cut.WaitForAssertion(() => Assert.Contains("Class Subject updated successfully", Toasts.Successes));
        var saved = (await classSubjects.ClassWiseSubjectAsync(1, 1, 1)).Single();
        // Read back from the API, the subject still uses marks, with 75, 30 and 4 as first saved.
        Assert.Equal((false, 75, 30, 4), (saved.IsGrade, saved.TheoryFm, saved.TheoryPm, saved.CrHrTh));
    }

    [Theory]
    [InlineData(typeof(SchoolAttendanceComponent), "Mark entry examination setup is incomplete")]
    [InlineData(typeof(EvaluationEntryComponent), "Mark entry examination setup is incomplete")]
    [InlineData(typeof(SubjectSelectionComponent), "No subject found for the selected class")]
    public async Task ScreensSayWhatTheSelectedClassLacks(Type screen, string message)
    {
        var cut = await OpenAsync(screen);

        // StartsWith allows the toast to carry more text after the message.
        cut.WaitForAssertion(() => Assert.Contains(Toasts.Errors, e => e.StartsWith(message)));
    }

    [Fact]
    public async Task MarksDerivationSaysTheClassHasNoExamType()
    {
        // The seed's exam types of class One's level, put out of use.
        foreach (var typeId in new[] { 1, 2 })
            await Api.CreateClient().PostAsJsonAsync("examination/api/1/ExamTypes/submitexamtype", new { ExamTypeId = typeId, IsActive = false });
        // With both exam types inactive, the screen has none to offer for the class.
        var cut = await OpenAsync(typeof(MarksDerivationComponent));

        cut.WaitForAssertion(() => Assert.Contains(Toasts.Errors, e => e.StartsWith("No exam type found for the selected class")));
    }

    [Theory]
    [InlineData(typeof(MarksEntryComponent))]
    [InlineData(typeof(EvaluationEntryComponent))]
    public async Task TheTeacherEntersTheMarksOfAnExamWithItsSetup(Type screen)
    {
        var cut = await OpenAsTeacherAsync(screen);

        // examTypeId=2 matches the stored examTypeId, and yearid=1 the stored userYear.
        cut.WaitForAssertion(() => Assert.Contains("GET /examination/api/1/ExaminationSetup/classwiseexaminationsetup?yearid=1&classId=1&examTypeId=2", Sent));
        cut.WaitForAssertion(() => Assert.Contains("Sita Parent", cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task MarksEntryKeepsTheTheoryMarkSaved()
    {
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Update", Function = "UpdateStudentsMarksAsync", ButtonClass = "btn-update" });
        var cut = await OpenAsTeacherAsync(typeof(MarksEntryComponent));
        cut.WaitForAssertion(() => Assert.Contains("Sita Parent", cut.Markup));
        // 75 is the theory mark shown before the edit.
        Assert.Contains("75", cut.Markup);

        // The first number box of the row holds the theory mark.
        cut.Find("tbody input[type=number]").Input("62");
        cut.Find("button.btn-update").Click();
        cut.WaitForAssertion(() => Assert.Contains("Marks updated successfully", Toasts.Successes));
        // English is picked again after the save, so the 62 checked below is what the screen shows
        // after that pick, not only the typed value.
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Subject']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("English")).Click());

        cut.WaitForAssertion(() => Assert.Equal("62", cut.Find("tbody input[type=number]").GetAttribute("value")));
        // The screen's own list holds 62 as well.
        Assert.Equal(62, cut.FindComponent<MarksEntryComponent>().Instance.StudentsMarks.Single().TheoryMark);
    }

    [Fact]
    public async Task EvaluationEntryKeepsTheMarkSaved()
    {
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Submit", Function = "OnEvaluationSubmit", ButtonClass = "btn-submit" });
        var cut = await OpenAsTeacherAsync(typeof(EvaluationEntryComponent));
        cut.WaitForAssertion(() => Assert.Contains("Project Work (FM: 20)", cut.Markup));

        cut.FindAll("tbody input[type=number]")[1].Input("17");
        // Reads are counted before the submit, so exactly one more afterwards means the screen
        // read the details once after saving.
        var reads = Sent.Count(s => s.StartsWith("GET /examination/api/1/EvaluationSubject/getevaluationdetails?"));
        cut.Find("button.btn-submit").Click();
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Yes").Click();

        cut.WaitForAssertion(() => Assert.Contains("Evaluation entries submitted successfully", Toasts.Successes));
        cut.WaitForAssertion(() => Assert.Equal(reads + 1, Sent.Count(s => s.StartsWith("GET /examination/api/1/EvaluationSubject/getevaluationdetails?"))));
        var student = cut.FindComponent<EvaluationEntryComponent>().Instance.Evaluations.Single();
        Assert.Equal(("Sita Parent", "1"), (student.FullName, student.RollNo));
        // The first evaluation is left at 0, and the second holds the 17 typed.
        Assert.Equal([0m, 17m], student.EvaluationDetails.Select(e => e.EvalNo));
    }

    /// <summary>The screen as the teacher opens it for the Final Examination, with English picked.</summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenAsTeacherAsync(Type screen)
    {
        await SignInAsync("teacher", "Teacher@123");
        Store("officeId", 1);
        Store("userYear", 1);
        // The exam type the screen starts on.
        Store("examTypeId", 2);
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        // The static config is set as well as the stored values.
        ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
        var cut = Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "examination", ["MenuUrl"] = "setup" }));

        // The subject dropdown appears once the screen has loaded, and English is then picked from
        // it.
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Subject']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("English")).Click());
        return cut;
    }

    [Fact]
    public async Task ExamAttendanceListsTheTeachersClassAndKeepsTheDaysSaved()
    {
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Update", Function = "OpenUpdateConfirmationDialog", ButtonClass = "btn-update" });
        // Opened as the teacher, so the class listed is the teacher's.
        var cut = await OpenAsync(typeof(SchoolAttendanceComponent), "teacher", "Teacher@123");
        cut.WaitForAssertion(() => Assert.Contains("Sita Parent", cut.Markup));
        Assert.Contains(Sent, s => s.StartsWith("GET /examination/api/1/Attendance/schoolattendance?") && s.Contains("classId=1"));
        var screen = cut.FindComponent<SchoolAttendanceComponent>();
        // The days are set straight on the screen's row object: 50 school days, 45 of them
        // present.
        screen.Instance.AttendanceList.Single().SchoolDays = 50;
        screen.Instance.AttendanceList.Single().PresentDays = 45;

        cut.Find("button.btn-update").Click();
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Yes").Click();

        cut.WaitForAssertion(() => Assert.Contains("Attendance updated successfully", Toasts.Successes));
        // Two reads: one on opening and one after the update.
        cut.WaitForAssertion(() => Assert.Equal(2, Sent.Count(s => s.StartsWith("GET /examination/api/1/Attendance/schoolattendance?"))));
        // The reloaded row still holds the 45 present days.
        Assert.Equal(45, screen.Instance.AttendanceList.Single().PresentDays);
    }

    [Theory]
    [InlineData(typeof(ExamTypeComponent))]
    [InlineData(typeof(ExaminationSetupComponent))]
    [InlineData(typeof(EvaluationClassSetupComponent))]
    [InlineData(typeof(SubjectComponent))]
    public async Task LevelScreensAskForTheLevelsOfTheOfficeType(Type screen)
    {
        var cut = await OpenAsync(screen);

        // typeId=1 is the TypeId of the officeDetails that OpenAsync stores.
        cut.WaitForAssertion(() => Assert.Contains("GET /general/api/1/Levels/level?typeId=1", Sent));
    }

    [Fact]
    public async Task SymbolNumbersRunOnFromTheStartWithTheirChLetter()
    {
        await SignInAsync("admin", "Admin@123");
        // The symbol numbers are listed for the class's students: the seeded Sita and Bikash.
        await Api.CreateClient().PostAsJsonAsync("scomsinfo/api/1/studentinfoes/insert",
            new { StudentInfoes = new { FirstName = "Bikash", LastName = "Rai", OfficeId = 1 }, StudentDetails = new { ClassId = 1, SectionId = 1, AYearId = 1, RollNo = 2 } });
        var cut = await OpenAsync(typeof(SymbolNoComponent));
        cut.WaitForAssertion(() => Assert.Contains("Bikash", cut.Markup));

        // Generate is the second action in the constructor's permission entry.
        cut.Find("button.btn-generate").Click();
        cut.WaitForAssertion(() => Assert.Contains("Generate Symbol No.", cut.Markup));
        var boxes = cut.FindAll("input[type=number]");
        // The last two number boxes take the year and the first running number.
        boxes[^2].Input("2081");
        boxes[^1].Input("26");
        cut.Find("input[type=checkbox]").Change(true);
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Generate").Click();

        var rows = cut.FindAll("tbody tr").Select(r => r.TextContent).ToList();
        // Rows are compared as text, and the two students are expected to carry consecutive
        // letters, P and Q.
        Assert.Contains(rows, r => r.Contains("Sita") && r.Contains('P'));
        Assert.Contains(rows, r => r.Contains("Bikash") && r.Contains('Q'));
        // Numbers start at 26 and run on: 2081 followed by 26 padded to 0026 gives 20810026, then
        // 20810027. Only values that begin with the year are compared.
        Assert.Equal(["20810026", "20810027"], cut.FindAll("tbody input:not([type=number])").Select(i => i.GetAttribute("value")).Where(v => v?.StartsWith("2081") == true));
    }

    [Fact]
    public async Task EvaluationMarksAboveTheFullMarkAreRejected()
    {
        // Kept as a reference: the screen binds this object, so its EvalNo shows what the input
        // wrote.
        var project = new DtoForEvaluationDetails { EvaluationId = 1, EvaluationName = "Project", FullMark = 20 };
        var cut = await OpenAsync(typeof(EvaluationEntryComponent));
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.Contains("classwiseexaminationsetup")));
        var screen = cut.FindComponent<EvaluationEntryComponent>();
        // The list is replaced on the renderer's dispatcher and the screen is rendered again,
        // giving one row with one evaluation of full mark 20.
        await cut.InvokeAsync(() => screen.Instance.Evaluations = [new DtoForStudentsEvaluationDetail { StudentId = 1, FullName = "Asha", EvaluationDetails = [project] }]);
        screen.Render();
        // Opening as admin already raises the setup-incomplete error seen in
        // ScreensSayWhatTheSelectedClassLacks, so the toasts are cleared before the checks.
        Toasts.Errors.Clear();

        // 20 equals the full mark, so it is kept.
        cut.WaitForAssertion(() => cut.Find("tbody input[type=number]").Input("20"));
        Assert.Equal(20, project.EvalNo);
        Assert.Empty(Toasts.Errors);

        // 21 is over the full mark of 20, so the value goes back to 0 and an error toast is
        // raised.
        cut.Find("tbody input[type=number]").Input("21");
        cut.WaitForAssertion(() => Assert.Equal(0, project.EvalNo));
        cut.WaitForAssertion(() => Assert.Contains("Evaluation marks cannot be greater than full mark", Toasts.Errors));
    }

    [Fact]
    public async Task ResultFilterTakesNoGpaAboveFour()
    {
        var cut = await OpenAsync(typeof(ResultComponent));
        var results = cut.FindComponent<ResultComponent>();
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /examination/api/1/MarkProcessing/processingrequests")));

        // The filter button is the one inside the div whose direct span child is the tooltip
        // reading Filter Evaluation Reports.
        cut.FindAll("div").Last(d => d.QuerySelector(":scope > span.tooltiptext")?.TextContent == "Filter Evaluation Reports").QuerySelector("button")!.Click();
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Gpa Type']").Click());
        cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Greater")).Click();
        // 3.5 is kept as the lower bound of the Greater filter.
        cut.WaitForAssertion(() => cut.FindAll("input[type=number]").Last().Input("3.5"));
        Assert.Equal(3.5m, results.Instance.EvaluationFilter.GpaFilter.FromGpa);
        Assert.Empty(Toasts.Errors);

        // 4.5 is over 4, so FromGpa goes back to 0 and an error is raised.
        cut.FindAll("input[type=number]").Last().Input("4.5");
        cut.WaitForAssertion(() => Assert.Equal(0, results.Instance.EvaluationFilter.GpaFilter.FromGpa));
        cut.WaitForAssertion(() => Assert.Contains("Gpa cannot be greater than 4", Toasts.Errors));
    }

    [Fact]
    public async Task TheResultsLedgerShowsTheMarksProcessed()
    {
        var cut = await OpenTheLedgerWithSitasEnglishAsync("Total");
        // 83 is the 63 theory mark plus the 20 practical mark that the helper processed.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("#MarkLedgerGridView tbody tr"), r => r.TextContent.Contains("Sita Parent") && r.TextContent.Contains("83")));
        Assert.Empty(Toasts.Errors);
        // One row per student, its values that row's cells: no row nested in a row (parsed as an empty row and a second one).
        var rows = cut.FindAll("#MarkLedgerGridView tbody > tr");
        // There must be as many top-level rows as ledger records.
        Assert.Equal(cut.FindComponent<ResultComponent>().Instance.MarkLedgersWrapper.Data.Count, rows.Count);
        // Each row must start with the sticky first column.
        Assert.All(rows, r => Assert.Equal("sticky-col-ledger", r.FirstElementChild?.ClassName));
    }

    [Theory]
    [InlineData("Marks Ledger", "IN", "20")]
    [InlineData("FinalTheoryOnly", "TH", "63")]
    public async Task TheResultsLedgerPutsEachValueUnderItsHeading(string ledgerType, string heading, string mark)
    {
        var cut = await OpenTheLedgerWithSitasEnglishAsync(ledgerType);

        // Waits for the TOTAL heading so the ledger is fully drawn.
        cut.WaitForAssertion(() => Assert.Contains("TOTAL", cut.Find("#MarkLedgerGridView thead").TextContent));
        var heads = cut.FindAll("#MarkLedgerGridView thead tr");
        // The second header row holds one heading per cell, while the first holds group headings
        // that may span several cells.
        var headings = heads[1].Children.Select(c => c.TextContent.Trim()).ToList();
        var sita = cut.FindAll("#MarkLedgerGridView tbody > tr").Single(r => r.TextContent.Contains("Sita Parent")).Children;
        Assert.Equal(headings.Count, sita.Length);
        // The first header row's colspans, counting 1 where absent, must add up to the number of
        // cells in a student's row.
        Assert.Equal(sita.Length, heads[0].Children.Sum(c => int.Parse(c.GetAttribute("colspan") ?? "1")));
        // Marks Ledger shows the 20 entered as PracticalMark under IN, and FinalTheoryOnly shows
        // the 63 theory mark under TH; TOTAL is 83 in both.
        Assert.Equal(mark, sita[headings.IndexOf(heading)].TextContent.Trim());
        Assert.Equal("83", sita[headings.IndexOf("TOTAL")].TextContent.Trim());
    }

    /// <summary>English a subject of class One, Sita's marks in it (63 + 20) processed, and the results screen on the Final Examination showing its ledger of the given type.</summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenTheLedgerWithSitasEnglishAsync(string ledgerType)
    {
        // Makes English subject 1 of class One so marks can be entered for it.
        await new CYRODEX.Client.Services.Examination.ClassSubjectService(Api.CreateClient()).SubmitClassSubjectAsync(new DtoForClassSubject { SubjectId = 1, ClassId = 1, YearId = 1, OfficeId = 1 });
        var marks = new CYRODEX.Client.Services.Examination.MarkProcessingClient(Api.CreateClient());
        await marks.SubmitMarkAsync(new DtoForStudentMarkEntry { ClassId = 1, SectionId = 1, SubjectId = 1, ExamTypeId = 2, StudentsMarks = [new() { StudentId = 1, TheoryMark = 63, PracticalMark = 20 }] });
        // Processing the marks for exam type 2 must succeed before the ledger can show them.
        Assert.True((await marks.MarkProcessingAsync(new DtoForMarkProcessing { OfficeId = 1, ClassId = 1, SectionId = 1, ExamTypeId = 2, AyearId = 1, AttendanceDerived = true })).IsSuccess);
        var cut = await OpenOnTheFinalExaminationAsync(typeof(ResultComponent), "Exam Type");

        // The Ledger option's checkbox is found by its label text and ticked.
        cut.WaitForAssertion(() => cut.FindAll("div.text-nowrap").Single(d => d.TextContent.Trim() == "Ledger").QuerySelector("input")!.Change(true));

        cut.WaitForAssertion(() => cut.Find("input[placeholder='Ledger Type']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Trim() == ledgerType).Click());
        return cut;
    }

    [Fact]
    public async Task TheEvaluationReportDrawsAStudentsMarksAsCellsOfHerRow()
    {
        var entry = new CYRODEX.Client.Services.Examination.EvaluationSubjectService(Api.CreateClient());
        // The class has exactly one student entry, and it has two evaluations.
        var sita = Assert.Single(await entry.GetEvaluationEntryAsync(2, 1, 1, 1, 1, 1));
        (sita.EvaluationDetails[0].EvalNo, sita.EvaluationDetails[1].EvalNo) = (8, 17);
        // The two marks, 8 and 17, are saved before the report opens.
        await entry.SubmitEvaluationEntryAsync([sita]);
        var cut = await OpenOnTheFinalExaminationAsync(typeof(EvaluationReportComponent), "Exam Types");

        // The single row holds the name, the roll number and the two marks, each in its own cell.
        cut.WaitForAssertion(() => Assert.Equal(["Sita Parent", "1", "8", "17"], Assert.Single(cut.FindAll("#EvaluationGridView tbody > tr")).Children.Select(c => c.TextContent.Trim())));
    }

    [Fact]
    public async Task ExamRoutineKeepsTheTimeEnteredOnASavedRoutine()
    {
        // The device is in Nepal: its local time is UTC+05:45.
        var zone = Environment.GetEnvironmentVariable("TZ");
        // On Unix systems .NET reads the local zone from TZ. ClearCachedData drops the cached zone
        // so the change takes effect, and the finally block puts both back.
        Environment.SetEnvironmentVariable("TZ", "Asia/Kathmandu");
        TimeZoneInfo.ClearCachedData();
        try
        {
            ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
            ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
                new DtoForActions { Title = "Update", Function = "OpenUpdateConfirmationDialog", ButtonClass = "btn-update" });
            // English's routine of class One's Final Examination, saved before: 10:00 to 13:00 local time.
            await new CYRODEX.Client.Services.Examination.ClassSubjectService(Api.CreateClient()).SubmitClassSubjectAsync(new DtoForClassSubject { SubjectId = 1, ClassId = 1, YearId = 1, OfficeId = 1 });
            // The times are stored in UTC: 04:15 and 07:15 UTC plus 5:45 give 10:00 and 13:00
            // local time.
            await new CYRODEX.Client.Services.Examination.ExamRoutineService(Api.CreateClient()).SubmitRuotineAsync([new CYRODEX.Shared.Examination.ExamRoutineDto { SubjectId = 1, ClassId = 1, ExamTypeId = 2, AyearId = 1, OfficeId = 1,
                BsDate = "2083/09/10", IsApplicable = true, cUserId = 1, StartTime = new DateTime(2026, 12, 17, 4, 15, 0, DateTimeKind.Utc), eTime = new DateTime(2026, 12, 17, 7, 15, 0, DateTimeKind.Utc) }]);
            var cut = await OpenOnTheFinalExaminationAsync(typeof(ExamRoutineComponent), "Exam Type");
            var screen = cut.FindComponent<ExamRoutineComponent>();
            // The screen shows the start as 10:00 local time.
            cut.WaitForAssertion(() => Assert.Equal(new TimeSpan(10, 0, 0), screen.Instance.ExamRoutines!.Single().StartTime.TimeOfDay));

            // Only the start is changed, and the end must still read 13:00 after saving.
            cut.Find("input[type=time]").Change("10:30:00");
            cut.Find("button.btn-update").Click();
            cut.FindAll("button").First(b => b.TextContent.Trim() == "Yes").Click();

            cut.WaitForAssertion(() => Assert.Contains("Exam routine updated successfully", Toasts.Successes));
            cut.WaitForAssertion(() => Assert.Equal((new TimeSpan(10, 30, 0), new TimeSpan(13, 0, 0)),
                (screen.Instance.ExamRoutines!.Single().StartTime.TimeOfDay, screen.Instance.ExamRoutines!.Single().eTime.TimeOfDay)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    /// <summary>The screen opened by the admin on the school's master data from the API, its exam type dropdown set to the Final Examination.</summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenOnTheFinalExaminationAsync(Type screen, string examTypePlaceholder)
    {
        // Registered after the base class's services; the test relies on this later registration
        // being the one the screens resolve.
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        await SignInAsync("admin", "Admin@123");
        // The token from the sign-in answer is stored under authToken.
        Store("authToken", Login["Token"]!.GetValue<string>());
        Store("userYear", 1);
        var cut = await OpenAsync(screen);
        // The placeholder differs by screen, Exam Type or Exam Types, so it is passed in.
        cut.WaitForAssertion(() => cut.Find($"input[placeholder='{examTypePlaceholder}']").Click());
        cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Final Examination")).Click();
        return cut;
    }

    [Fact]
    public async Task TeacherSubjectsShowTheSubMenusActions()
    {
        var cut = await OpenAsync(typeof(TeacherSubjectSetupComponent));

        // The sub menu's Add action is drawn even though loading the classes reports an error.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("button.btn-add")));
        // The test's master data has no classes.
        cut.WaitForAssertion(() => Assert.Equal(["No class found for the selected level."], Toasts.Errors));
    }
}
