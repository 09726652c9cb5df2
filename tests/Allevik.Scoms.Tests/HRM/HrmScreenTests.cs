/*
 * Drives the HR screens through bUnit against the API that Api serves, and checks both the
 * requests each screen sends and what the API holds afterwards. The constructor fills the static
 * ScomsConfig with office, year, week days and a permissions tree. The submenu id in that tree is
 * the same SubMenuId that Open passes to every screen. It also registers the HTTP helper and
 * master-data services the screens resolve. Most tests call SignInAsAdminAsync, seed data through
 * API clients, open a screen with Open or Render, and drive it by invoking component callbacks or
 * clicking buttons through Click. They then assert on Sent, Toasts and the markup.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Allevik.Scoms.HRM.Components.Attendance;
using Allevik.Scoms.HRM.Components.Employees;
using Allevik.Scoms.HRM.Components.LeaveApproval;
using Allevik.Scoms.HRM.Components.LeaveRequestTracker;
using Allevik.Scoms.HRM.Components.Overview;
using Allevik.Scoms.HRM.Components.Print;
using Allevik.Scoms.HRM.Components.Profile;
using Allevik.Scoms.HRM.Components.Report;
using Allevik.Scoms.HRM.Components.Setup;
using Allevik.Scoms.HRM.Components.StaffFundAllowance;
using Allevik.Scoms.HRM.Components.Support;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.AutoComplete;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class HrmScreenTests : SignedInScreenTest
{
    /// <summary>
    /// Created once for the class and shared by every test. The permissions tree built in the
    /// constructor and every screen opened through Open carry this same id.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. It rebuilds the
    /// permissions list each time, which is why single tests can add actions to it without
    /// affecting the others.
    /// </summary>
    public HrmScreenTests()
    {
        // The leave request screen builds its client from IHttpClientHelper: here, over the API stand-in.
        Services.AddScoped<IHttpClientHelper>(s => new StandInClients(s.GetRequiredService<HttpClient>()));
        // ScomsConfig is static and outlives one test, so ??= keeps a palette that is already set
        // and creates one only when none exists.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // Seven day names with Sunday at index 0, set again on every construction.
        ScomsConfig.WeekDays = ["Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"];
        // Office and year ids are all 1, which is why the expected requests in ScreenLoadsItsData
        // carry officeId=1 and yearId=1.
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
        ScomsConfig.VOfficeId = 1;
        // The master data of the office (levels, departments...) comes from the API stand-in, as in the app.
        Services.AddScoped<MasterDataService>();
        // The factory returns IMasterDataService, so that is the type registered. Screens asking
        // for the interface get the WithOneLevel proxy over the MasterDataService registered just
        // above, and only GetLevelsAsync is answered without the API.
        Services.AddScoped(s => WithOneLevel.Over(s.GetRequiredService<MasterDataService>()));
        // Any JS "eval" call that expects strings gets an empty list back, so screens that call it
        // during render don't stop on an unplanned interop call.
        JSInterop.Setup<IEnumerable<string>>("eval", _ => true).SetResult([]);
        // One application, one menu and one submenu with a single action titled "Request Leave"
        // bound to OnAddBtnClickedAsync. The four operation permissions are read, view, update and
        // delete. Tests that need another button title add actions to this same submenu.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                // The Url and Key values match the "hr" and "staffprofile" that Open passes as
                // ApplicationUrl and MenuUrl.
                Application = new ApplicationDto { Url = "/hr", Key = "hr" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/staffprofile", Key = "staffProfile", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Request Leave", Function = "OnAddBtnClickedAsync" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.View, PermissionType.Update, PermissionType.Delete] }] }]
            }
        ];
    }

    /// <summary>
    /// Signs in, then stores the session values the HR screens are given here: organisation info,
    /// office, year, years list, office detail, classes and sections. Tests that open the full
    /// staff screens call this first. The department test only signs in.
    /// </summary>
    private async Task SignInAsAdminAsync()
    {
        // The values stored after this call are read from Login, so the sign-in must finish first.
        await SignInAsync("admin", "Admin@123");
        // Stored as the app stores them: typed, so the nested members keep their own names.
        Store("orgnInfo", Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web));
        // Office 1 and year 1, the same ids the constructor puts into ScomsConfig.
        Store("officeId", 1);
        Store("userYear", 1);
        // Only the "Years" member of the sign-in JSON is deserialized. The web options bind its
        // camel-cased names to DtoForYear.
        Store("years", Login["Years"].Deserialize<List<DtoForYear>>(JsonSerializerOptions.Web));
        // The office is typed School, the same type as the single level WithOneLevel returns.
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, Name = "Main Campus", TypeId = AcademicOfficeType.School });
        var api = Api.CreateClient();
        // Classes and sections are read from the same API the screens call, so what is stored and
        // what the API later returns agree. Class Teacher Setup offers these lists.
        Store("studentClasses", await api.GetFromJsonAsync<List<DtoForStudentClasses>>("general/api/1/StudentClasses/getclasses"));
        Store("studentSections", await api.GetFromJsonAsync<List<DtoForStudentSection>>("general/api/1/StudentSections/getsections"));
    }

    /// <summary>
    /// Every screen gets SubMenuId, ApplicationUrl and MenuUrl, plus the extra values in more. Only
    /// the keys the screen type declares as [Parameter] properties are kept, so one dictionary can
    /// be shared across screens with different parameters. A key in more that repeats one of the
    /// three base keys makes ToDictionary throw on the duplicate.
    /// </summary>
    private IRenderedComponent<DynamicComponent> Open(Type screen, Dictionary<string, object>? more = null) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "hr", ["MenuUrl"] = "staffprofile" }
            .Concat(more ?? []).Where(kv => screen.GetProperty(kv.Key)?.IsDefined(typeof(ParameterAttribute), true) == true).ToDictionary()));

    /// <summary>Each screen, opened as the staff menu opens it, loads its data from the API.</summary>
    [Theory]
    [InlineData(typeof(EmployeeFormComponent), "GET /allevikhrm/api/1/EmployeeInfo/employeeinfobyid?employeeid=2")]
    [InlineData(typeof(EmployeeCalendar), "GET /allevikhrm/api/1/StaffAttendance/staffattendances?staffId=2")]
    [InlineData(typeof(EmployeeRoleComponent), "GET /authorization/api/1/Account/scomsuserroles?scomsStaffId=2")]
    [InlineData(typeof(EmployeeGpsLocationComponent), "GET /allevikhrm/api/1/EmployeeInfo/staffbusroutes?staffId=2")]
    [InlineData(typeof(EmployeeScheduleComponent), "GET /allevikhrm/api/1/EmployeeSchedule/getemployeeschedule?staffId=2")]
    [InlineData(typeof(EmployeeOffices), "GET /general/api/1/UserOffice/getuseroffices?scomsUserId=2")]
    [InlineData(typeof(EmployeeCompensationComponent), "GET /allevikhrm/api/1/Compensations/salarymain?staffId=2")]
    [InlineData(typeof(EmployeeDocumentsComponent), "GET /allevikhrm/api/1/Documents/staffdocuments?")]
    [InlineData(typeof(EmployeeOvertimeComponent), "GET /allevikhrm/api/1/StaffConfiguration/")]
    [InlineData(typeof(DesignationComponent), "GET /allevikhrm/api/1/Designations/designations")]
    [InlineData(typeof(LeaveTypeSetupComponent), "GET /general/api/1/LeaveType/leavetypes")]
    [InlineData(typeof(LeaveConfigurationComponent), "GET /general/api/1/LeaveConfigurations/configurations?yearId=1")]
    [InlineData(typeof(EmployeeLeaveRequestComponent), "GET /general/api/1/LeaveRequest/")]
    [InlineData(typeof(EmployeeLeaveApprovalComponent), "GET /general/api/1/LeaveRequest/getleaverequestsbydaterangeandapprover?")]
    [InlineData(typeof(EmployeeLeaveRecordsComponent), "GET /general/api/1/LeaveRequest/applicableleaves?userId=2&requesterType=Employee")]
    [InlineData(typeof(LeaveRequestTrackerComponent), "GET /general/api/1/LeaveRequest/getleaverequestsbydaterange?")]
    [InlineData(typeof(EmployeeAttendanceSubmissionComponent), "GET /allevikhrm/api/1/StaffAttendance/dailyattendance?todayDate=")]
    [InlineData(typeof(EmployeeAttendanceReportComponent), "GET /allevikhrm/api/1/StaffAttendance/attendances?")]
    [InlineData(typeof(BasicSalarySetupComponent), "GET /allevikhrm/api/1/Compensations/basesalaries")]
    [InlineData(typeof(SalaryConfigurationComponent), "GET /allevikhrm/api/1/Compensations/salarylist?officeId=1")]
    [InlineData(typeof(AllowanceComponent), "GET /allevikhrm/api/1/FundAllowances/list")]
    [InlineData(typeof(EmployeeFundAllowanceComponent), "GET /allevikhrm/api/1/FundAllowances/getfundallowancebystaff?staffId=2")]
    [InlineData(typeof(StaffFundAllowanceComponent), "GET /allevikhrm/api/1/FundAllowances/list")]
    [InlineData(typeof(IncomeTaxLimitComponent), "GET /allevikhrm/api/1/StaffConfiguration/getincometaxlimit?yearId=1")]
    [InlineData(typeof(ClassTeacherComponent), "GET /allevikhrm/api/1/Assignment/teacherassignments?yearid=1&staffid=2")]
    [InlineData(typeof(ClassTeacherSetupComponent), "GET /allevikhrm/api/1/Assignment/teacherassignments?yearid=1&staffid=0")]
    [InlineData(typeof(TeacherSubjectsComponent), "GET /allevikhrm/api/1/EmployeeInfo/getteachersubjects?staffId=2&officeId=1&ayearId=1")]
    [InlineData(typeof(ExtraClassComponent), "GET /allevikhrm/api/1/StaffConfiguration/")]
    [InlineData(typeof(StaffEnrollmentReportComponent), "GET /pos/api/1/UgcReport/getstaffenrollmentreport?officeId=1&staffSummaryType=GroupWise")]
    [InlineData(typeof(HrmOverviewComponent), "GET /allevikhrm/api/1/Overview/overview")]
    [InlineData(typeof(HrmSupportComponent), "GET /communication/api/1/IssueReports/getissues")]
    public async Task ScreenLoadsItsData(Type screen, string request)
    {
        // Signing in first puts the office, year and class data in place before the screen starts
        // loading.
        await SignInAsAdminAsync();
        AddAuthorization(); // the screens' AuthorizeView, drawn once their data has come

        // EmployeeCalendar takes StaffId as a string and the other screens as an int. The value
        // must match each screen's parameter type, so the choice is made per screen here. Keys a
        // screen does not declare are dropped by Open.
        Open(screen, new() { ["EmployeeId"] = 2, ["StaffId"] = screen == typeof(EmployeeCalendar) ? "2" : 2, ["Id"] = 2, ["ShowStaticActions"] = true, ["PageSize"] = 10 });

        // A fixed wait instead of WaitForAssertion. The screen has 200 ms to send its first load,
        // and one that is slower fails the check below.
        await Task.Delay(200);
        // Sent holds "METHOD path" entries, and the match is by prefix. Expected values ending in
        // "?" or "/" therefore fix only the path and leave the query open.
        Assert.Contains(Sent, s => s.StartsWith(request));
        // A screen that loads but shows an error toast still fails.
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task OverviewCountsTheStaffByDepartmentAndPosition()
    {
        // A new employee names its department and position by id; the seeded ones by name.
        await Api.CreateClient().PostAsJsonAsync("/allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", new { firstName = "Hari", departmentId = 1, positionId = 1 });

        // The client is built directly over an API client. Its second constructor argument is
        // null!, and only GetOverviewReportAsync is called on it.
        var overview = await new CYRODEX.Client.Services.HRM.OverviewClient(Api.CreateClient(), null!).GetOverviewReportAsync();

        // After the post, the department and position of id 1 count 2. The new employee sends no
        // group, so the "Teacher" group count stays at 1 while the department and position counts
        // reach 2.
        Assert.Contains(overview, o => o.Caption == "Department Wise Count" && o.Name == "Academics" && o.Nos == 2);
        Assert.Contains(overview, o => o.Caption == "Department Wise Count" && o.Name == "Administration" && o.Nos == 2);
        Assert.Contains(overview, o => o.Caption == "Position Wise Count" && o.Name == "Teacher" && o.Nos == 2);
        Assert.Contains(overview, o => o.Caption == "Group Wise Count" && o.Name == "Teacher" && o.Nos == 1);
        // Eight rows across all captions in total.
        Assert.Equal(8, overview.Count);
    }

    [Fact]
    public async Task DepartmentEntrySavesTheNewDepartment()
    {
        // Only signs in. DepartmentComponent is rendered directly rather than through Open, so it
        // gets no submenu parameters and no stored office data.
        await SignInAsync("admin", "Admin@123");

        var screen = Render<DepartmentComponent>(p => p.Add(c => c.ShowStaticActions, true).Add(c => c.PageSize, 10));
        // Waits for the list's first load before clicking, so the click lands on a screen that has
        // finished loading.
        screen.WaitForAssertion(() => Assert.Contains("GET /allevikhrm/api/1/Departments/departments", Sent));
        Click(screen, "Add Department");
        // The entry form renders after the click, so the input is looked up only once it exists.
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindAll("input[placeholder='Department Name']")));
        screen.Find("input[placeholder='Department Name']").Input("Science");
        // Single fails if the form shows no "Add" button or more than one.
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        screen.WaitForAssertion(() => Assert.Contains("Department saved successfully", Toasts.Successes));
        // Reads the departments back from the API, so the assertion checks what was stored, not
        // what the screen shows.
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForStaffDepartment>>("allevikhrm/api/1/Departments/departments");
        Assert.Contains(saved!, x => x.DepartmentName == "Science" && x.IsActive);
    }

    [Fact]
    public async Task EmployeeFormAsksForTheFirstNameFirst()
    {
        await SignInAsAdminAsync();

        // No Id is given, so the form opens empty, as for a new staff member.
        var form = Render<EmployeeFormComponent>(p => p.Add(c => c.DialogTitle, "Add Staff"));
        // Waits until the buttons have rendered their content before picking one by index.
        form.WaitForAssertion(() => Assert.Contains(form.FindComponents<ScomsButton>(), b => b.Instance.ChildContent != null));
        // Clicks the second ScomsButton of the form with every field still empty.
        form.FindComponents<ScomsButton>()[1].Find("button").Click();

        // Exactly one error is expected, so the first-name check must stop any later field checks
        // from adding their own toasts.
        form.WaitForAssertion(() => Assert.Equal(["First Name is required"], Toasts.Errors));
        // The failed check must stop the form before anything is posted.
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST"));
    }

    [Fact]
    public async Task LeaveRequestKeepsItsDatesInOrderAndIsSubmittedAsPending()
    {
        await SignInAsAdminAsync();
        // Only EmployeeId is added to Open's base parameters.
        var screen = Open(typeof(EmployeeLeaveRequestComponent), new() { ["EmployeeId"] = 2 });
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindComponents<ScomsButton>()));
        // "Request Leave" is the action title configured in the constructor for
        // OnAddBtnClickedAsync, and this screen shows it as its add button.
        Click(screen, "Request Leave");
        // Two pickers appear in the panel: index 0 is From and index 1 is To.
        screen.WaitForAssertion(() => Assert.Equal(2, screen.FindComponents<DatePickerComponent>().Count));
        var (from, to) = (screen.FindComponents<DatePickerComponent>()[0], screen.FindComponents<DatePickerComponent>()[1]);
        var today = NepDate.NepaliDate.Now;

        // From starts at today, so a To of yesterday falls before it. The screen must reject it
        // with exactly this one error.
        await screen.InvokeAsync(() => to.Instance.OnSelect.InvokeAsync(today.AddDays(-1).ToString()));
        Assert.Equal(["To date should be greater than or equal to From date."], Toasts.Errors);
        // To moves to two days ahead and is accepted. From is then set one day past it, which must
        // be refused. Only the newest error is checked because the earlier one is still in the
        // list.
        await screen.InvokeAsync(() => to.Instance.OnSelect.InvokeAsync(today.AddDays(2).ToString()));
        await screen.InvokeAsync(() => from.Instance.OnSelect.InvokeAsync(today.AddDays(3).ToString()));
        Assert.Equal("From date should be less than or equal to To date.", Toasts.Errors[^1]);

        // Picks leave type 1 through the dropdown's callback, as a selection would.
        await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<int, CYRODEX.Shared.HRM.Leave.DtoForLeaveType>>().Instance.SelectedValueChanged.InvokeAsync(1));
        screen.Find("textarea").Input("Family function");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Submit").Click();

        screen.WaitForAssertion(() => Assert.Contains("Leave request submitted successfully.", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.HRM.Leave.DtoForLeaveRequest>>("general/api/1/LeaveRequest/getleaverequests");
        // Single fails if the submit stored no request for requester 2, or more than one.
        var request = saved!.Single(r => r.RequesterId == 2);
        // The stored From date is still today. The refused From of three days ahead was not kept,
        // while the accepted To of two days ahead was.
        Assert.Equal((LeaveStatus.Pending, RequesterType.Employee, 2, today.ToString(), today.AddDays(2).ToString()),
            (request.RequestStatus, request.Requester, request.RequesterId, request.FromDate, request.ToDate));
    }

    [Fact]
    public async Task PaySlipAddsUpTheMonthsIncomeAndTheYearToDate()
    {
        await SignInAsAdminAsync();
        // All setup calls below share this one client.
        var api = Api.CreateClient();
        // Asha's basic salary, her Dearness Allowance and 10% of it to the Provident Fund, paid for two months.
        var compensations = new CYRODEX.Client.Services.HRM.CompensationsClient(api);
        // Staff 2 gets a basic salary of 50000 in office 1.
        await compensations.UpdateBaseSalariesAsync([new DtoForStaffBaseSalary { StaffId = 2, OfficeId = 1, BasicSalary = 50000 }]);
        var setup = new CYRODEX.Client.Services.HRM.SalarySetUpClient(api);
        // Two heads are set up with the account ids and type letters shown. Their staff values are
        // given on the next line.
        await setup.SubmitFundAllowAsync(new FundAllowDto { AccountId = 34, Name = "Dearness Allowance", Type = "A", IsActive = true });
        await setup.SubmitFundAllowAsync(new FundAllowDto { AccountId = 32, Name = "Provident Fund", Type = "F", IsActive = true });
        // The first head adds a flat 5000. The second has IsPc set, so its value of 10 is read as
        // a percentage: 10 percent of the 50000 basic is the 5000 checked on the pay slip.
        await setup.SubmitStaffFundAllowAsync([new FundAllowFormDto { StaffId = 2, AccountId = 34, AValue = 5000, Applicable = true },
            new FundAllowFormDto { StaffId = 2, AccountId = 32, AValue = 10, IsPc = true, Applicable = true }]);
        // Generates the same salary for two consecutive months with 30 working days each, so
        // year-to-date figures cover two payrolls.
        foreach (var month in new[] { "2083/07", "2083/08" })
            await compensations.GenerateSalaryAsync(new GenerateSalaryDto { YearMonth = month, WorkingDays = 30, OfficeId = 1 });
        // Records every call to the PDF function and answers it with an empty string. Its
        // Invocations supply the HTML checked at the end.
        var pdf = JSInterop.Setup<string>("htmlStringToPdf", _ => true);
        pdf.SetResult("");

        // As on a phone: the month list instead of the month grid, whose row selection needs a rendered grid.
        ScomsConfig.IsMobileDevice = true;
        try
        {
            var screen = Open(typeof(EmployeeCompensationComponent), new() { ["EmployeeId"] = 2, ["ShowStaticActions"] = true });
            // The screen first loads the year-to-date pay of salary main 1.
            screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /allevikhrm/api/1/Compensations/staffytdsalary?staffId=2&smId=1")));
            // Choosing salary main 2 must trigger a new year-to-date request for that month.
            await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<int, DtoForSalaryMain>>().Instance.SelectedValueChanged.InvokeAsync(2));
            screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /allevikhrm/api/1/Compensations/staffytdsalary?staffId=2&smId=2")));
            // Clicking the export button sends the slip's HTML to htmlStringToPdf.
            Click(screen, "Export to PDF");
        }
        finally { ScomsConfig.IsMobileDevice = false; }

        // Single fails unless the export called the PDF function exactly once. Its first argument
        // is the slip's HTML.
        var html = Assert.Single(pdf.Invocations).Arguments[0] as string;
        // Gross pay for the month is 50000 basic plus the 5000 allowance, which gives 55000.
        Assert.Matches(@"Gross Pay</td>\s*<td[^>]*>55000</td>", html);
        // Two months of 55000 gross give the year-to-date total of 110000.
        Assert.Matches(@"<td[^>]*>110000</td>", html);
        // The provident fund line is 10 percent of 50000, which is 5000.
        Assert.Matches(@"Provident Fund</td>\s*<td[^>]*>5000</td>", html);
    }

    /// <summary>Salary Configuration views a generated month: the staff paid in it, with a column per head.</summary>
    [Fact]
    public async Task SalaryConfigurationViewsAGeneratedMonthsPayroll()
    {
        await SignInAsAdminAsync();
        var compensations = new CYRODEX.Client.Services.HRM.CompensationsClient(Api.CreateClient());
        // Only staff 1 gets a basic salary here, at 30000.
        await compensations.UpdateBaseSalariesAsync([new DtoForStaffBaseSalary { StaffId = 1, OfficeId = 1, BasicSalary = 30000 }]);
        await compensations.GenerateSalaryAsync(new GenerateSalaryDto { YearMonth = "2083/08", WorkingDays = 30, OfficeId = 1 });
        var screen = Open(typeof(SalaryConfigurationComponent));
        // The generated month's label showing in the markup means the month list has loaded from
        // the API.
        screen.WaitForAssertion(() => Assert.Contains("2083 Mangsir", screen.Markup));

        Click(screen, "View Salary Summary");

        // The summary must list staff 1 by display name once it is opened.
        screen.WaitForAssertion(() => Assert.Contains("Tara Teacher", screen.Markup));
        // Only the basic salary head is set up, so the expected header spans a single column.
        Assert.Contains("<th colspan=\"1\">Basic Salary</th>", screen.Markup);
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>Leave Records' history shows a rejected request's status, as the approval saves it.</summary>
    [Fact]
    public async Task LeaveRecordsShowARejectedRequestsStatus()
    {
        await SignInAsAdminAsync();
        // The request is posted already marked Rejected, so the history shows the status exactly
        // as stored, with no approval step in between.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/LeaveRequest/submitleaverequest", new { requestId = Guid.NewGuid(), requesterId = 2, requester = RequesterType.Employee,
            requestStatus = LeaveStatus.Rejected, fromDate = "2083/08/29", toDate = "2083/09/01", reasons = "Trip" });
        var screen = Open(typeof(EmployeeLeaveRecordsComponent), new() { ["EmployeeId"] = 2 });
        // Waits for the checkbox that reveals the history.
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindComponents<ScomsCheckbox>()));

        // Ticks it by invoking CheckedChanged, as a click would.
        await screen.InvokeAsync(() => screen.FindComponent<ScomsCheckbox>().Instance.CheckedChanged.InvokeAsync(true));

        // The rejected status is expected as a red badge.
        screen.WaitForAssertion(() => Assert.Contains("<span class=\"badge bg-danger\">Rejected</span>", screen.Markup));
    }

    /// <summary>A staff member opened for editing has the address it was saved with chosen.</summary>
    [Fact]
    public async Task EmployeeFormOpensWithTheSavedAddress()
    {
        await SignInAsAdminAsync();
        // Saves staff 1 with zone, district and local body ids only, so the form has to build its
        // chosen address from these ids.
        await Api.CreateClient().PostAsJsonAsync("allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", new { staffId = 1, zoneId = 3, districtId = 27, vdcId = 1 });

        // Rendered directly with Id 1, which makes the form load that staff member for editing.
        var form = Render<EmployeeFormComponent>(p => p.Add(c => c.Id, 1).Add(c => c.DialogTitle, "Edit Staff"));

        // The ?. makes a form with no chosen address yield null, which fails against 1 rather than
        // throwing.
        form.WaitForAssertion(() => Assert.Equal(1, form.Instance.SelectedAddress?.VdcId));
    }

    [Fact]
    public async Task StaffEnrollmentReportOffersTheUsersOffices()
    {
        await SignInAsAdminAsync();
        // Links user 2 to office 1, so that office is the only one the report can offer.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/UserOffice/adduseroffice", new { scomsUserId = 2, officeId = 1, officeName = "Main Campus" });
        var screen = Open(typeof(StaffEnrollmentReportComponent));
        // The dropdown's DataSource must hold exactly the one linked office, by name.
        screen.WaitForAssertion(() => Assert.Equal(["Main Campus"], screen.FindComponent<ScomsDropdownList<short, DtoForUserOffice>>().Instance.DataSource.Select(o => o.OfficeName)));
    }

    [Fact]
    public async Task LeaveAppliedForMoreDaysThanTheBalanceIsFlagged()
    {
        await SignInAsAdminAsync();
        // Two days of sick leave (leave type 1) configured for the office's staff this year.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/LeaveConfigurations/submit", new { typeId = 1, leaveDays = 2, yearId = 1, officeId = 1 });
        var screen = Open(typeof(EmployeeLeaveRecordsComponent), new() { ["EmployeeId"] = 2 });
        // The leave type only shows once the applicable leaves load, so the row is awaited before
        // the button is pressed.
        screen.WaitForAssertion(() => Assert.Contains("Sick Leave", screen.Markup));

        // The first ScomsButton of the records screen opens the apply panel.
        screen.FindComponents<ScomsButton>()[0].Find("button").Click();
        // The date pickers open on the request's dates (today), not on the text of their names.
        Assert.All(screen.FindComponents<DatePickerComponent>(), d => Assert.Equal(NepDate.NepaliDate.Now.ToString(), d.Instance.SelectedDate));
        // Selects leave type 1, the one configured with two days above.
        await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<int, CYRODEX.Shared.HRM.Leave.DtoForApplicableLeaves>>().Instance.SelectedValueChanged.InvokeAsync(1));
        // From today to the day after tomorrow: three days against a balance of two.
        await screen.InvokeAsync(() => screen.FindComponents<DatePickerComponent>()[1].Instance.OnSelect.InvokeAsync(NepDate.NepaliDate.Now.AddDays(2).ToString()));
        screen.Find("textarea").Input("Fever");
        // The balance check runs on submit. The next assertions expect it to stop the request
        // before anything is saved.
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Submit").Click();

        // The exact message text, including "2days" written as one word, is what the toast must
        // show.
        screen.WaitForAssertion(() => Assert.Contains("You don't have enough leave balance. Your available leave balance is 2days.", Toasts.Errors));
        // The panel stays open with its button back on "Submit", and nothing was sent.
        screen.WaitForAssertion(() => Assert.Single(screen.FindAll("button"), b => b.TextContent.Trim() == "Submit"));
        // No success toast confirms that the refused request was not saved.
        Assert.Empty(Toasts.Successes);
    }

    [Fact]
    public async Task ApproverApprovesAPendingLeaveWithRemarks()
    {
        // Created here so the request can be read back by this id after approval.
        var requestId = Guid.NewGuid();
        await SignInAsAdminAsync();
        var today = NepDate.NepaliDate.Now;
        var api = Api.CreateClient();
        // Runs from the first day of the current month to today, so the dates are never in the
        // future.
        await api.PostAsJsonAsync("general/api/1/LeaveRequest/submitleaverequest", new { requestId, requesterName = "Tara Teacher", requesterId = 1,
            requestStatus = LeaveStatus.Pending, fromDate = new NepDate.NepaliDate(today.Year, today.Month, 1).ToString(), toDate = today.ToString() });
        var screen = Open(typeof(EmployeeLeaveApprovalComponent));
        screen.WaitForAssertion(() => Assert.Contains("Tara Teacher", screen.Markup));
        // A requester without a picture is shown by the initial.
        Assert.Equal("T", screen.FindComponent<ScomsPersona>().Instance.Initials);

        // Last picks the final button with that title in the list.
        screen.FindComponents<ScomsButton>().Last(b => b.Instance.Title == "Update Leave Status").Find("button").Click();
        // Sets the response to Approved through the radio group's callback.
        await screen.InvokeAsync(() => screen.FindComponent<ScomsRadioGroup<LeaveStatus>>().Instance.SelectedOptionChanged.InvokeAsync(LeaveStatus.Approved));
        screen.Find("textarea").Input("Enjoy");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Submit").Click();

        screen.WaitForAssertion(() => Assert.Contains("Leave response submitted successfully.", Toasts.Successes));
        var saved = await api.GetFromJsonAsync<CYRODEX.Shared.HRM.Leave.DtoForLeaveRequest>($"general/api/1/LeaveRequest/getleaverequest?requestId={requestId}");
        // The reviewer is stored as 2, which differs from the requester's id of 1.
        Assert.Equal((LeaveStatus.Approved, "Enjoy", 2), (saved!.RequestStatus, saved.ReviewedRemarks, saved.ReviewedBy));
    }

    [Fact]
    public async Task MonthlyAttendanceMarksEachDayByTheInitialOfItsStatus()
    {
        await SignInAsAdminAsync();
        // The current month number is cast to Months, and its name is what the report request
        // carries.
        var month = ((Months)NepDate.NepaliDate.Now.Month).ToString();
        // Asha's punch of the month's first day and her absence of its second.
        var api = Api.CreateClient();
        // The punch uses the current month of year 2083, the year the report shows.
        await api.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/punchin", new DtoForStaffAttendance
            { StaffId = 2, AttendDate = $"2083/{NepDate.NepaliDate.Now.Month:00}/01", OfficeIn = "04:15:00", OfficeOut = "11:15:00", Status = AttendanceStatusType.Present, OfficeId = 1, YearId = 1 });
        // An absence recorded with no office times, on the day after the punch.
        await api.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/absentrecord", new DtoForStaffAttendance
            { StaffId = 2, AttendDate = $"2083/{NepDate.NepaliDate.Now.Month:00}/02", Status = AttendanceStatusType.Absent, OfficeId = 1, YearId = 1 });

        // No extra parameters: the report uses the stored office and the current month.
        var screen = Open(typeof(EmployeesMonthlyAttendanceReportComponent));

        // An exact match, so month name, year and office must all be the ones expected.
        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s == $"GET /allevikhrm/api/1/StaffAttendance/monthlyattendance?month={month}&year=2083&officeId=1"));
        Assert.Empty(Toasts.Errors);
        // Single fails unless exactly one row names staff 2. Cells with a title are taken as day
        // cells, and only the first two days are checked.
        var days = screen.FindAll("tr").Single(r => r.TextContent.Contains("Asha Admin")).QuerySelectorAll("td[title]").Take(2);
        // Each day gives its title, its initial and its background color with the
        // "background-color:" prefix removed. A present day has no color and an absent day a light
        // red.
        Assert.Equal([("Present", "P", ""), ("Absent", "A", "#FFEBEB")],
            days.Select(d => (d.GetAttribute("title"), d.TextContent, d.GetAttribute("style")!.Replace("background-color:", "").Trim())));
    }

    [Fact]
    public async Task BirthdaysAreListedByMonthAndDayOfBirth()
    {
        await SignInAsAdminAsync();
        var api = Api.CreateClient();
        // The screen opens on today's birthdays: Asha's falls today, Tara's the day before.
        var (today, yesterday) = (NepDate.NepaliDate.Now.ToString()[4..], new NepDate.NepaliDate(DateTime.Today.AddDays(-1)).ToString()[4..]);
        await api.PostAsJsonAsync("allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", new { staffId = 1, firstName = "Tara", lastName = "Teacher", displayName = "Tara Teacher", officeId = 1, dob = "2045" + yesterday });
        // Staff 2's birthday falls today and staff 1's yesterday, each with a different birth
        // year.
        await api.PostAsJsonAsync("allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", new { staffId = 2, firstName = "Asha", lastName = "Admin", displayName = "Asha Admin", officeId = 1, dob = "2050" + today });

        var screen = Open(typeof(StaffBirthdayComponent));

        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /allevikhrm/api/1/EmployeeInfo/employeesbirthday?fromDate=")));
        Assert.Empty(Toasts.Errors);
        // The listing must show staff 2's full birth date.
        screen.WaitForAssertion(() => Assert.Contains("2050" + today, screen.Markup));
        // Yesterday's birthday must be left out, so only today's entries are listed.
        Assert.DoesNotContain("2045" + yesterday, screen.Markup);
    }

    /// <summary>Answers arriving off the renderer's thread, as on a device: the staff list follows the job status
    /// chosen and keeps it for the next visit.</summary>
    [Fact]
    public async Task EmployeesFollowTheJobStatusChosen()
    {
        await SignInAsAdminAsync();
        // Set before Open, so the screen's first loads already arrive the delayed way.
        AnswerLater = true;
        var screen = Open(typeof(EmployeesComponent), new() { ["ShowStaticActions"] = true, ["PageSize"] = 10 });
        screen.WaitForAssertion(() => Assert.Contains("Asha", screen.Markup));

        // Picks the Leave job status through the filter dropdown.
        await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<int, string>>().Instance.SelectedValueChanged.InvokeAsync((int)JobStatus.Leave));

        // Checked right after the callback completes, so the filtered request must have been sent
        // by then.
        Assert.Contains("GET /allevikhrm/api/1/EmployeeInfo/employeeinfoes?officeId=1&statusId=2", Sent);
        // StaffGridStateHandler is resolved from the same container. Its filter must hold the
        // chosen status for the next visit to the screen.
        Assert.Equal(JobStatus.Leave, Services.GetRequiredService<StaffGridStateHandler>().StaffGridFilter.JobStatus);
    }

    /// <summary>A staff member found by mobile number is edited in the form and saved; the form closes, with the
    /// API's answers arriving off the renderer's thread.</summary>
    [Fact]
    public async Task StaffFoundByMobileNumberIsSavedFromTheForm()
    {
        await SignInAsAdminAsync();
        // Staff 1 is saved with a full record, including mobile number 9800000002 that the form
        // searches for below.
        await Api.CreateClient().PostAsJsonAsync("allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", new
        {
            staffId = 1, firstName = "Tara", lastName = "Teacher", fFirstName = "Hari", fLastName = "Teacher", maritalStatus = 1, gender = 2,
            bloodGroup = "A+", dob = "2045/05/12", citizenshipNo = "12-34", cDistrictId = 1, wardNo = "3",
            mobileNo = "9800000002", email = "teacher@allevik.test", joinDate = "2075/01/01", departmentId = 1, positionId = 1, officeId = 1,
            selOffice = 1, groupId = 1, statusId = 1,
        });
        // Set before Open, so every answer of this test arrives off the renderer's thread.
        AnswerLater = true;
        var screen = Open(typeof(EmployeesComponent), new() { ["ShowStaticActions"] = true, ["PageSize"] = 10 });
        screen.WaitForAssertion(() => Assert.Contains("Asha", screen.Markup));
        // Opens the form from the list.
        Click(screen, "Add Staff");
        // WaitForComponent waits until the mask box renders and returns its instance.
        var phone = screen.WaitForComponent<ScomsMaskTextBox>().Instance;
        // The value, the input and then Enter are raised in this order, so the Enter press sees a
        // number that is already entered.
        await screen.InvokeAsync(() => phone.ValueChanged.InvokeAsync("9800000002"));
        await screen.InvokeAsync(() => phone.OnInput.InvokeAsync("9800000002"));
        await screen.InvokeAsync(() => phone.OnKeyDown.InvokeAsync(new KeyboardEventArgs { Key = "Enter" }));

        // Finding staff 1 by that number loads it into the form being shown.
        screen.WaitForAssertion(() => Assert.Equal(1, screen.FindComponent<EmployeeFormComponent>().Instance.EmployeeInfo.StaffId));
        // Waits until a button with that exact text is enabled, then clicks the first one. A step
        // whose button never enables fails at the wait.
        void Press(string step)
        {
            screen.WaitForAssertion(() => Assert.Contains(screen.FindAll("button"), b => b.TextContent.Trim() == step && !b.HasAttribute("disabled")));
            screen.FindAll("button").First(b => b.TextContent.Trim() == step).Click();
        }
        // Moves to the next step of the form.
        Press("Next");
        // The address as picked from the address search (the stand-in keeps no address list).
        var address = screen.WaitForComponent<ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>().Instance;
        // Sets the address through the autocomplete's callback, as a pick from its list would.
        await screen.InvokeAsync(() => address.SelectedValueChanged.InvokeAsync(new() { ZoneId = 3, DistrictId = 27, VdcId = 1, Address = "Kathmandu" }));
        Press("Next");
        // Save is the final step.
        Press("Save");

        screen.WaitForAssertion(() => Assert.Contains("Staff Saved Successfully", Toasts.Successes));
        // The form must close after a successful save.
        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<EmployeeFormComponent>()));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>A role added on the staff profile closes its dialog and the roles are read again, with the API's
    /// answers arriving off the renderer's thread.</summary>
    [Fact]
    public async Task RoleAddedToAStaffMemberClosesItsDialog()
    {
        await SignInAsAdminAsync();
        // Authorizes the user with the "Orgn Admin" role for the screen's AuthorizeView.
        AddAuthorization().SetAuthorized("admin").SetRoles("Orgn Admin");
        // Tara's user, registered with her mobile number as the Users screen registers users.
        await Api.CreateClient().PostAsJsonAsync("authorization/api/1/userregister/register", new { userName = "9800000002", password = "Tara@1234" });
        // Adds the "Add Role" action to this test's permissions. The constructor rebuilds the list
        // for every test, so other tests never see it.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(new DtoForActions { Title = "Add Role", Function = "ShowAddEmployeeRoleForm" });
        AnswerLater = true;
        var screen = Open(typeof(EmployeeRoleComponent), new() { ["EmployeeId"] = 1 });
        // The button only appears once the configured actions have loaded.
        screen.WaitForAssertion(() => Assert.Contains(screen.FindComponents<ScomsButton>(), b => b.Instance.Title == "Add Role"));

        Click(screen, "Add Role");
        // The role dropdown shows once the entry dialog opens.
        var roles = screen.WaitForComponent<ScomsDropdownList<RolesOfUser, string>>().Instance;
        // Picks the Teacher role through the dropdown's callback.
        await screen.InvokeAsync(() => roles.SelectedValueChanged.InvokeAsync(RolesOfUser.Teacher));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        // Two role requests are expected: the first load and the reload after the add.
        screen.WaitForAssertion(() => Assert.Equal(2, Sent.Count(s => s.StartsWith("GET /authorization/api/1/Account/scomsuserroles?scomsStaffId=1"))));
        // The entry dialog must close.
        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<EmployeeRoleEntryComponent>()));
        // Exactly one success toast and no error.
        Assert.Equal(["Role Added Successfully"], Toasts.Successes);
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>Class Teacher Setup: + offers the office's classes with the chosen class's sections, and the teacher
    /// assigned is saved and listed.</summary>
    [Fact]
    public async Task ClassTeacherIsAssignedToASectionOfTheChosenClass()
    {
        await SignInAsAdminAsync();
        // Adds an "Add" action bound to OnAddBtnClickedAsync to this test's permissions list.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(new DtoForActions { Title = "Add", Function = "OnAddBtnClickedAsync" });
        AnswerLater = true;
        var screen = Open(typeof(ClassTeacherSetupComponent));
        // The row of class "One" confirms the assignments have loaded.
        screen.WaitForAssertion(() => Assert.Contains("<td>One</td>", screen.Markup));

        Click(screen, "Add");
        // The teacher dropdown is looked up once the entry panel opens.
        var teachers = screen.WaitForComponent<ScomsDropdownList<short, DtoForEmployeeDashboard>>().Instance;
        // Its list arrives after the panel opens, so the selection waits for it.
        screen.WaitForAssertion(() => Assert.NotNull(teachers.DataSource));
        // Choosing class 2 must narrow the sections to that class's sections.
        await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>().Instance.SelectedValueChanged.InvokeAsync(2));
        // Only section 2 belongs to class 2, checked right after the class is chosen.
        Assert.Equal([(short)2], screen.FindComponent<ScomsDropdownList<short, DtoForStudentSection>>().Instance.DataSource.Select(s => s.SectionID));
        // No teacher chosen yet: nothing to save.
        screen.WaitForAssertion(() => Assert.True(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Save").HasAttribute("disabled")));
        // Chooses teacher 2, which enables Save.
        await screen.InvokeAsync(() => teachers.SelectedValueChanged.InvokeAsync(2));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        screen.WaitForAssertion(() => Assert.Contains("Teacher assigned successfully", Toasts.Successes));
        Assert.Empty(Toasts.Errors);
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForClassTeacherInfo>>("allevikhrm/api/1/Assignment/teacherassignments?yearid=1&staffid=2");
        // Read back from the API: staff 2 must be assigned to class 2, section 2.
        Assert.Contains(saved!, a => (a.StaffId, a.ClassId, a.SectionId) == (2, 2, 2));
    }

    /// <summary>The calendar's next arrow shows the office's holidays of the month it turns to.</summary>
    [Fact]
    public async Task CalendarTurnedToTheNextMonthShowsThatMonthsHolidays()
    {
        await SignInAsAdminAsync();
        // The month after the current one, the month the calendar's next arrow turns to.
        var next = NepDate.NepaliDate.Now.AddMonths(1);
        var holiday = new NepDate.NepaliDate(next.Year, next.Month, 10);
        // If the 10th falls on a Saturday, the holiday moves to the 11th, so the holiday never
        // falls on a Saturday.
        if (holiday.DayOfWeek == DayOfWeek.Saturday) holiday = new NepDate.NepaliDate(next.Year, next.Month, 11);
        // IsClosed marks the event as a day off for office 1.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/OfficeCalendar/submitevent",
            new DtoForOfficeCalender { DateVS = holiday.ToString(), MonthId = holiday.Month, IsClosed = true, EventName = "School Day Off", OfficeId = 1 });
        // StaffId is passed as a string, the type EmployeeCalendar declares.
        var screen = Open(typeof(EmployeeCalendar), new() { ["StaffId"] = "2", ["ShowStaticActionsOnly"] = true });
        // Waits until the day cells of the current month have rendered.
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindAll("section.grid-container h6")));

        // Clicks the last ScomsButton carrying the "calendar-btn" class, which the test uses as
        // the next arrow.
        screen.FindComponents<ScomsButton>().Where(b => b.Instance.ButtonClass.Contains("calendar-btn")).Last().Find("button").Click();

        // Exactly one cell must show the holiday's day number, and its class must be
        // "holidayCircle".
        screen.WaitForAssertion(() => Assert.Equal("holidayCircle", screen.FindAll("section.grid-container h6").Single(h => h.TextContent == $"{holiday.Day}").ClassName));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>A leave request the server refuses keeps its panel open with Submit ready for another try.</summary>
    [Fact]
    public async Task LeaveRequestRefusedOnceIsSubmittedAgainFromItsPanel()
    {
        await SignInAsAdminAsync();
        // Registered after the constructor's registration for the same interface, so this later
        // one is the one resolved. The screen's client then goes through RefusesFirstLeaveRequest
        // before reaching the API.
        Services.AddScoped<IHttpClientHelper>(_ => new StandInClients(Api.CreateDefaultClient(new RefusesFirstLeaveRequest())));
        var screen = Open(typeof(EmployeeLeaveRequestComponent), new() { ["EmployeeId"] = 2 });
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindComponents<ScomsButton>()));
        // "Request Leave" is the constructor's action title for OnAddBtnClickedAsync.
        Click(screen, "Request Leave");
        var leaveTypes = screen.WaitForComponent<ScomsDropdownList<int, CYRODEX.Shared.HRM.Leave.DtoForLeaveType>>().Instance;
        // Picks leave type 1. The dates keep their defaults.
        await screen.InvokeAsync(() => leaveTypes.SelectedValueChanged.InvokeAsync(1));
        screen.Find("textarea").Input("Family function");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Submit").Click();
        // The refusal's message must be the only error toast.
        screen.WaitForAssertion(() => Assert.Equal(["The dates overlap an earlier request."], Toasts.Errors));

        // After the refusal, Submit must be enabled again so the request can be sent once more.
        screen.WaitForAssertion(() => Assert.False(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Submit").HasAttribute("disabled")));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Submit").Click();

        screen.WaitForAssertion(() => Assert.Contains("Leave request submitted successfully.", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.HRM.Leave.DtoForLeaveRequest>>("general/api/1/LeaveRequest/getleaverequests");
        // Only the second submit reaches the API, so exactly one request is stored for requester
        // 2.
        Assert.Single(saved!, r => r.RequesterId == 2);
    }

    /// <summary>The server's refusal of the first leave request sent; later ones reach the stand-in.</summary>
    private sealed class RefusesFirstLeaveRequest : DelegatingHandler
    {
        /// <summary>
        /// Starts false. After the first matching request is refused it stays true, so every later
        /// request passes through. Each handler instance refuses once.
        /// </summary>
        private bool refused;
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Any request whose path does not end in "/submitleaverequest" is passed on to the
            // next handler from the start.
            if (refused || !request.RequestUri!.AbsolutePath.EndsWith("/submitleaverequest")) return base.SendAsync(request, cancellationToken);
            refused = true;
            // The refusal is an HTTP 200 whose body carries IsSuccess false and a message. The
            // screen must read the body, not the status code, to see the failure.
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = JsonContent.Create(new { IsSuccess = false, Message = "The dates overlap an earlier request." }) });
        }
    }

    /// <summary>A staff document is added from its panel: the file picked is uploaded and the document keeps its address.</summary>
    [Fact]
    public async Task StaffDocumentAddedKeepsTheAddressOfItsUploadedFile()
    {
        await SignInAsAdminAsync();
        // Loads the documents of staff 2.
        var screen = Open(typeof(EmployeeDocumentsComponent), new() { ["EmployeeId"] = 2 });
        // The add button carries the one action title configured in the constructor, "Request
        // Leave", bound to OnAddBtnClickedAsync.
        Click(screen, "Request Leave");
        // The upload runs inside WaitForAssertion, so it is retried until the panel's InputFile
        // has rendered.
        screen.WaitForAssertion(() => screen.FindComponent<Microsoft.AspNetCore.Components.Forms.InputFile>().UploadFiles(InputFileContent.CreateFromText("png", "letter.png", contentType: "image/png")));
        // The upload's own toast must appear before the description is entered and the document
        // saved.
        screen.WaitForAssertion(() => Assert.Contains("Document uploaded successfully!", Toasts.Successes));
        screen.Find("textarea").Input("Appointment letter");
        // Adding the document is a separate step from uploading the file.
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        screen.WaitForAssertion(() => Assert.Contains("Document saved successfully!", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.HRM.Staff.DtoForStaffDocument>>("allevikhrm/api/1/Documents/staffdocuments?staffId=2");
        // Single fails unless exactly one document is stored for staff 2. Its address must end in
        // the uploaded file's name.
        Assert.EndsWith("/letter.png", Assert.Single(saved!).DocUrl);
    }

    /// <summary>A document's edit the server refuses keeps its panel open with the new description and Update ready.</summary>
    [Fact]
    public async Task DocumentEditRefusedOnceIsUpdatedAgainFromItsPanel()
    {
        await SignInAsAdminAsync();
        // Seeds one document for staff 2 to edit.
        await Api.CreateClient().PostAsJsonAsync("allevikhrm/api/1/Documents/adddocument",
            new CYRODEX.Shared.HRM.Staff.DtoForStaffDocument { StaffId = 2, SaveDate = "2083/08/01", DocUrl = "/files/letter.png", Description = "Appointment letter" });
        // Registers an HttpClient that goes through RefusesFirstDocumentUpdate. StandInClients,
        // registered in the constructor, resolves HttpClient from the container, so the screen's
        // requests take this client too.
        Services.AddScoped(_ => Api.CreateDefaultClient(new RefusesFirstDocumentUpdate()));
        var screen = Open(typeof(EmployeeDocumentsComponent), new() { ["EmployeeId"] = 2 });
        // Clicks the parent of the edit icon once it renders.
        screen.WaitForAssertion(() => screen.Find("i.fa-edit").ParentElement!.Click());
        screen.WaitForAssertion(() => screen.Find("textarea").Input("Appointment letter, signed"));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();
        // The refusal's message must be the only error.
        screen.WaitForAssertion(() => Assert.Equal(["The document is locked."], Toasts.Errors));

        // Update must be enabled again after the refusal.
        screen.WaitForAssertion(() => Assert.False(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").HasAttribute("disabled")));
        // The edited text must survive the refusal.
        Assert.Equal("Appointment letter, signed", screen.Find("textarea").GetAttribute("value"));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();

        screen.WaitForAssertion(() => Assert.Contains("Document saved successfully!", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.HRM.Staff.DtoForStaffDocument>>("allevikhrm/api/1/Documents/staffdocuments?staffId=2");
        // The single stored document carries the new description, sent by the second update.
        Assert.Equal("Appointment letter, signed", Assert.Single(saved!).Description);
    }

    /// <summary>The server's refusal of the first document update sent; later ones reach the stand-in.</summary>
    private sealed class RefusesFirstDocumentUpdate : DelegatingHandler
    {
        private bool refused;
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Passes through every request once one update has been refused, and any request whose
            // path does not end in "/updatedocument".
            if (refused || !request.RequestUri!.AbsolutePath.EndsWith("/updatedocument")) return base.SendAsync(request, cancellationToken);
            refused = true;
            // The refusal is an HTTP 200 carrying IsSuccess false and a message, in the same shape
            // as the leave request refusal.
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = JsonContent.Create(new { IsSuccess = false, Message = "The document is locked." }) });
        }
    }

    /// <summary>Class Teacher Setup: an assignment opened, changed and cancelled opens again as it was saved.</summary>
    [Fact]
    public async Task ClassTeacherAssignmentChangedAndCancelledOpensAgainAsSaved()
    {
        await SignInAsAdminAsync();
        var screen = Open(typeof(ClassTeacherSetupComponent));
        // The assignment of class "One" is listed.
        screen.WaitForAssertion(() => Assert.Contains("<td>One</td>", screen.Markup));
        // Opens the listed assignment for editing.
        screen.Find("i.fa-pen-to-square").Click();
        var classes = screen.WaitForComponent<ScomsDropdownList<short, DtoForStudentClasses>>();
        // The assignment opens with class 1 chosen.
        Assert.Equal((short)1, classes.Instance.SelectedValue);

        // Class 2 is picked, then the edit is cancelled.
        await screen.InvokeAsync(() => classes.Instance.SelectedValueChanged.InvokeAsync(2));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();
        // Cancel must close the panel before it is opened again.
        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<ScomsDropdownList<short, DtoForStudentClasses>>()));
        screen.Find("i.fa-pen-to-square").Click();

        // Reopened, the panel must show the saved class 1 again, not the class 2 picked before
        // cancelling.
        screen.WaitForAssertion(() => Assert.Equal((short)1, screen.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>().Instance.SelectedValue));
        Assert.Empty(Toasts.Errors);
        // Cancelling must send nothing.
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST"));
    }

    /// <summary>GPS Tracker left while tracking and opened again to track: the bus's position is read and sent once every 15 seconds, not once per screen opened.</summary>
    [Fact]
    public async Task GpsTrackerOpenedAgainWhileTrackingSendsEachPositionOnce()
    {
        await SignInAsAdminAsync();
        // A bus route for staff 2 in office 1, so the route list has an entry to choose.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/BusRoute/submitbusroute", new DtoForBusRoute { RouteName = "Route 1", OfficeName = "Main Campus", OfficeId = 1, StaffId = 2 });
        // Counts the location reads of each visit: index 0 for the first screen and index 1 for
        // the one opened again.
        var fixes = new int[2];
        // Opens the tracker, picks route 1 and presses Start. It returns once the number of
        // location posts reaches visit + 1.
        async Task<IRenderedComponent<DynamicComponent>> TrackAsync(int visit)
        {
            // GetCurrentLocation replaces the device position lookup. Every call bumps the counter
            // of the visit that opened the screen and returns the same coordinates.
            var screen = Open(typeof(EmployeeGpsLocationComponent), new() { ["StaffId"] = 2, ["GetCurrentLocation"] = (Func<Task<Allevik.Scoms.Shared.Dtos.GeolocationPosition>>)(() =>
            {
                fixes[visit]++;
                return Task.FromResult(new Allevik.Scoms.Shared.Dtos.GeolocationPosition { Coordinates = new() { Latitude = 27.7, Longitude = 85.3 } });
            }) });
            var routes = screen.WaitForComponent<ScomsDropdownList<int, DtoForBusRoute>>();
            screen.WaitForAssertion(() => Assert.NotEmpty(routes.Instance.DataSource));
            // Picks route 1 through the dropdown's callback.
            await screen.InvokeAsync(() => routes.Instance.SelectedValueChanged.InvokeAsync(1));
            screen.FindAll("button").Single(b => b.TextContent.Trim() == "Start").Click();
            // Waits for this visit's first location post: one in total after visit 0 and two after
            // visit 1.
            screen.WaitForAssertion(() => Assert.Equal(visit + 1, Sent.Count(s => s.StartsWith("POST /bustracker/api/1/BusTracker/submitlocation"))));
            return screen;
        }

        await TrackAsync(0);
        // Disposes the first screen while it is still tracking.
        await DisposeComponentsAsync();
        var again = await TrackAsync(1);
        // Past the next position of each: the screen left sends none of its own once the one opened again tracks.
        await Task.Delay(TimeSpan.FromSeconds(17));
        // Stops tracking on the screen opened again.
        again.FindAll("button").Single(b => b.TextContent.Trim() == "Stop").Click();

        // The first screen read the position once, at Start. The one opened again read it twice:
        // at Start and once more after 15 seconds within the 17-second wait.
        Assert.Equal([1, 2], fixes);
        // Three posts in all, one per position read, with none from the disposed screen.
        Assert.Equal(3, Sent.Count(s => s.StartsWith("POST /bustracker/api/1/BusTracker/submitlocation")));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>Clicks the screen's button of that title.</summary>
    private static void Click(IRenderedComponent<IComponent> screen, string title) =>
        screen.FindComponents<ScomsButton>().First(b => b.Instance.Title == title).Find("button").Click();

    /// <summary>The stand-in's seed has no class levels: one level of the office's type, the rest from the API.</summary>
    public class WithOneLevel : System.Reflection.DispatchProxy
    {
        /// <summary>
        /// The real service that receives every call except GetLevelsAsync. Over sets it right
        /// after the proxy is created.
        /// </summary>
        private IMasterDataService inner = default!;
        /// <summary>
        /// DispatchProxy.Create builds the proxy type itself, so the inner service is set after
        /// creation through a cast back to WithOneLevel.
        /// </summary>
        public static IMasterDataService Over(IMasterDataService inner)
        {
            var proxy = Create<IMasterDataService, WithOneLevel>();
            ((WithOneLevel)(object)proxy).inner = inner;
            return proxy;
        }
        /// <summary>
        /// Any method named GetLevelsAsync gets one School level without calling the inner service,
        /// whatever its arguments. Every other call is invoked on inner by reflection with the same
        /// arguments.
        /// </summary>
        protected override object? Invoke(System.Reflection.MethodInfo? method, object?[]? args) =>
            method!.Name == nameof(IMasterDataService.GetLevelsAsync)
                ? Task.FromResult(new List<DtoForLevels> { new() { LevelId = 1, LevelName = "Primary", TypeId = AcademicOfficeType.School } })
                : method.Invoke(inner, args);
    }

    [Fact]
    public async Task MonthlyAttendanceReportShowsEachStaffsDaysWithTheirPunches()
    {
        await SignInAsAdminAsync();
        // The report opens on this Nepali month of the user's year (2083).
        var day = $"2083/{NepDate.NepaliDate.Now.Month:00}/05";
        await Api.CreateClient().PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/punchin",
            new DtoForStaffAttendance { StaffId = 1, AttendDate = day, OfficeIn = "03:15:00", Status = AttendanceStatusType.Present, OfficeId = 1, YearId = 1 });

        // Opened without extra parameters: the office and month come from the stored values.
        var screen = Open(typeof(EmployeesMonthlyAttendanceReportComponent));

        // Reaches into the report component to check its data as well as its markup.
        var report = screen.FindComponent<EmployeesMonthlyAttendanceReportComponent>();
        // The report data is loaded asynchronously, so it is awaited until it is not null.
        screen.WaitForAssertion(() => Assert.NotNull(report.Instance.MonthlyAttendanceReport));
        Assert.Empty(Toasts.Errors);
        var staff = report.Instance.MonthlyAttendanceReport!.AttendanceReport.Attendances;
        // Three staff in this order: staff 1's row is first.
        Assert.Equal(["Tara Teacher", "Asha Admin", "Dipak Driver"], staff.Select(a => a.FullName));
        var days = report.Instance.MonthlyAttendanceReport.AttendanceReport.Date;
        // The punched day is looked up by its position in the report's date list. Staff 1 is
        // Present on that day and has one present day in the month.
        Assert.Equal(("Present", 1), (staff[0].AttendanceStatus[days.IndexOf(day)].Status, staff[0].PresentDays));
        // The punch's in time must be filled.
        Assert.NotEmpty(staff[0].AttendanceStatus[days.IndexOf(day)].InTime);
        // Staff 2 has no punch in this test, so zero present days.
        Assert.Equal(0, staff[1].PresentDays);
        // The rendered total must show the single present day.
        screen.WaitForAssertion(() => Assert.Contains("Total Presents: <strong>1</strong>", screen.Markup));
    }

    /// <summary>
    /// Answers IHttpClientHelper with the one HttpClient it was built with.
    /// </summary>
    private sealed class StandInClients(HttpClient client) : IHttpClientHelper
    {
        /// <summary>
        /// Returns the same client for every Apis value, so the requests of every API area go
        /// through one client and its handlers.
        /// </summary>
        public Task<HttpClient> GetHttpClient(Allevik.Scoms.Shared.Enums.Apis apis) => Task.FromResult(client);
    }
}
