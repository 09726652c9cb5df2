/*
 * Renders each student profile tab through a DynamicComponent, as the profile does, and checks
 * what the tab sends to the API, what it shows and what it saves. The constructor fills the static
 * ScomsConfig with one application. That application has a profile menu holding a single submenu
 * keyed by SubMenuId. Open passes a tab that submenu, plus the application and menu urls, whenever
 * the tab declares them. Tests that need an extra button add an action to that submenu before
 * opening the tab, then find the button by the action's ButtonClass. Data is seeded either through
 * the real API clients before rendering or through RecordingStub results registered in Services.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Homework;
using Allevik.Scoms.Students.Components.StudentProfile;
using Allevik.Scoms.Students.Components.Students;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The student profile's tabs, each opened as the profile opens it: by type, with the submenu it belongs to.</summary>
public class StudentProfileTabsTests : SignedInScreenTest
{
    /// <summary>
    /// Created once for the test class and shared by the permission tree built in the constructor
    /// and by every tab Open renders, so a tab's SubMenuId lookup finds the submenu that holds its
    /// actions.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. ScomsConfig is
    /// static, and the ??= assignments keep values an earlier test already set. WeekDays and the
    /// permission list are replaced every time, so an action added by one test does not carry into
    /// the next.
    /// </summary>
    public StudentProfileTabsTests()
    {
        ScomsConfig.StudentStatusList ??= new() { ["Active"] = "Active" };
        ScomsConfig.Dsbr ??= ["Day Scholar", "Boarder"];
        ScomsConfig.DevTenantId ??= Guid.NewGuid().ToString();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // Sunday comes first, so day 1 in the routine grid is Sunday, day 2 Monday and day 3
        // Tuesday.
        ScomsConfig.WeekDays = ["Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"];
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                // These are the urls Open passes as ApplicationUrl "students" and MenuUrl
                // "profile", written with a leading slash. The one submenu grants read, view,
                // create and update, and starts with a single Add action.
                Application = new ApplicationDto { Url = "/students", Key = "students" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/profile", Key = "profile", IsActive = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Add", Function = "OnAddBtnClickedAsync", ButtonClass = "btn-add" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.View, PermissionType.Create, PermissionType.Update] }] }]
            }
        ];
    }

    /// <summary>
    /// Builds the parameters for a tab rendered by type: the one keyed value, plus SubMenuId and
    /// the two urls only when the tab type has properties of those names. DynamicComponent throws
    /// on a parameter the component does not declare. For StudentCalendar with ("StudentId", "7"),
    /// the dictionary holds StudentId = "7" and, if the type declares them, SubMenuId,
    /// ApplicationUrl = "students" and MenuUrl = "profile".
    /// </summary>
    private IRenderedComponent<DynamicComponent> Open(Type tab, string key, object value)
    {
        var parameters = new Dictionary<string, object> { [key] = value };
        if (tab.GetProperty("SubMenuId") != null) parameters["SubMenuId"] = SubMenuId;
        // Only ApplicationUrl is probed, so any tab that declares it must also declare MenuUrl, or
        // the render fails.
        if (tab.GetProperty("ApplicationUrl") != null) (parameters["ApplicationUrl"], parameters["MenuUrl"]) = ("students", "profile");
        return Render<DynamicComponent>(p => p.Add(x => x.Type, tab).Add(x => x.Parameters, parameters));
    }

    [Fact]
    public async Task AnEditedDocumentIsUpdatedAndNotAddedAgain()
    {
        // Every test signs in first, so the API clients and the rendered tab act as the admin.
        await SignInAsync("admin", "Admin@123");
        // Seeds one document for student 7 through the storage client's multipart upload. The file
        // part's name is given in quotes, and the upload request is serialized as JSON into its
        // own part named uploadRequest.
        await new CYRODEX.Client.Services.General.StorageClient(Api.CreateClient()).UploadFileAsync(new MultipartFormDataContent
        {
            { new ByteArrayContent([1, 2, 3]), "\"files\"", "birth.pdf" },
            { new StringContent(System.Text.Json.JsonSerializer.Serialize(new DtoForFileUpload { RequestFor = FileRequestFor.Student,
                SubRequestType = FileSubRequestType.StudentDocuments, Value = "7", Description = "Birth certificate", ShowStudentProfile = true })), "uploadRequest" }
        });

        // The edit button appears only after the seeded document has loaded. WaitForAssertion
        // retries the find and the click until it succeeds or times out.
        var tab = Open(typeof(StudentDocumentsComponent), "StudentId", 7);
        tab.WaitForAssertion(() => tab.Find("button:has(i.fa-edit)").Click());
        tab.Find("textarea").Input("Birth certificate, attested");
        // Single fails the test if the panel shows no Update button, or more than one.
        tab.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();

        // This success toast text is the one the tab raises on this path, even for an update.
        tab.WaitForAssertion(() => Assert.Contains("Document uploaded successfully!", Toasts.Successes));
        // Exactly one document for student 7 shows the edit replaced the seeded row instead of
        // adding a second one beside it.
        var document = Assert.Single(await new CYRODEX.Client.Services.Students.StudentInfoesClient(Api.CreateClient()).GetDocumentsAsync(7));
        Assert.Equal("Birth certificate, attested", document.Description);
    }

    [Fact]
    public async Task AFilePickedInACancelledAddIsNotUploadedWithTheNextDocument()
    {
        await SignInAsync("admin", "Admin@123");
        // Seeded exactly as in the test above: one birth.pdf document for student 7.
        await new CYRODEX.Client.Services.General.StorageClient(Api.CreateClient()).UploadFileAsync(new MultipartFormDataContent
        {
            { new ByteArrayContent([1, 2, 3]), "\"files\"", "birth.pdf" },
            { new StringContent(System.Text.Json.JsonSerializer.Serialize(new DtoForFileUpload { RequestFor = FileRequestFor.Student,
                SubRequestType = FileSubRequestType.StudentDocuments, Value = "7", Description = "Birth certificate", ShowStudentProfile = true })), "uploadRequest" }
        });
        // Adds an Add Document action to the shared submenu, naming OnAddBtnClicked, so the tab
        // renders a button with class btn-add-document.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Add Document", Function = "OnAddBtnClicked", ButtonClass = "btn-add-document" });
        var tab = Open(typeof(StudentDocumentsComponent), "StudentId", 7);
        // Waiting for the edit button makes sure the seeded document is listed before the add
        // panel is opened.
        tab.WaitForElement("button:has(i.fa-edit)");

        // Add, a file picked, then the panel cancelled.
        tab.Find("button.btn-add-document").Click();
        // bUnit's UploadFiles hands the InputFile a text file as if the user had picked
        // report.pdf.
        tab.FindComponent<Microsoft.AspNetCore.Components.Forms.InputFile>().UploadFiles(InputFileContent.CreateFromText("report", "report.pdf", contentType: "application/pdf"));
        tab.FindAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();

        // The birth certificate's description edited.
        tab.Find("button:has(i.fa-edit)").Click();
        tab.Find("textarea").Input("Birth certificate, attested");
        tab.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();

        // After the update, student 7 must still have one document whose DocUrl ends in birth.pdf.
        // That shows the report picked in the cancelled add was not sent with the edit.
        tab.WaitForAssertion(() => Assert.Contains("Document uploaded successfully!", Toasts.Successes));
        var document = Assert.Single(await new CYRODEX.Client.Services.Students.StudentInfoesClient(Api.CreateClient()).GetDocumentsAsync(7));
        Assert.EndsWith("birth.pdf", document.DocUrl);
    }

    [Fact]
    public async Task ADocumentIsAddedByAUserWithNoEmployeeInfo()
    {
        // Signs in before the login is replaced with one that has no employee info.
        await SignInAsync("admin", "Admin@123");
        StoreLoginWithNoEmployeeInfo();
        // Same Add Document action as above, so btn-add-document is rendered for this tab.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Add Document", Function = "OnAddBtnClicked", ButtonClass = "btn-add-document" });
        var tab = Open(typeof(StudentDocumentsComponent), "StudentId", 7);

        // WaitForElement returns the button once the tab has rendered it, so the click is never
        // tried against an empty first render.
        tab.WaitForElement("button.btn-add-document").Click();
        tab.FindComponent<Microsoft.AspNetCore.Components.Forms.InputFile>().UploadFiles(InputFileContent.CreateFromText("report", "report.pdf", contentType: "application/pdf"));
        tab.Find("textarea").Input("Report card");
        // The panel's Add button is matched by its trimmed text. The toolbar button reads Add
        // Document, so it does not match.
        tab.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        // The success toast and the empty error list are both required, so an error raised after a
        // successful add still fails the test.
        tab.WaitForAssertion(() => Assert.Contains("Document added successfully!", Toasts.Successes));
        Assert.Empty(Toasts.Errors);
        // Student 7 has no seeded document in this test, so the single document must be the
        // report, carrying the typed description.
        var document = Assert.Single(await new CYRODEX.Client.Services.Students.StudentInfoesClient(Api.CreateClient()).GetDocumentsAsync(7));
        Assert.Equal("Report card", document.Description);
    }

    [Fact]
    public async Task TheDobCertificateIsDrawnOnTheCertificateTemplate()
    {
        await SignInAsync("admin", "Admin@123");
        ScomsConfig.OfficeId = 1;
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Generate Dob Certificate", Function = "GenerateDobCertificateAsync", ButtonClass = "btn-dob-certificate" });
        // Rendered directly instead of through Open, because the tab needs StudentMain, the
        // student whose details are drawn, alongside StudentId. Open supports only one keyed
        // value.
        var tab = Render<StudentDocumentsComponent>(p => p.Add(x => x.StudentId, 1).Add(x => x.SubMenuId, SubMenuId)
            .Add(x => x.ApplicationUrl, "students").Add(x => x.MenuUrl, "profile")
            .Add(x => x.StudentMain, new DtoForStudentMain { StudentID = 1, FirstName = "Sita", LastName = "Parent", Gender = "Female", Dob = "2070/05/12" }));

        // The button comes from the Generate Dob Certificate action added just above.
        tab.WaitForElement("button.btn-dob-certificate").Click();

        // bUnit's JSInterop records the generateCertificatePdf call. VerifyInvoke throws until
        // that call has happened, and WaitForAssertion keeps retrying it.
        tab.WaitForAssertion(() => JSInterop.VerifyInvoke("generateCertificatePdf"));
        // The second argument is the template the page is drawn on. Its type and name must be the
        // Certificate type and Character Certificate.
        var template = (CYRODEX.Shared.General.TemplateMasterDto)JSInterop.VerifyInvoke("generateCertificatePdf").Arguments[1]!;
        Assert.Equal(((short)TemplateType.Certificate, "Character Certificate"), (template.TemplateType, template.TemplateName));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheBusStopDialogShowsTheStopOfAOneWayOutgoingAssignment()
    {
        await SignInAsync("admin", "Admin@123");
        // Stubs the bus route stop client with two stops, so the dropdown offers a stop other than
        // the assigned one. Preselecting the first in the list would therefore fail.
        RecordingStub.Add<CYRODEX.Client.Interface.General.IBusRouteStopClient>(Services, s => s.Results["BusRouteStopsAsync"] = new List<DtoForBusRouteStop>
        {
            new() { BusStopId = 5, RouteId = 1, BusRouteStop = "Route 1 - Main Gate" },
            new() { BusStopId = 7, RouteId = 2, BusRouteStop = "Route 2 - Temple" },
        });
        // The student's only history entry is a one-way outgoing assignment to stop 7 on route 2.
        // The dialog must open with that stop chosen.
        RecordingStub.Add<CYRODEX.Client.Interface.Students.IStudentInfoesClient>(Services, s => s.Results["GetTransportationHistoryAsync"] = new List<DtoForStudentTransportationHistory>
        {
            new() { FromDate = "2083-01-01", LastUpdatedDateTime = "2026-04-14T10:00:00", BusRouteStop = "Route 2 - Temple", ToBusStopId = 7, ToRouteId = 2, UsesType = TransportationUsesType.OneWay,
                DirectionType = DirectionType.Outgoing, Status = TransportationChangeStatus.Assigned },
        });
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Bus Stop", Function = "OpenBusStopResetDialogAsync", ButtonClass = "btn-bus-stop" });
        var tab = Open(typeof(TransportationHistoryComponent), "StudentId", 7);

        tab.WaitForElement("button.btn-bus-stop").Click();

        // Assert.Single requires exactly one stop dropdown for a one-way entry. Its SelectedValue
        // must be the Route 2 - Temple stop matched from the history entry.
        tab.WaitForAssertion(() => Assert.Equal("Route 2 - Temple", Assert.Single(tab.FindComponents<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<DtoForBusRouteStop, DtoForBusRouteStop>>()).Instance.SelectedValue?.BusRouteStop));
    }

    [Fact]
    public async Task ABusStopIsSavedByAUserWithNoEmployeeInfo()
    {
        await SignInAsync("admin", "Admin@123");
        StoreLoginWithNoEmployeeInfo();
        ScomsConfig.OfficeId = 1;
        // Saves stop 7 on route 2 for office 1 through the real client, so the dialog's stop list
        // comes from the API and holds exactly that stop.
        await new CYRODEX.Client.Services.General.BusRouteStopClient(Api.CreateClient()).SubmitBusRouteStopAsync([new() { BusStopId = 7, RouteId = 2, OfficeId = 1, BusRouteStop = "Route 2 - Temple" }]);
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Bus Stop", Function = "OpenBusStopResetDialogAsync", ButtonClass = "btn-bus-stop" });
        // Student 1 is used here, not 7.
        var tab = Open(typeof(TransportationHistoryComponent), "StudentId", 1);

        // Two way: the same stop picked for both ways.
        tab.WaitForElement("button.btn-bus-stop").Click();
        // The transportation tab inside the DynamicComponent. Its BusRouteStops list is what the
        // dialog's dropdowns offer.
        var stop = tab.WaitForComponent<TransportationHistoryComponent>();
        // The list must have loaded its one stop before the dropdowns are set, because that single
        // stop is the value each dropdown receives.
        tab.WaitForAssertion(() => Assert.Single(stop.Instance.BusRouteStops));
        foreach (var dropdown in tab.FindComponents<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<DtoForBusRouteStop, DtoForBusRouteStop>>())
            await tab.InvokeAsync(() => dropdown.Instance.SelectedValueChanged.InvokeAsync(stop.Instance.BusRouteStops.Single()));
        // Retried until a Save button without the disabled attribute exists, which requires both
        // directions to have a stop.
        tab.WaitForAssertion(() => tab.FindAll("button").Single(b => b.TextContent.Trim() == "Save" && !b.HasAttribute("disabled")).Click());

        // The success toast and an empty error list together show the save went through for a user
        // with no employee info.
        tab.WaitForAssertion(() => Assert.Contains("Bus stop reset successfully!", Toasts.Successes));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Each row names a tab, the one parameter it needs, and a fragment of the request it must send
    /// once rendered. The value's type matches the tab's parameter: a string StudentId for
    /// StudentCalendar, and a short ClassId for the exam routine and homework tabs. Fragments that
    /// include a query, such as studentId=7, also check that the value was passed through.
    /// </summary>
    [Theory]
    [InlineData(typeof(StudentAcademicDetailsComponent), "StudentId", 7, "GET /scomsinfo/api/1/studentinfoes/academicdetails?studentId=7")]
    [InlineData(typeof(StudentActivityComponent), "StudentId", 7, "GET /scomsinfo/api/1/Activities/getactivities?StudentId=7")]
    [InlineData(typeof(StudentCalendar), "StudentId", "7", "GET /scomsinfo/api/1/Attendance/attendances?studentID=7")]
    [InlineData(typeof(StudentDepositComponent), "StudentId", 7, "GET /scomsbilling/api/1/StudentDeposit/studentdeposits?studentId=7")]
    [InlineData(typeof(StudentExamRoutineComponent), "ClassId", (short)7, "classId=7")]
    [InlineData(typeof(StudentHomeworkComponent), "ClassId", (short)7, "GET /general/api/1/Assignments/assignmentbysection?classId=7")]
    [InlineData(typeof(StudentInventoryComponent), "StudentId", 7, "POST /pos/api/1/Sales/getsalesmasters")]
    [InlineData(typeof(StudentLearningComponent), "ClassId", 7, "GET /documents/api/v1/DocumentChapters/getchaptersbyclass?classId=7")]
    [InlineData(typeof(StudentResultComponent), "StudentId", 7, "GET /examination/api/1/Evaluation/yearlyprogress?studentId=7")]
    [InlineData(typeof(StudentDocumentsComponent), "StudentId", 7, "GET /scomsinfo/api/1/StudentInfoes/documents")]
    [InlineData(typeof(PreviousAcademicDetailsComponent), "StudentId", 7, "GET /scomsinfo/api/1/StudentInfoes/pastacademichistory?studentID=7")]
    [InlineData(typeof(StudentsComponent), "MenuUrl", "profile", "POST /scomsinfo/api/1/Dashboards/studentdashboard")]
    [InlineData(typeof(StudentLibraryComponent), "StudentId", 7, "GET /library/api/1/BookFlow/getbookflowsbymemberid?memberId=7&memberType=Student")]
    [InlineData(typeof(StudentTeacherSubjectComponent), "ForStudentProfile", true, "GET /allevikhrm/api/1/assignment/teacherschedule?classId=0")]
    [InlineData(typeof(HomeworkComponent), "MenuUrl", "profile", "GET /general/api/1/Levels/level?typeId=")]
    public async Task EachTabLoadsItsDataFromTheApi(Type tab, string key, object value, string request)
    {
        await SignInAsync("admin", "Admin@123");
        // Office details are stored before the tab renders, so they are in place for its first
        // load.
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1 });

        var screen = Open(tab, key, value);

        // Sent is searched for an entry containing the request fragment. The wait is five seconds
        // instead of bUnit's default.
        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.Contains(request)), TimeSpan.FromSeconds(5));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ALevelWithoutClassesLeavesNoScheduleOfTheClassBefore()
    {
        await SignInAsync("admin", "Admin@123");
        // Stored with the School type, which matches the TypeId of the stubbed levels.
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, TypeId = AcademicOfficeType.School });
        // Two school levels are stubbed, but only Primary has a class: One, with section A.
        // Picking Secondary therefore finds no class.
        RecordingStub.Add<Allevik.Scoms.Shared.Interface.IMasterDataService>(Services, s =>
        {
            s.Results["GetLevelsAsync"] = new List<DtoForLevels> { new() { LevelId = 1, LevelName = "Primary", TypeId = AcademicOfficeType.School }, new() { LevelId = 2, LevelName = "Secondary", TypeId = AcademicOfficeType.School } };
            s.Results["GetClassesAsync"] = new List<DtoForStudentClasses> { new() { ClassId = 1, ClassName = "One", LevelId = 1, TypeId = 1 } };
            s.Results["GetSectionsAsync"] = new List<DtoForStudentSection> { new() { SectionID = 1, SectionName = "A", ClassID = 1 } };
        });
        // Posts a routine entry for class 1, section 1, day 1, period 1, which the tab shows as
        // Period 1 once class One's schedule loads.
        await Api.CreateClient().PostAsJsonAsync("examination/api/1/ClassSubject/submitteachersubject", new { ClassId = 1, SectionId = 1, SubjectId = 1, StaffId = 1, DayId = 1, PeriodId = 1 });
        var screen = Open(typeof(StudentTeacherSubjectComponent), "MenuUrl", "profile");
        screen.WaitForAssertion(() => Assert.Contains("Period 1", screen.Markup));

        screen.Find("input[placeholder='Level']").Click();
        // Dropdown entries render as li.dropdown-li. The click is retried until Secondary is
        // listed.
        screen.WaitForAssertion(() => screen.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Secondary")).Click());

        // The error toast must appear, and then Period 1 must be gone, so the schedule of class
        // One is not left on screen for Secondary.
        screen.WaitForAssertion(() => Assert.Contains("No class found for the selected level.", Toasts.Errors));
        screen.WaitForAssertion(() => Assert.DoesNotContain("Period 1", screen.Markup));
    }

    [Fact]
    public async Task AnEditedEntryKeepsItsOwnDayAfterDaysWerePickedForAnAdd()
    {
        await SignInAsync("admin", "Admin@123");
        // Same office, level, class and routine seeding as the test above, with a single level.
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, TypeId = AcademicOfficeType.School });
        RecordingStub.Add<Allevik.Scoms.Shared.Interface.IMasterDataService>(Services, s =>
        {
            s.Results["GetLevelsAsync"] = new List<DtoForLevels> { new() { LevelId = 1, LevelName = "Primary", TypeId = AcademicOfficeType.School } };
            s.Results["GetClassesAsync"] = new List<DtoForStudentClasses> { new() { ClassId = 1, ClassName = "One", LevelId = 1, TypeId = 1 } };
            s.Results["GetSectionsAsync"] = new List<DtoForStudentSection> { new() { SectionID = 1, SectionName = "A", ClassID = 1 } };
        });
        await Api.CreateClient().PostAsJsonAsync("examination/api/1/ClassSubject/submitteachersubject", new { ClassId = 1, SectionId = 1, SubjectId = 1, StaffId = 1, DayId = 1, PeriodId = 1 });
        var screen = Open(typeof(StudentTeacherSubjectComponent), "MenuUrl", "profile");
        // Cell ids join day and period, so 1_1 is Sunday, period 1, where the seeded entry sits.
        // Monday and Tuesday, period 1, are 2_1 and 3_1.
        screen.WaitForElement("td[id='1_1'] .draggable-container");

        // Add: Monday and Tuesday picked, then the dialog cancelled.
        await screen.InvokeAsync(() => screen.FindComponent<StudentTeacherSubjectComponent>().Instance.OnTeacherSubjectAddBtnClickedAsync());
        // The day picker is a multi-select of Days. Raising SelectedValuesChanged stands in for
        // ticking the days.
        var days = screen.WaitForComponent<Allevik.Scoms.Shared.Components.MultiSelectDropDown.ScomsMultiSelectDropdown<Days, string>>();
        await screen.InvokeAsync(() => days.Instance.SelectedValuesChanged.InvokeAsync([Days.Monday, Days.Tuesday]));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();

        // The Sunday entry edited and updated as it is.
        screen.Find("td[id='1_1'] button:has(i.fa-edit)").Click();
        // Retried until an enabled Update button is present in the edit dialog.
        screen.WaitForAssertion(() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update" && !b.HasAttribute("disabled")).Click());

        screen.WaitForAssertion(() => Assert.Contains("Daily routine saved successfully.", Toasts.Successes));
        // Exactly one card in 1_1 and none in 2_1 or 3_1 shows the update kept the entry's own day
        // instead of the days picked before the cancel.
        screen.WaitForAssertion(() => Assert.Single(screen.FindAll("td[id='1_1'] .draggable-container")));
        Assert.Empty(screen.FindAll("td[id='2_1'] .draggable-container, td[id='3_1'] .draggable-container"));
    }

    [Fact]
    public async Task ASavedActivityIsListedOnItsDayWithItsFormatting()
    {
        await SignInAsync("admin", "Admin@123");
        // Saved through the API with HTML in Descriptions. The tab has to render that markup, not
        // escape it.
        await Api.CreateClient().PostAsJsonAsync("scomsinfo/api/1/Activities/submitactivities", new DtoForActivities
            { StudentID = 7, DisableParentView = true, CreatedDateTime = DateTime.Now, SubmittedBy = "Asha", Descriptions = "<p><strong>Helpful</strong> in class</p>" });

        var screen = Open(typeof(StudentActivityComponent), "StudentId", 7);

        // The strong tag must appear as markup in the rendered output, which it would not if the
        // description were shown as escaped text.
        screen.WaitForAssertion(() => Assert.Contains("<strong>Helpful</strong> in class", screen.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task PastAcademicHistoryShowsTheFirstMissingFieldAndSavesOnceComplete()
    {
        await SignInAsync("admin", "Admin@123");
        var screen = Open(typeof(PreviousAcademicDetailsComponent), "StudentId", 7);
        // Waits for the first history request, so the Add click happens after the initial load.
        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.Contains("pastacademichistory")));

        screen.Find("button.btn-add").Click();
        screen.WaitForAssertion(() => screen.Find("input[placeholder='Level']"));
        // TextContent is compared without Trim here, so the button text must be exactly Add.
        screen.FindAll("button").Single(b => b.TextContent == "Add").Click();
        // Equal on a one-element list means only the first missing field is reported, not one
        // toast per empty field.
        screen.WaitForAssertion(() => Assert.Equal(["Alevel is required"], Toasts.Errors));
        // No request starting with POST shows the incomplete form was never submitted.
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST"));

        screen.Find("input[placeholder='Level']").Input("SEE");
        screen.Find("input[placeholder='Board']").Input("NEB");
        screen.Find("input[placeholder='Year']").Input("2079");
        // The button holding the plus icon is clicked before the Name input is looked up, because
        // that input is found only afterwards.
        screen.FindAll("button").Single(b => b.QuerySelector("i.fa-plus") != null).Click();
        screen.Find("input[placeholder='Name']").Input("Shree School");
        screen.FindAll("button").Single(b => b.TextContent == "Add").Click();

        screen.WaitForAssertion(() => Assert.Contains("Academic History added successfully", Toasts.Successes));
        // Read back with the same query the tab sends. The property pattern checks level, board,
        // year and student id together on one saved row.
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForStudentPastAcademicHistory>>("scomsinfo/api/1/StudentInfoes/pastacademichistory?studentID=7");
        Assert.Contains(saved!, h => h is { ALevel: "SEE", Board: "NEB", Year: "2079", StudentId: 7 });
    }
}
