/*
 * Opens the student report and bulk edit screens as the admin's HR staff profile menu does, and
 * checks that they show what was saved earlier through the same endpoints other screens use.
 * OpenAsync signs in, stores the office and year, loads the user's real permission tree into
 * ScomsConfig, and adds any extra actions to the screen's submenu. It then renders the component
 * named in the menu with only the parameters that component declares. Tests then read the rendered
 * table, the component instance, or the calls recorded by JSInterop. serverSidePagination is read
 * inside OpenAsync, so it must be set before the screen opens.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The students' reports and bulk edits, opened from the admin's staff menu, showing what other screens saved.</summary>
public class StudentReportsJobTests : SignedInScreenTest
{
    public StudentReportsJobTests()
    {
        // The screens get MasterDataService as their master data service in this class, rather
        // than a RecordingStub.
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.StudentStatusList ??= new() { ["C"] = "Current" };
        ScomsConfig.DevTenantId ??= Guid.NewGuid().ToString();
        // Office 1 and year 1 are set on the static config, and OpenAsync stores the same values.
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
    }

    /// <summary>Handed to the screens that page on the server (the certificates) when set.</summary>
    private bool serverSidePagination;

    /// <summary>The screen the staff menu names by its key, with the parameters the menu hands it (and the actions given).</summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenAsync(string key, params DtoForActions[] actions)
    {
        await SignInAsync("admin", "Admin@123");
        // The office, year and office details stored here all name office 1 and year 1, matching
        // the constructor and the seeded data.
        Store("officeId", (short)1);
        Store("userYear", (short)1);
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, vOfficeID = 1, IOfficeID = 1, TypeId = (CYRODEX.Shared.Enum.AcademicOfficeType)1 });
        // Permissions are fetched for the signed-in user's UserId and OrgnId from Login, with an
        // empty product id. The menu tree is therefore the one the API grants the admin.
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        // The submenu id is found from the hr application's staffProfile menu by the screen's key,
        // such as attendanceReport.
        var subMenuId = MenuService.GetSubMenuIdFromKey("hr", "staffProfile", key);
        // Extra actions are added to that submenu before rendering. GetSubMenu is called twice and
        // assumed to return the same submenu both times.
        MenuService.GetSubMenu("/hr", "/staffprofile", subMenuId)!.Actions.AddRange(actions);
        var component = MenuService.GetSubMenu("/hr", "/staffprofile", subMenuId)!.Components[0];
        // The submenu's first component names a namespace and a class, which are joined as
        // Type.ComponentName. GetType is called with true, so it throws if the name does not
        // resolve in the assembly that holds Relations.
        var type = typeof(Allevik.Scoms.Students.Components.Setup.Relations).Assembly.GetType($"{component.Type}.{component.ComponentName}", true)!;
        // Only the candidates the type declares with ParameterAttribute are kept, because
        // DynamicComponent throws on parameters a component lacks. For example, a report with no
        // EmployeeId parameter is never given EmployeeId = 1.
        var parameters = new Dictionary<string, object> { ["ApplicationUrl"] = "hr", ["MenuUrl"] = "staffprofile", ["ShowStaticActionsOnly"] = true, ["SubMenuId"] = subMenuId, ["EmployeeId"] = 1,
                ["EnableServerSidePagination"] = serverSidePagination }
            .Where(p => type.GetProperty(p.Key)?.IsDefined(typeof(ParameterAttribute), true) == true).ToDictionary(p => p.Key, p => p.Value);
        AnswerLater = true;
        return Render<DynamicComponent>(p => p.Add(x => x.Type, type).Add(x => x.Parameters, parameters));
    }

    /// <summary>Sita punched in today, as the teacher's attendance screen sends the day's list of class One A.</summary>
    private async Task MarkSitaPresentAsync()
    {
        var client = Api.CreateClient();
        // Fetches today's list for class 1, section 1, group 1, office 1 and year 1, dated with
        // NepDate's current Nepali date.
        var day = await client.GetFromJsonAsync<List<DtoForAttendance>>(
            $"scomsinfo/api/1/Attendance/dailyattendance?classId=1&date={NepDate.NepaliDate.Now}&yearId=1&officeId=1&groupId=1&sectionId=1");
        // Every row in the list gets an in time of 08:00:00, which the report shows as 8:00.
        day!.ForEach(a => a.InTime = "08:00:00");
        await client.PostAsJsonAsync("scomsinfo/api/1/Attendance/studentsin", day);
    }

    [Fact]
    public async Task AttendanceReportShowsTheStudentTheTeacherMarkedPresent()
    {
        await MarkSitaPresentAsync();

        // Opened after the punch, so the report's first load already holds it.
        var cut = await OpenAsync("attendanceReport");

        // Her row holds the time she came in and no absent's tint.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tr"), r => r.TextContent.Contains("Sita Parent") && r.TextContent.Contains("8:00") && !r.OuterHtml.Contains("#FFEBEB")));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task MonthlyAttendanceShowsTheStudentsPresentDay()
    {
        await MarkSitaPresentAsync();

        var cut = await OpenAsync("monthlyAttendance");

        // Today's column marks her present, and the month counts one present day.
        cut.WaitForAssertion(() => Assert.Equal("P", cut.Find("tr:has(td) td[title=Present]").TextContent));
        var row = cut.Find("tr:has(td[title=Present])");
        Assert.Contains("Sita Parent", row.TextContent);
        // The day header is found by position: the Present cell's index in her row selects the th
        // at the same index, which must read today's day padded to two digits, such as 05.
        Assert.Equal($"{NepDate.NepaliDate.Now.Day:00}", cut.FindAll("th")[row.Children.ToList().IndexOf(row.QuerySelector("td[title=Present]")!)].TextContent);
        // ^2 is the second to last cell of her row, which holds the month's count of present days:
        // 1 after the single punch.
        Assert.Equal("1", row.Children[^2].TextContent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task BusStopRatesListEachStopAndKeepTheRateSaved()
    {
        // One stop saved through the API gives the rates table exactly one row.
        await Api.CreateClient().PostAsJsonAsync("general/api/1/BusStop/submitbusstop", new DtoForBusStop { BusStopName = "Chabahil" });
        var cut = await OpenAsync("busStopRates");
        cut.WaitForAssertion(() => Assert.Contains("Chabahil", cut.Find("tbody tr").TextContent));
        // No rate kept yet: the menu's Copy may fetch another year's.
        Assert.False(cut.Find("button:has(i.fa-copy)").HasAttribute("disabled"));

        // Change on the number input records 1200 as a finished edit of the stop's rate.
        cut.Find("tbody tr input[type=number]").Change(1200);
        cut.Find("button:has(i.fa-floppy-disk)").Click();
        // Saving asks for confirmation. Yes is clicked once the dialog has rendered.
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Yes").Click());

        cut.WaitForAssertion(() => Assert.Contains("Bus stop rates updated successfully.", Toasts.Successes));
        // Rates are read back for year 1 and office 1. Single with a predicate requires exactly
        // one Chabahil row, holding 1200.
        var rates = await Api.CreateClient().GetFromJsonAsync<List<DtoForFeeRate>>("scomsbilling/api/1/Rate/getbusstopsrate?yearId=1&officeId=1");
        Assert.Equal(1200, Assert.Single(rates!, r => r.AccountName == "Chabahil").Rate);
        // After saving, the table reloads and the input must show the stored rate.
        cut.WaitForAssertion(() => Assert.Equal("1200", cut.Find("tbody tr input[type=number]").GetAttribute("value")));
        // The year's rates are kept: a copy may no longer overwrite them.
        cut.WaitForAssertion(() => Assert.True(cut.Find("button:has(i.fa-copy)").HasAttribute("disabled")));
    }

    [Fact]
    public async Task BirthdaysListTheStudentsBornInTheDaysPicked()
    {
        var cut = await OpenAsync("birthdays");
        // The range picker's OnDateRangeChanged is raised directly, as picking a range would raise
        // it.
        var picker = cut.FindComponent<Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRangePicker>();
        // Today's list loads first; a range picked before it lands would be overwritten by it.
        cut.WaitForAssertion(() => Assert.NotNull(cut.FindComponent<Allevik.Scoms.Students.Components.Print.StudentsBirthday>().Instance.StudentsBirthdayList));

        // Sita was born on 2070/05/12.
        await cut.InvokeAsync(() => picker.Instance.OnDateRangeChanged.InvokeAsync(new() { FromDate = "2083/05/10", ToDate = "2083/05/15" }));

        // The first range covers her birth day and month, so her row shows, with her birth date.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tbody tr"), r => r.TextContent.Contains("Sita") && r.TextContent.Contains("2070/05/12")));
        // A range clear of her birth day must leave her out, showing the list is replaced on each
        // change, not added to.
        await cut.InvokeAsync(() => picker.Instance.OnDateRangeChanged.InvokeAsync(new() { FromDate = "2083/06/01", ToDate = "2083/06/15" }));
        cut.WaitForAssertion(() => Assert.DoesNotContain("Sita", cut.Find("tbody").TextContent));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task EnrolmentReportCountsTheClassesStudents()
    {
        var cut = await OpenAsync("enrolmentReport");

        // The first body row holds the level, the class and the count: one student in class One of
        // Primary.
        cut.WaitForAssertion(() => Assert.Equal(["Primary", "One", "1"], cut.Find("tbody tr").Children.Select(td => td.TextContent)));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task CertificatesPickTheStudentFromTheClassesStudentsWithTheirParents()
    {
        var cut = await OpenAsync("certificates");
        // The search is clicked once the button exists, and it lists the class's students.
        cut.WaitForAssertion(() => cut.Find("button:has(i.fa-search)").Click());

        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tbody tr"), r => r.TextContent.Contains("Sita Parent")));
        // The row click runs inside the renderer's dispatcher because it changes the screen's
        // state.
        await cut.InvokeAsync(() => cut.FindAll("tbody tr").First(r => r.TextContent.Contains("Sita Parent")).Click());

        // The certificate form opens for her, with her class.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("h6"), h => h.TextContent == "Generate Certificate for Sita Parent"));
        // The Passed Class input is filled from the student's class, One.
        cut.WaitForAssertion(() => Assert.Equal("One", cut.Find("input[placeholder='Passed Class']").GetAttribute("value")));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ACertificateGeneratedIsListedOnOpeningWithItsStudentsParentsNamesAndAddress()
    {
        // Sita's Character Certificate (template 13), saved with the address the form made of a parent without area names.
        await new CYRODEX.Client.Services.Students.CertificateClient(Api.CreateClient()).GenerateCertificateAsync(
            new DtoForCertificateDash { Type = 13, StudentId = 1, OfficeId = 1, IssuedDate = NepDate.NepaliDate.Now.ToString(), Address = "-10" });

        var cut = await OpenAsync("certificates");

        // The listed row must show Sita Parent and Pawan Parent together.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tbody tr"), r => r.TextContent.Contains("Sita Parent") && r.TextContent.Contains("Pawan Parent")));
        // Exactly one certificate is listed, the one seeded above.
        var certificate = Assert.Single(cut.FindComponent<Allevik.Scoms.Students.Components.Print.CertificateGenerationComponent>().Instance.FilteredGeneratedCertificates);
        // The saved address was only "-10". The listed one must read in full, with the ward after
        // the municipality, then the district and the province.
        Assert.Equal(("Maya Parent", "Kathmandu Metropolitan City-10, Kathmandu, Bagmati Province"), (certificate.MotherName, certificate.Address));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheCertificateTypeChosenKeepsToItsCertificatesWhenTheDateRangeChanges()
    {
        // Sita's Character Certificate (template 13) and a certificate of another type.
        var certificates = new CYRODEX.Client.Services.Students.CertificateClient(Api.CreateClient());
        // One certificate of each type is saved, so choosing a type has something to leave out.
        foreach (var type in new[] { 13, 14 })
            await certificates.GenerateCertificateAsync(new DtoForCertificateDash { Type = type, StudentId = 1, OfficeId = 1, IssuedDate = NepDate.NepaliDate.Now.ToString() });
        var cut = await OpenAsync("certificates");
        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Print.CertificateGenerationComponent>();

        // Character Certificate is picked from the Certificate Type dropdown before any range
        // change.
        cut.WaitForElement("input[placeholder='Certificate Type']").Click();
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "Character Certificate").Click());
        // The range is raised twice with the filter's own dates, which leaves it unchanged. This
        // checks that repeated range changes keep the chosen type.
        foreach (var _ in new[] { 1, 2 })
        {
            IRenderedComponent<Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRangePicker>? picker = null;
            // The picker is looked up again on each pass, because a render may have replaced it.
            cut.WaitForAssertion(() => picker = cut.FindComponent<Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRangePicker>());
            await cut.InvokeAsync(() => picker!.Instance.OnDateRangeChanged.InvokeAsync(new() { FromDate = screen.Instance.CertificateFilter.FromDate, ToDate = screen.Instance.CertificateFilter.ToDate }));
        }

        // Only the type-13 certificate may remain listed, and the filter must still hold type 13.
        cut.WaitForAssertion(() => Assert.Equal(13, Assert.Single(screen.Instance.FilteredGeneratedCertificates).Type));
        Assert.Equal(13, screen.Instance.CertificateFilter.Type);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ACertificatesPrintDrawsItWithItsReferenceNumberAndItsStudentsClassBirthDayAndGender()
    {
        await new CYRODEX.Client.Services.Students.CertificateClient(Api.CreateClient()).GenerateCertificateAsync(
            new DtoForCertificateDash { Type = 13, StudentId = 1, ClassId = 1, OfficeId = 1, IssuedDate = NepDate.NepaliDate.Now.ToString() });
        var cut = await OpenAsync("certificates");

        // The print button is clicked once the seeded certificate's row has rendered it.
        cut.WaitForAssertion(() => cut.Find("button:has(i.fa-print)").Click());

        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("generateCertificatePdf"));
        // Argument 0 is the certificate data. As the only certificate saved, it has reference
        // number 1, and the test expects daughter for Sita.
        var pdf = (CertificateDto)JSInterop.VerifyInvoke("generateCertificatePdf").Arguments[0]!;
        Assert.Equal(("1", "Sita Parent", "One", "2070/05/12", "daughter"), (pdf.RefNo, pdf.StudentName, pdf.ClassName, pdf.Dob, pdf.SonDaughter));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheCertificatesScreenOpensWithNoCertificateListedWhenTheServerCannotBeReached()
    {
        // The school's server is down: nothing listens where the screen's requests go.
        Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri("http://127.0.0.1:9/") });

        var cut = await OpenAsync("certificates");

        // The grid's empty text and at least one error toast show that the failure was reported
        // and that the screen still rendered.
        cut.WaitForAssertion(() => Assert.Contains("No records to display", cut.Markup));
        Assert.NotEmpty(Toasts.Errors);
    }

    /// <summary>Sita's Character Certificate (reference number 1), listed on the certificates screen paging on the server.</summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenServerPagedCertificatesAsync()
    {
        await new CYRODEX.Client.Services.Students.CertificateClient(Api.CreateClient()).GenerateCertificateAsync(
            new DtoForCertificateDash { Type = 13, StudentId = 1, OfficeId = 1, IssuedDate = NepDate.NepaliDate.Now.ToString() });
        // Set before OpenAsync, which hands it to the screen as EnableServerSidePagination if the
        // screen declares that parameter.
        serverSidePagination = true;
        var cut = await OpenAsync("certificates");
        // Waits until her row is listed, so later counts of fetches start from a settled list.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tbody tr"), r => r.TextContent.Contains("Sita Parent")));
        return cut;
    }

    [Theory]
    [InlineData("Student ID", "abc")]
    [InlineData("Ref No", "R-1")]
    public async Task TextThatIsNoNumberInANumberFilterOfTheCertificatesFiltersNothing(string column, string text)
    {
        var cut = await OpenServerPagedCertificatesAsync();
        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Print.CertificateGenerationComponent>();
        // Counts certificate fetches so far. A count above this later proves the typed filter sent
        // a new request.
        var fetched = Sent.Count(s => s.Contains("Certificate/getcertificates"));

        // Typed once the list has settled: a render in between gives the box a new handler.
        cut.WaitForAssertion(() => cut.Find($"input[placeholder='{column}']").Input(text));

        // Five seconds allows for any delay before the filtered request is sent.
        cut.WaitForAssertion(() => Assert.True(Sent.Count(s => s.Contains("Certificate/getcertificates")) > fetched), TimeSpan.FromSeconds(5));
        // Text that is no number leaves StudentId and RefNo at zero, so nothing is filtered out
        // and her certificate stays listed.
        Assert.Equal((0, (short)0), (screen.Instance.CertificateFilter.StudentId, screen.Instance.CertificateFilter.RefNo));
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tbody tr"), r => r.TextContent.Contains("Sita Parent")));
        Assert.Empty(Toasts.Errors);
    }

    [Theory]
    [InlineData("Student's Name", "Sita")]
    [InlineData("Student ID", "1")]
    [InlineData("Ref No", "1")]
    public async Task ACertificatesFilterTypedOnALaterPageListsItsMatchesFromTheFirstPage(string column, string text)
    {
        // Eleven certificates of Sita's: two pages of ten.
        var certificates = new CYRODEX.Client.Services.Students.CertificateClient(Api.CreateClient());
        // Ten certificates here plus the one OpenServerPagedCertificatesAsync saves make eleven:
        // ten on page 1 and one on page 2.
        foreach (var _ in Enumerable.Range(1, 10))
            await certificates.GenerateCertificateAsync(new DtoForCertificateDash { Type = 13, StudentId = 1, OfficeId = 1, IssuedDate = NepDate.NepaliDate.Now.ToString() });
        var cut = await OpenServerPagedCertificatesAsync();
        var screen = cut.FindComponent<Allevik.Scoms.Students.Components.Print.CertificateGenerationComponent>();
        var grid = cut.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForCertificateDash>>();
        // Paging to 2 through the grid's OnPageChanged must set the filter's PageNumber to 2
        // before anything is typed.
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(2));
        cut.WaitForAssertion(() => Assert.Equal(2, screen.Instance.CertificateFilter.PageNumber));
        var fetched = Sent.Count(s => s.Contains("Certificate/getcertificates"));

        // The placeholder is quoted with double quotes because Student's Name contains an
        // apostrophe.
        cut.WaitForAssertion(() => cut.Find($"input[placeholder=\"{column}\"]").Input(text));

        cut.WaitForAssertion(() => Assert.True(Sent.Count(s => s.Contains("Certificate/getcertificates")) > fetched), TimeSpan.FromSeconds(5));
        // The filter must reset PageNumber to 1. With eleven matches, staying on page 2 would list
        // only the eleventh.
        Assert.Equal(1, screen.Instance.CertificateFilter.PageNumber);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task RegistrationAndSymbolNumbersUpdateTheStudent()
    {
        var cut = await OpenAsync("registrationsymbolNumbers");
        // Waits for Sita's row before any input in it is touched.
        cut.WaitForAssertion(() => Assert.Contains("Sita", cut.Find("tbody tr").TextContent));

        // Typed (input), then left (change), as in the browser.
        foreach (var (column, text) in new[] { (4, "REG-101"), (5, "SYM-202") })
        {
            // Cells 4 and 5 of her row hold the registration and symbol number inputs. Each cell
            // is looked up again after each event, because a render may replace the element.
            cut.FindAll("tbody tr td")[column].QuerySelector("input")!.Input(text);
            cut.FindAll("tbody tr td")[column].QuerySelector("input")!.Change(text);
        }
        // The save button is clicked once it has lost its disabled attribute after the edits.
        cut.WaitForAssertion(() => cut.Find("button:has(i.fa-save):not([disabled])").Click());
        // Update confirms the save in the dialog that follows.
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click());

        cut.WaitForAssertion(() => Assert.Contains("Students Updated Successfully!!", Toasts.Successes));
        // Sita herself holds the numbers: no second, nameless student is added.
        var students = await Api.CreateClient().GetFromJsonAsync<List<DtoForStudentInfoDisplayInDashboard>>("scomsinfo/api/1/StudentInfoes/getstudentinfoes?yearId=1&officeId=1");
        // The year's whole student list is read for office 1. Single fails if the save added a
        // row.
        var sita = Assert.Single(students!);
        Assert.Equal(("Sita", "REG-101", "SYM-202"), (sita.FirstName, sita.RegNo, sita.SymbolNo));
        Assert.Empty(Toasts.Errors);
    }
}
