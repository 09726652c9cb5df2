/*
 * Renders student-module screens by type name inside a DynamicComponent, after a sign-in and a few
 * stored office and year values, then checks the requests they send, the toasts they raise and the
 * state of their component instances. The constructor fills static ScomsConfig values, including
 * one permission entry whose sub-menu id OpenAsync passes to every screen. Tests that need a
 * toolbar button add an action to that entry before opening the screen. OpenAsync must be awaited
 * before any interaction. Several tests first seed data through Api.CreateClient(), so the screen
 * reads it back on load.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The students module's setup, billing, transport, print and report screens, opened from a staff menu.</summary>
public class StudentsSetupScreenTests : SignedInScreenTest
{
    /// <summary>
    /// Static, so every test of this class shares one value. It ties the sub-menu in the permission
    /// entry built below to the SubMenuId parameter OpenAsync gives each screen, which is how a
    /// screen finds its permissions and actions.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. The ??= lines
    /// keep values set earlier, but the permission list is replaced each time. That gives every
    /// test an empty Actions list, whatever an earlier test added.
    /// </summary>
    public StudentsSetupScreenTests()
    {
        // Screens resolve master data through the interface, so the real MasterDataService is
        // registered here rather than a recording stub.
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.StudentStatusList ??= new() { ["1"] = "Active" };
        // A single application with one menu and one sub-menu that grants Read, Create and Edit.
        // Because Actions starts empty, action buttons appear only where a test adds a
        // DtoForActions to this entry.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/students", Key = "students" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true, Actions = [],
                        OperationPermissions = [PermissionType.Read, PermissionType.Create, PermissionType.Edit] }] }]
            }
        ];
    }

    /// <summary>
    /// Signs in first, then stores the office, year and office details that screens read when they
    /// initialise, and only then renders. Ids of 1 are why expected queries carry
    /// yearId=1&amp;officeId=1. The screen name is relative to Allevik.Scoms.Students.Components,
    /// so "Setup.Relations" resolves to Allevik.Scoms.Students.Components.Setup.Relations. A name
    /// that matches no type throws, because of the true argument to GetType. staticActions adds
    /// ShowStaticActions, which the add and edit tests need.
    /// </summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenAsync(string screen, bool staticActions = false, string user = "admin", string password = "Admin@123")
    {
        await SignInAsync(user, password);
        Store("officeId", 1);
        Store("userYear", 1);
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        // The Relations type serves only to reach the students assembly; the type actually loaded
        // is the one named by screen.
        var type = typeof(Allevik.Scoms.Students.Components.Setup.Relations).Assembly.GetType("Allevik.Scoms.Students.Components." + screen, true)!;
        var parameters = new Dictionary<string, object> { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "students", ["MenuUrl"] = "setup" };
        if (staticActions) parameters["ShowStaticActions"] = true;
        return Render<DynamicComponent>(p => p.Add(x => x.Type, type).Add(x => x.Parameters, parameters));
    }

    /// <summary>
    /// Each row pairs a screen with the start of the request it sends on load. The match is by
    /// StartsWith, so an expectation such as "Parents/dashboard?" accepts any query after it.
    /// Several screens are expected to send the same request, such as the bus route list or the
    /// student info list.
    /// </summary>
    [Theory]
    [InlineData("Setup.Relations", "GET /general/api/1/Relations/getrelations")]
    [InlineData("Setup.OccupationsComponent", "GET /general/api/1/Occupations/getoccupations")]
    [InlineData("Setup.BusStopsComponent", "GET /general/api/1/BusStop/busstops")]
    [InlineData("Setup.BusRoutesComponent", "GET /general/api/1/BusRoute/getbusroutes")]
    [InlineData("Setup.BusRouteStopsComponent", "GET /general/api/1/BusRoute/getbusroutes")]
    [InlineData("BusMap.BusRouteMapComponent", "GET /general/api/1/BusRoute/getbusroutes")]
    [InlineData("Setup.CertificateDescriptionComponent", "GET /general/api/1/CertificateDescription/getcertificatedescriptions")]
    [InlineData("Setup.ScholarshipSetupComponent", "GET /general/api/1/ScholarshipType/getscholarshiptypes")]
    [InlineData("Setup.ClassWiseBillMonthResetComponent", "GET /scomsbilling/api/1/Setup/classesbilledmonth")]
    [InlineData("BulkInvoice.BulkInvoiceComponent", "GET /scomsbilling/api/1/Invoice/bulkinvoicerequests")]
    [InlineData("Reports.AdvanceInvoiceReportComponent", "GET /scomsbilling/api/1/Transactions/advanceGeneratedInvoices")]
    [InlineData("Reports.StudentDepositReportComponent", "GET /scomsbilling/api/1/StudentDeposit/depositsummery")]
    [InlineData("Reports.OnlinePaymentsComponent", "GET /payment/api/v1/payment/getpaymenttransactions")]
    [InlineData("Reports.OnlinePaymentTransactionsComponent", "POST /payment/api/v1/payment/getpaymenttransactions")]
    [InlineData("Setup.FeeHeadComponent", "GET /scomsbilling/api/1/IncomeTypes/incometypes")]
    [InlineData("StudentsAccount.DayBookComponent", "GET /scomsbilling/api/1/transactions/daybook")]
    [InlineData("Reports.DuesReportComponent", "GET /scomsbilling/api/1/Transactions/dueslist")]
    [InlineData("Reports.MaterializedViewReportComponent", "GET /scomsbilling/api/1/transactions/getmaterializedviews")]
    [InlineData("Overview.StudentsOverviewComponent", "GET /scomsinfo/api/1/Dashboards/scomsdashboard")]
    [InlineData("Print.AdmitCardGenerationComponent", "GET /examination/api/1/ExamTypes/examtypesbylevel")]
    [InlineData("Print.IdCardGenerationComponent", "GET /scomsinfo/api/1/StudentInfoes/getstudentinfoes?yearId=1&officeId=1")]
    [InlineData("Setup.StudentBulkModificationComponent", "GET /scomsinfo/api/1/StudentInfoes/getstudentinfoes?yearId=1&officeId=1")]
    [InlineData("Setup.RegistrationNoBulkModificationComponent", "GET /scomsinfo/api/1/StudentInfoes/getstudentinfoes?yearId=1&officeId=1")]
    [InlineData("Setup.StudentsDetailsComponent", "GET /scomsinfo/api/1/StudentInfoes/getstudentinfoes?yearId=1&officeId=1")]
    [InlineData("Reports.StudentEnrollmentReportComponent", "GET /pos/api/1/UgcReport/getstudentenrollmentreport")]
    [InlineData("Setup.BusStopsRateComponent", "GET /scomsbilling/api/1/Rate/getbusstopsrate")]
    [InlineData("Attendance.StudentAttendanceReportComponent", "GET /scomsinfo/api/1/Attendance/attendancematrix?yearId=1")]
    [InlineData("Attendance.StudentAttendanceSubmissionComponent", "GET /allevikhrm/api/1/Assignment/teacherassignedclass")]
    [InlineData("Parents.ParentsComponent", "GET /scomsinfo/api/1/Parents/dashboard?")]
    [InlineData("Reports.StudentBilledMonthsReportComponent", "GET /scomsbilling/api/1/Setup/studentslastbilledmonth")]
    [InlineData("Print.StudentsBirthday", "GET /scomsinfo/api/1/StudentInfoes/todaybirthdaylist")]
    [InlineData("Attendance.ExamAttendanceReportComponent", "GET /examination/api/1/Attendance/schoolattendancefromdailyattendance")]
    public async Task ScreenLoadsItsDataFromTheApi(string screen, string request)
    {
        // Only the theory's screen name is passed, so static actions stay off and the admin user
        // signs in.
        var cut = await OpenAsync(screen);

        // Polls up to five seconds, since screens send their load requests asynchronously after
        // the first render.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith(request)), TimeSpan.FromSeconds(5));
        // Screens whose master data (office levels, classes) the stand-in leaves empty say so, and nothing else.
        Assert.All(Toasts.Errors, e => Assert.Contains(e, new[] { "Exam type not found on selected level.", "No class found for the selected level." }));
    }

    [Fact]
    public async Task TheDayBooksOtherIntimationRowsShowTheirBilledAmount()
    {
        // Seeds one bill with a single detail of 2500 for student 1 before the screen opens, so
        // the day book has a row to show. The tests find that row by the text "B-1".
        await new CYRODEX.Client.Services.Students.BillingClient(Api.CreateClient()).GenerateIndividualBillAsync(new CYRODEX.Shared.Scoms.DtoForTransactionProcessing
            { StudentId = 1, ClassId = 1, YearId = 1, GroupId = 1, ShiftId = 1, OfficeId = 1, MonthName = "Baishakh", InvoiceDetails = [new() { Id = 1, MonthId = 1, Amount = 2500 }] });
        // Opened only after the bill is stored, so the screen's first load already includes it.
        var cut = await OpenAsync("StudentsAccount.DayBookComponent");
        // Answers arrive later, as on a device: the grid gives way to the spinner while the type's rows load.
        AnswerLater = true;

        // Clicking the input opens the dropdown. The list items render afterwards, which is why
        // the next step retries.
        cut.WaitForElement("input[placeholder='Transaction Type']").Click();
        // First throws until the item exists, and WaitForAssertion retries on that throw, so the
        // click happens once the option is rendered.
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "OtherIntimation").Click());

        // Retried because, with answers delayed, the table is replaced by the spinner until the
        // rows load.
        cut.WaitForAssertion(() =>
        {
            // Finds the Amount column by its header text instead of a fixed index. The same child
            // index is then read in the row holding "B-1", so the check follows the grid if
            // columns move.
            var amount = cut.FindAll("thead th").Select(th => th.TextContent.Trim()).ToList().IndexOf("Amount");
            Assert.Equal("2500", cut.FindAll("tbody tr").Single(r => r.TextContent.Contains("B-1")).Children[amount].TextContent.Trim());
        });
    }

    [Fact]
    public async Task TheDayBooksFilterByClearedKeepsToTheTransactionTypeChosen()
    {
        // Seeds the same single 2500 bill as the previous test, whose type is expected to be shown
        // by the Admission view.
        await new CYRODEX.Client.Services.Students.BillingClient(Api.CreateClient()).GenerateIndividualBillAsync(new CYRODEX.Shared.Scoms.DtoForTransactionProcessing
            { StudentId = 1, ClassId = 1, YearId = 1, GroupId = 1, ShiftId = 1, OfficeId = 1, MonthName = "Baishakh", InvoiceDetails = [new() { Id = 1, MonthId = 1, Amount = 2500 }] });
        var cut = await OpenAsync("StudentsAccount.DayBookComponent");
        AnswerLater = true;

        // The bill is an intimation of another type than Admission: the Admission view lists none.
        cut.WaitForElement("input[placeholder='Transaction Type']").Click();
        // Admission is chosen instead of the bill's own type.
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "Admission").Click());
        // The Filter By input appearing is taken as the sign that the Admission view has rendered.
        cut.WaitForElement("input[placeholder='Filter By']");
        // The seeded bill is expected not to appear in the Admission view.
        Assert.DoesNotContain("B-1", cut.Find("tbody").TextContent);

        // Filter By cleared.
        var filterBy = cut.FindComponents<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<int, KeyValuePair<int, string>>>().Single(d => d.Instance.Placeholder == "Filter By");
        // Clearing is simulated by raising SelectedValueChanged with 0 on the dropdown found by
        // its placeholder. InvokeAsync runs it on the renderer's dispatcher, as a UI event would.
        await cut.InvokeAsync(() => filterBy.Instance.SelectedValueChanged.InvokeAsync(0));

        // After the clear the view must still hold only Admission rows, so the bill stays absent
        // and no error toast is raised.
        Assert.DoesNotContain("B-1", cut.Find("tbody").TextContent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ABusStopsPencilOpensItForEditing()
    {
        // Stores one bus stop through the API before rendering, so the list has a row carrying the
        // pencil icon.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/BusStop/submitbusstop", new CYRODEX.Shared.Scoms.DtoForBusStop { BusStopName = "Chabahil" });
        // Static actions are turned on so the row's pencil icon is rendered.
        var cut = await OpenAsync("Setup.BusStopsComponent", staticActions: true);

        // WaitForElement returns the first pencil icon once the list has rendered.
        cut.WaitForElement("i.fa-pen-to-square").Click();

        cut.WaitForAssertion(() => Assert.Contains("Edit BusStop", cut.Markup));
        // Checks the component's bound BusStop model, not just the dialog title, to prove the
        // clicked row's values were loaded for editing.
        Assert.Equal("Chabahil", cut.FindComponent<Allevik.Scoms.Students.Components.Setup.BusStopsComponent>().Instance.BusStop.BusStopName);
    }

    [Fact]
    public async Task EnrollmentReportDrawsItsSummaryAsAChart()
    {
        // The enrollment report loads its summary from the UGC report request.
        var cut = await OpenAsync("Reports.StudentEnrollmentReportComponent");
        var report = cut.FindComponent<Allevik.Scoms.Students.Components.Reports.StudentEnrollmentReportComponent>();
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /pos/api/1/UgcReport/getstudentenrollmentreport")));

        // ViewType is set on the dispatcher and the report is then re-rendered by hand, because
        // setting a property directly does not trigger a render.
        await cut.InvokeAsync(() => report.Instance.ViewType = Allevik.Scoms.Shared.Enums.ViewType.Graph);
        report.Render();

        // The chart only exists in graph view, so finding it also proves the switch took effect.
        var chart = cut.FindComponent<Allevik.Scoms.Shared.Components.Chart.ScomsChart<CYRODEX.Shared.Dtos.Scoms.UgcReport.DtoForStudentSummary>>().Instance;
        // A tuple comparison checks the x field, y field and axis title in one assertion.
        Assert.Equal(("Name", "Nos", "No. of Students"), (chart.XName, chart.YName, chart.YAxisTitle));
    }

    [Fact]
    public async Task TeacherPunchesInTheStudentsOfTheirClassForTheDay()
    {
        // Uses bUnit's fake authorization to mark the user as authorized under the name "teacher",
        // matching the sign-in below.
        AddAuthorization().SetAuthorized("teacher");
        // Adds a Punch In action to the shared sub-menu. Its ButtonClass gives the selector the
        // test clicks; Function and Method are names the screen's action handling is given.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Punch In", Function = "OnPunchIn", Method = "DisablePunchIn", ButtonClass = "btn-punch-in", IsActive = true, ShowInNavMenu = true });
        var cut = await OpenAsync("Attendance.StudentAttendanceSubmissionComponent", user: "teacher", password: "Teacher@123");
        // Waits until the class's student list has rendered, which follows the daily attendance
        // request checked next.
        cut.WaitForAssertion(() => Assert.Contains("Sita Parent", cut.Markup));
        Assert.Contains(Sent, s => s.StartsWith("GET /scomsinfo/api/1/Attendance/dailyattendance?classId=1&"));
        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Attendance.StudentAttendanceSubmissionComponent>();

        // Clicks the added action button, then confirms with Yes in the dialog it opens.
        cut.Find("button.btn-punch-in").Click();
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Yes").Click();

        cut.WaitForAssertion(() => Assert.Contains("Punch In Successful", Toasts.Successes));
        // Single requires exactly one student in the class. An AttendanceId above zero shows the
        // punch was saved and its id came back to the screen.
        cut.WaitForAssertion(() => Assert.True(screen.Instance.Attendances.Single().AttendanceId > 0));
        Assert.False(string.IsNullOrEmpty(screen.Instance.Attendances.Single().InTime));
        // Another day lists the class without its times.
        var other = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Scoms.DtoForAttendance>>(
            "scomsinfo/api/1/Attendance/dailyattendance?classId=1&date=2000/01/01&yearId=1&officeId=1&groupId=1&sectionId=1");
        Assert.Null(Assert.Single(other!).InTime);
    }

    [Fact]
    public async Task ExamAttendanceReportCountsTheDaysOfTheDailyAttendance()
    {
        // Class One's student punched in today, as the attendance screen sends the day's list.
        var client = Api.CreateClient();
        // Reads today's list for class 1 using the current Nepali date, the same request the
        // submission screen sends.
        var day = await client.GetFromJsonAsync<List<CYRODEX.Shared.Scoms.DtoForAttendance>>(
            $"scomsinfo/api/1/Attendance/dailyattendance?classId=1&date={NepDate.NepaliDate.Now}&yearId=1&officeId=1&groupId=1&sectionId=1");
        // Every listed student gets an in time before the list is posted back, which marks them
        // present for today.
        day!.ForEach(a => a.InTime = "08:00:00");
        // Posted to studentsin, the same endpoint the punch-in screen saves to.
        await client.PostAsJsonAsync("scomsinfo/api/1/Attendance/studentsin", day);

        // Opened after the attendance is stored, so the report's first load counts it.
        var cut = await OpenAsync("Attendance.ExamAttendanceReportComponent");

        var report = cut.FindComponent<Allevik.Scoms.Students.Components.Attendance.ExamAttendanceReportComponent>();
        // One school day with one present day renders as 100.00%.
        cut.WaitForAssertion(() => Assert.Contains("100.00%", cut.Markup));
        // Attendances is not public, so it is read by reflection and cast to its list type.
        // Assert.Single requires exactly one student row.
        var student = Assert.Single((List<CYRODEX.Shared.Scoms.DtoForSchoolAttendance>)report.Instance.GetType()
            .GetProperty("Attendances", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(report.Instance)!);
        // The single row must count one school day and one present day.
        Assert.Equal(("Sita Parent", 1, 1), (student.StudentName, (int)student.SchoolDays, (int)student.PresentDays));
    }

    [Fact]
    public async Task RelationIsAddedOnlyOnceNamedAndSavedTrimmed()
    {
        // Static actions are on so the Add Relation button appears; the test first waits for the
        // list request to be sent.
        var cut = await OpenAsync("Setup.Relations", staticActions: true);
        cut.WaitForAssertion(() => Assert.Contains("GET /general/api/1/Relations/getrelations", Sent));
        // The button is found through its parent's text, so the match does not depend on the
        // button's own markup.
        cut.FindAll("button").Single(b => b.ParentElement!.TextContent.Contains("Add Relation")).Click();

        // With the name still empty, Add must be disabled.
        cut.WaitForAssertion(() => Assert.True(cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").HasAttribute("disabled")));
        // The last input on the page is the dialog's name field. The trailing space tests
        // trimming.
        cut.FindAll("input").Last().Input("Aunt ");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        cut.WaitForAssertion(() => Assert.Contains("New Relation added successfully", Toasts.Successes));
        Assert.Contains("POST /general/api/1/Relations/submitrelation", Sent);
        var saved = await Api.CreateClient().GetStringAsync("general/api/1/Relations/getrelations");
        // The quoted "Aunt" only matches if the stored name has no trailing space.
        Assert.Contains("\"Aunt\"", saved);
    }

    [Fact]
    public async Task GeneratedSymbolNumbersArePaddedBetweenPrefixAndSuffixAndSaved()
    {
        // The registration number screen hosts a StudentBulkModificationComponent, which holds the
        // student list and update queue.
        var cut = await OpenAsync("Setup.RegistrationNoBulkModificationComponent");
        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Setup.StudentBulkModificationComponent>();
        cut.WaitForAssertion(() => Assert.NotEmpty(screen.Instance.FilteredStudentInfoes));
        // Switches the screen to symbol numbers so the generator writes SymbolNo.
        screen.Instance.StudentBoardNoFilter = Allevik.Scoms.Shared.Enums.StudentBoardNoFilter.SymNo;
        cut.FindAll("button").Single(b => b.ParentElement!.TextContent.Contains("Generate Symbol No.")).Click();

        // The dialog has three inputs: prefix, number and suffix, in that order.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".scoms_dialog_parent input").Count));
        cut.FindAll(".scoms_dialog_parent input")[0].Input("A");
        // The number field is set with Change rather than Input, as that field takes its value on
        // change.
        cut.FindAll(".scoms_dialog_parent input")[1].Change("7");
        cut.FindAll(".scoms_dialog_parent input")[2].Input("B");
        cut.FindAll(".scoms_dialog_parent button").Single(b => b.TextContent.Trim() == "Generate").Click();

        // Prefix A, number 7 and suffix B give "A-00007-B": the number is padded to five digits
        // and the parts are joined with hyphens.
        Assert.Equal("A-00007-B", screen.Instance.FilteredStudentInfoes[0].SymbolNo);
        // Each filtered student is queued for update, so the two counts must match.
        Assert.Equal(screen.Instance.FilteredStudentInfoes.Count, screen.Instance.StudentInfoesForUpdate.Count);
    }

    [Fact]
    public async Task CertificateDescriptionIsAddedFromItsAddButton()
    {
        var cut = await OpenAsync("Setup.CertificateDescriptionComponent", staticActions: true);
        cut.WaitForAssertion(() => Assert.Contains("GET /general/api/1/CertificateDescription/getcertificatedescriptions", Sent));
        cut.FindAll("button").Single(b => b.ParentElement!.TextContent.Contains("Add Certificate Description")).Click();

        // The first Board Type offered is picked, whichever it is, since the test only needs some
        // board chosen.
        cut.WaitForElement("input[placeholder='Board Type']").Click();
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First().Click());
        cut.Find("textarea[placeholder=Description]").Input("Distinction");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        cut.WaitForAssertion(() => Assert.Contains("Certificate description added successfully", Toasts.Successes));
        // Matches any POST under CertificateDescription/, so the save is checked without fixing
        // its action name.
        Assert.Contains(Sent, s => s.StartsWith("POST /general/api/1/CertificateDescription/"));
    }

    [Fact]
    public async Task DuesReportAsksForTheDuesOfThePickedDueDate()
    {
        // The report requests dues on load, before any date is picked.
        var cut = await OpenAsync("Reports.DuesReportComponent");
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /scomsbilling/api/1/Transactions/dueslist")));

        var picker = cut.FindComponent<Allevik.Scoms.Shared.Components.Calendar.DatePickerComponent>();
        // Picking a date is simulated by raising the picker's OnSelect with a date string on the
        // dispatcher.
        await cut.InvokeAsync(() => picker.Instance.OnSelect.InvokeAsync("2082/01/15"));

        // A new dues request must end with dueDate set to exactly the picked string.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /scomsbilling/api/1/Transactions/dueslist") && s.EndsWith("dueDate=2082/01/15")));
    }

    [Fact]
    public async Task ParentIsAddedForANewMobileNumber()
    {
        // Adds the Mobile Form action, whose ButtonClass gives the selector clicked below.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Mobile Form", Function = "OpenMobileConfirmationForm", ButtonClass = "btn-mobile-form", IsActive = true, ShowInNavMenu = true });
        var cut = await OpenAsync("Parents.ParentsComponent");
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /scomsinfo/api/1/Parents/dashboard?")));

        cut.Find("button.btn-mobile-form").Click();
        cut.WaitForElement("input[placeholder='Mobile Number']").Input("9822222222");
        // Search must be clicked only once it is enabled, so the lookup retries until a matching
        // enabled button exists.
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Search" && !b.HasAttribute("disabled")).Click());

        // The father's name field appearing shows the search found no parent for this number and
        // opened the add form.
        cut.WaitForElement("input[placeholder=\"Father's First Name\"]").Input("Ram");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add Parent").Click();
        cut.WaitForAssertion(() => Assert.Contains("Parent added successfully.", Toasts.Successes));
        // The save path is lower case here, and the check uses an exact match against Sent.
        Assert.Contains("POST /scomsinfo/api/1/parents/addparent", Sent);
    }

    [Fact]
    public async Task TheAddParentFormOpensWithNoAddressOfTheParentAddedBefore()
    {
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Mobile Form", Function = "OpenMobileConfirmationForm", ButtonClass = "btn-mobile-form", IsActive = true, ShowInNavMenu = true });
        var cut = await OpenAsync("Parents.ParentsComponent");
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /scomsinfo/api/1/Parents/dashboard?")));
        // Looked up afresh on each call, so it reads the address box of the form currently open
        // rather than a captured instance.
        Allevik.Scoms.Shared.Components.AutoComplete.CYRODEXAutoComplete<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress, CYRODEX.Shared.Dtos.Address.DtoFoGetAddress> PermanentAddress() =>
            cut.FindComponents<Allevik.Scoms.Shared.Components.AutoComplete.CYRODEXAutoComplete<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress, CYRODEX.Shared.Dtos.Address.DtoFoGetAddress>>()
                .Select(c => c.Instance).First(c => c.Placeholder == "Enter Permanent Address");
        // Repeats the open, enter number and search steps, ending when the add form is shown.
        void OpenAddForm(string mobile)
        {
            cut.Find("button.btn-mobile-form").Click();
            cut.WaitForElement("input[placeholder='Mobile Number']").Input(mobile);
            cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Search" && !b.HasAttribute("disabled")).Click());
            cut.WaitForElement("input[placeholder=\"Father's First Name\"]");
        }

        // A parent added with her address.
        OpenAddForm("9822222222");
        // An address is chosen by raising the autocomplete's SelectedValueChanged with an address
        // DTO, as a pick from its list would.
        await cut.InvokeAsync(() => PermanentAddress().SelectedValueChanged.InvokeAsync(new() { ZoneId = 3, DistrictId = 27, VdcId = 1, Address = "Kathmandu" }));
        cut.Find("input[placeholder=\"Father's First Name\"]").Input("Ram");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add Parent").Click();
        cut.WaitForAssertion(() => Assert.Contains("Parent added successfully.", Toasts.Successes));

        // The form opened again for the next parent, whose address is not chosen yet.
        OpenAddForm("9833333333");
        // The reopened form must not carry the first parent's address, either as the selected
        // value or as the text shown.
        Assert.Null(PermanentAddress().SelectedValue);
        Assert.True(string.IsNullOrEmpty(PermanentAddress().Value));
    }

    [Fact]
    public async Task ScholarshipReportOpensEmptyWhenNoScholarshipIsKept()
    {
        var cut = await OpenAsync("Reports.StudentScholarshipReportComponent");

        // The report sends its scholarship detail request with a query string, matched here only
        // up to the "?".
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /scomsbilling/api/1/transactions/getscholarshipdetail?")));
        var report = cut.FindComponent<Allevik.Scoms.Students.Components.Reports.StudentScholarshipReportComponent>();
        // Waits until the spinner is off, so the assertions below see the finished load.
        cut.WaitForAssertion(() => Assert.False(report.Instance.ShowSpinner));
        Assert.Empty(Toasts.Errors);
        Assert.Empty(report.Instance.ScholarshipWrapper.StudentWrappers);
        // With no student rows there is nothing to export, so the export button stays disabled.
        Assert.True(report.Instance.DisableExportBtn());
    }

    [Fact]
    public async Task FeeHeadTypeFilterNoneListsEveryFeeHeadAgain()
    {
        var cut = await OpenAsync("Setup.FeeHeadComponent");
        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Setup.FeeHeadComponent>();
        // Waits until the fee heads are loaded and filtered, so the counts below compare a full
        // list.
        cut.WaitForAssertion(() => Assert.NotEmpty(screen.Instance.FilteredIncomeTypes));

        // Bus narrows the list first; None must then undo that filter, not just leave it in place.
        foreach (var type in new[] { "Bus", "None" })
        {
            cut.Find("input[placeholder='Income Type']").Click();
            cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == type).Click());
        }

        // None restores the whole list, so the filtered count equals the full count.
        Assert.Equal(screen.Instance.IncomeTypes.Count, screen.Instance.FilteredIncomeTypes.Count);
    }

    /// <summary>Twenty-five online payments kept by the payment API, TXN-1 to TXN-25, each counting them all.</summary>
    private async Task KeepOnlinePaymentsAsync()
    {
        // Each payment is posted separately with an amount of i * 100, so TXN-3 holds 300. Each
        // carries TotalCount 25, so paging and export see all 25 rows.
        var client = Api.CreateClient();
        foreach (var i in Enumerable.Range(1, 25))
            await client.PostAsJsonAsync("payment/api/v1/payment/submitpaymenttransaction", new CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionDto
                { MerchantId = $"M-{i}", TransactionId = $"TXN-{i}", StudentName = $"Student {i}", Amount = i * 100, PaymentStatus = CYRODEX.Shared.Payment.ConnectIps.OnlinePaymentStatus.Initialized, TotalCount = 25 });
    }

    /// <summary>The Transaction ID of each row the online payments grid shows.</summary>
    private static List<string> TransactionIds(IRenderedComponent<DynamicComponent> cut) =>
        cut.FindAll("tbody tr").Select(r => r.Children[3].TextContent.Trim()).ToList();

    [Fact]
    public async Task OnlinePaymentsExportHoldsEveryPageAndTheGridPagesOnByTen()
    {
        // Seeds the 25 payments before the screen opens.
        await KeepOnlinePaymentsAsync();
        // The recording export stub is registered before rendering, so the screen resolves it
        // instead of a real export service.
        var export = RecordingStub.Add<Allevik.Scoms.Shared.Interface.IExportService>(Services);
        var cut = await OpenAsync("Reports.OnlinePaymentTransactionsComponent");
        // The grid shows ten rows per page, so only TXN-1 to TXN-10 show at first.
        cut.WaitForAssertion(() => Assert.Equal(10, TransactionIds(cut).Count));
        var grid = cut.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionDto>>();
        // Page 2 starts at TXN-11, the eleventh payment.
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(2));
        cut.WaitForAssertion(() => Assert.Equal("TXN-11", TransactionIds(cut)[0]));

        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Reports.OnlinePaymentTransactionsComponent>();
        // Export runs on the dispatcher, as a button click would.
        await cut.InvokeAsync(screen.Instance.ExportToExcelAsync);

        // The stub must record exactly one export call, whose first argument holds all 25
        // payments, not just the ten on the page.
        Assert.Equal(25, ((Allevik.Scoms.Shared.Interface.ExportDto<CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionDto>)export.Calls.Single().Args[0]!).Data.Count);
        // The grid shows the page it showed, and the next page holds the next ten.
        cut.WaitForAssertion(() => Assert.Equal("TXN-11", TransactionIds(cut)[0]));
        // Page 3 holds the remaining five, TXN-21 to TXN-25, which confirms paging still works
        // after the export.
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(3));
        cut.WaitForAssertion(() => Assert.Equal(["TXN-21", "TXN-22", "TXN-23", "TXN-24", "TXN-25"], TransactionIds(cut)));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AnOnlinePaymentsSearchFromALaterPageListsItsMatchesFromTheFirstPage()
    {
        await KeepOnlinePaymentsAsync();
        var cut = await OpenAsync("Reports.OnlinePaymentTransactionsComponent");
        cut.WaitForAssertion(() => Assert.Equal(10, TransactionIds(cut).Count));
        var grid = cut.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionDto>>();
        // Moves to page 3 first, so the search starts from a later page.
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(3));
        cut.WaitForAssertion(() => Assert.Equal("TXN-21", TransactionIds(cut)[0]));

        // Every payment is a "Student" one: the matches are listed from the first.
        cut.Find("input[placeholder='Search']").Input("Student");

        // Every student name contains "Student", so all 25 payments match. The results must start
        // from the first page again, which shows TXN-1 first. The wait is five seconds.
        cut.WaitForAssertion(() => Assert.Equal("TXN-1", TransactionIds(cut)[0]), TimeSpan.FromSeconds(5));
        // The grid still shows a full page of ten matches.
        Assert.Equal(10, TransactionIds(cut).Count);
        Assert.Empty(Toasts.Errors);
    }
}
