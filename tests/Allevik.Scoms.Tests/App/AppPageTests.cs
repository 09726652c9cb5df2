/*
 * Renders the mobile app's pages under bUnit and checks what they do after a real sign-in: the
 * requests they send (kept in Sent as method and path), the title they set, the toasts they raise
 * and the state of the screens they host. The constructor fills the services and static
 * configuration the pages read. Most tests first call SignInAsStaffAsync, which signs in, stores
 * the office and loads the user's permissions into ScomsConfig before anything renders. StartApp
 * runs the app's own service setup with stubbed device services, for tests that need the settings
 * it loads. RefuseTheHelpersClients makes the helper's clients fail with 401 and points two API
 * addresses at a live server, and undoes both when disposed. ScomsConfig and ScomsMobileConfig are
 * static, so a value a test writes there stays after the test unless the test puts it back.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Allevik.Mobile.Shared.XamlPages.Scanner;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.Components.Pages;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Allevik.Scoms.Tests;

/// <summary>The app's own pages, opened from the staff profile as a signed-in staff member does.</summary>
public class AppPageTests : SignedInScreenTest
{
    /// <summary>
    /// Registers the states and the client helper the pages inject, and sets the static
    /// configuration they read. OfficeId 1 matches the office SignInAsStaffAsync stores. The helper
    /// returns the container's HttpClient for every API it is asked for, so all page requests go
    /// through that one client.
    /// </summary>
    public AppPageTests()
    {
        Services.AddScoped<SetTitleState>();
        Services.AddScoped<MenuSearchState>();
        Services.AddScoped<DynamicLayoutStateHandler>();
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IHttpClientHelper>(s => new StandInClients(s.GetRequiredService<HttpClient>()));
        // The ??= keeps a palette or tenant id that is already set, so these two are filled only
        // while still null. The week day names start at Sunday and hold all seven days.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.DevTenantId ??= Guid.Empty.ToString();
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
        ScomsConfig.WeekDays = ["Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"];
        // Every test runs as a staff user, including the tests that sign in as the parent or the
        // teacher.
        ScomsMobileConfig.MobileUserType = MobileUserType.Staff;
    }

    // The admin is a staff member with every application: the teacher of the seed has no students menus.
    private async Task SignInAsStaffAsync(string user = "admin", string password = "Admin@123")
    {
        // Signs in through the base test, then stores office 1 with its details, so the stored
        // office agrees with ScomsConfig.OfficeId from the constructor.
        await SignInAsync(user, password);
        Store("officeId", 1);
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        // The user and organisation ids come from the sign-in reply in Login; productId is the
        // empty Guid and the office is 1. The fetched list replaces
        // ScomsConfig.OfficeApplicationsPermissions, so each sign-in sets the permissions afresh
        // for the user just signed in.
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
    }

    /// <summary>
    /// Looks the id up from the application, main menu and sub menu keys, so tests build expected
    /// addresses and parameters from menu data instead of fixed ids. The keys are the bare
    /// camelCase names, as in ("academic", "submitData", "marksEntry").
    /// </summary>
    private Guid SubMenuId(string app, string menu, string key) => MenuService.GetSubMenuIdFromKey(app, menu, key);

    /// <summary>The app's own start (MauiProgram), which fills ScomsConfig from the embedded settings; the device's app
    /// name and network answered as the host stand-in answers them.</summary>
    private static IServiceCollection StartApp()
    {
        // Each pair joins a MAUI essentials class to a Device proxy for its interface. The
        // non-public static SetCurrent on each class installs the proxy, so AppInfo and
        // Connectivity answer through Device instead of a real device. If SetCurrent is renamed,
        // GetMethod returns null and the ! turns that into a NullReferenceException here.
        foreach (var (essentials, device) in new[] { (typeof(Microsoft.Maui.ApplicationModel.AppInfo), (object)DispatchProxy.Create<Microsoft.Maui.ApplicationModel.IAppInfo, Device>()),
                     (typeof(Microsoft.Maui.Networking.Connectivity), DispatchProxy.Create<Microsoft.Maui.Networking.IConnectivity, Device>()) })
            essentials.GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [device]);
        // The returned collection belongs to this builder and is separate from the test's
        // Services. Registrations made here never reach the rendered pages, and only the
        // registration check reads the collection.
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder();
        Allevik.Scoms.Mobile.MauiProgram.ConfigureServices(builder);
        return builder.Services;
    }

    /// <summary>
    /// Clicks three profile cards by their exact trimmed text and checks where the fake
    /// NavigationManager lands. For example, Marks Entry goes to /MarksEntry/academic/submitdata/
    /// plus the sub menu id, while Roles goes to /submenudetailsstaff/ with only the id.
    /// </summary>
    [Fact]
    public async Task ProfileCardsOpenTheirPages()
    {
        await SignInAsStaffAsync();
        var navigation = Services.GetRequiredService<NavigationManager>();
        var profile = Render<UserProfileComponent>();

        // First throws until a card with that text is rendered, so WaitForAssertion retries the
        // lookup and click until the profile has loaded its cards.
        void Open(string card) => profile.WaitForAssertion(() => profile.FindAll(".card").First(c => c.TextContent.Trim() == card).Click());
        Open("Marks Entry");
        Assert.Equal($"http://localhost/MarksEntry/academic/submitdata/{SubMenuId("academic", "submitData", "marksEntry")}", navigation.Uri);
        Open("Homework");
        Assert.Equal($"http://localhost/Homework/academic/homework/{SubMenuId("academic", "homework", "homeworkComponent")}", navigation.Uri);
        Open("Roles");
        Assert.Equal($"http://localhost/submenudetailsstaff/{SubMenuId("hr", "staffProfile", "roles")}", navigation.Uri);
    }

    /// <summary>
    /// Each row gives a page type, its menu keys, the title it must set and the start of a request
    /// it must send; StartsWith ignores any query string. Three pages share the
    /// teacherassignedclass request, so for those three only the title tells the rows apart.
    /// </summary>
    [Theory]
    [InlineData(typeof(MarksEntry), "academic", "submitData", "marksEntry", "Marks Entry", "GET /allevikhrm/api/1/Assignment/teachersubjectsformarkentry")]
    [InlineData(typeof(EvaluationEntry), "academic", "submitData", "evaluationEntry", "Evaluation Entry", "GET /examination/api/1/ExamTypes/examtypesbylevel")]
    [InlineData(typeof(ExamAttendance), "academic", "submitData", "examAttendanceEntry", "Exam Attendance Entry", "GET /allevikhrm/api/1/Assignment/teacherassignedclass")]
    [InlineData(typeof(HomeWork), "academic", "homework", "homeworkComponent", "Homework", "GET /allevikhrm/api/1/Assignment/teacherassignedclass")]
    [InlineData(typeof(AttendanceEntry), "students", "studentAttendance", "studentSubmitAttendace", "Attendance Entry", "GET /allevikhrm/api/1/Assignment/teacherassignedclass")]
    public async Task EachPageShowsItsScreenAndLoadsItsData(Type page, string app, string menu, string key, string title, string request)
    {
        await SignInAsStaffAsync();

        // The profile passes the application and main menu addresses without their leading slash.
        var cut = Render<DynamicComponent>(p => p.Add(x => x.Type, page).Add(x => x.Parameters, new Dictionary<string, object>
            { ["ApplicationUrl"] = app, ["MainMenuUrl"] = menu.ToLower(), ["SubMenuId"] = SubMenuId(app, menu, key).ToString() }));

        // Sent fills while the page loads, so the check is retried until a matching request
        // appears or the wait times out.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith(request)));
        Assert.Equal(title, Services.GetRequiredService<SetTitleState>().GetTitle());
    }

    /// <summary>
    /// The callbacks run through page.InvokeAsync so they execute on the renderer's dispatcher. The
    /// assertion then reads the same mark object that the handlers received.
    /// </summary>
    [Fact]
    public async Task MarksEntryPageClearsAMarkTheScreenRefuses()
    {
        await SignInAsStaffAsync();
        var page = Render<MarksEntry>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MainMenuUrl, "submitdata")
            .Add(x => x.SubMenuId, SubMenuId("academic", "submitData", "marksEntry").ToString()));
        // The examination screen hosted by the page exposes the three EventCallbacks. Invoking
        // them directly skips the inputs, so the test does not depend on the screen's markup.
        var screen = page.FindComponent<Allevik.Scoms.Examination.Components.MarksEntry.MarksEntryComponent>().Instance;
        CYRODEX.Shared.Scoms.DtoForStudentsMark mark = new() { TheoryMark = 80, PracticalMark = 30, Grade = "A+" };

        await page.InvokeAsync(() => screen.OnThMarksInputChanged.InvokeAsync(mark));
        await page.InvokeAsync(() => screen.OnPrMarksInputChanged.InvokeAsync(mark));
        await page.InvokeAsync(() => screen.OnGradeInputChanged.InvokeAsync(mark));

        // Comparing one tuple checks all three fields in one assertion. The float literals match
        // the mark fields' types, and the wait lets a handler that finishes late still land.
        page.WaitForAssertion(() => Assert.Equal((0f, 0f, ""), (mark.TheoryMark, mark.PracticalMark, mark.Grade)));
    }

    // The calendar is one of the selector's own cases; tickets is a module screen it opens by the type named in the menu.
    [Theory]
    [InlineData("calendar", "GET /general/api/1/OfficeCalendar/officecalender")]
    [InlineData("tickets", "GET /communication/api/1/IssueReports/getissues")]
    public async Task StaffMenuOpensTheScreenItNames(string key, string request)
    {
        await SignInAsStaffAsync();
        var subMenu = SubMenuId("hr", "staffProfile", key);

        var cut = Render<SubMenuDetailsForStaff>(p => p.Add(x => x.SubMenuId, subMenu.ToString()));

        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith(request)));
        // GetSubMenu takes the addresses with a leading slash and in lower case ("/hr",
        // "/staffprofile"), unlike the bare keys that SubMenuId takes. The ! assumes an entry
        // exists for the id just looked up.
        Assert.Equal(MenuService.GetSubMenu("/hr", "/staffprofile", subMenu)!.DisplayName, Services.GetRequiredService<SetTitleState>().GetTitle());
        Assert.Empty(Toasts.Errors);
    }

    // The staff menu hands the profile's screens the signed-in staff member and the actions they show.
    [Theory]
    [InlineData("meetings", typeof(Allevik.Scoms.Utilities.Components.Meeting.MeetingComponent), "ShowActions", true)]
    [InlineData("conversation", typeof(Allevik.Scoms.Utilities.Components.Conversation.ConversationComponent), "StaffId", 2)]
    [InlineData("leaveRecords", typeof(Allevik.Scoms.HRM.Components.Profile.EmployeeLeaveRecordsComponent), "ShowStaticActionsOnly", false)]
    public async Task StaffMenuHandsTheScreenWhatItNeeds(string key, Type screen, string parameter, object value)
    {
        await SignInAsStaffAsync();

        var cut = Render<SubMenuDetailsForStaff>(p => p.Add(x => x.SubMenuId, SubMenuId("hr", "staffProfile", key).ToString()));

        // Single fails while the screen is missing or appears more than once, so the wait retries
        // until exactly one instance is rendered. The property is read by reflection, so a renamed
        // parameter makes GetProperty return null and the test throws.
        cut.WaitForAssertion(() => Assert.Equal(value, screen.GetProperty(parameter)!.GetValue(cut.FindComponents<IComponent>().Single(c => c.Instance.GetType() == screen).Instance)));
    }

    // The Parents and Students screens' rows keep the chosen record, then open the main menu's address.
    [Theory]
    [InlineData("parentprofile", "parentId", typeof(Allevik.Scoms.Students.Components.ParentProfile.ParentProfileComponent))]
    [InlineData("studentprofile", "studentId", typeof(Allevik.Scoms.Students.Components.StudentProfile.StudentProfileComponent))]
    public async Task ARowOpensItsProfileMainMenuWithTheRecordChosen(string menu, string key, Type profile)
    {
        await SignInAsStaffAsync();
        // The local storage stub answers "1" only to getItem calls for this row's key, and the
        // profile screen must then carry that record as its Id.
        JSInterop.Setup<string>("localStorage.getItem", key).SetResult("1");

        var cut = Render<Allevik.Scoms.Mobile.Components.Pages.MainMenuDetails>(p => p.Add(x => x.ApplicationUrl, "students").Add(x => x.MainMenuUrl, menu));

        // This lookup is outside any wait, so the profile screen must already be among the
        // components at first render; only its Id is waited for. Comparing through ToString
        // accepts an Id of any type that prints as 1.
        var screen = cut.FindComponents<IComponent>().Single(c => c.Instance.GetType() == profile).Instance;
        cut.WaitForAssertion(() => Assert.Equal("1", profile.GetProperty("Id")!.GetValue(screen)?.ToString()));
    }

    /// <summary>
    /// Builds the layout by hand as an organisation admin and runs its private menu loading, so the
    /// operations it loads are in place before the House List renders.
    /// </summary>
    [Fact]
    public async Task OrganisationAdminGetsTheOperationsTheScreensCheck()
    {
        await SignInAsStaffAsync();
        // The empty-Guid product id is set before the menus load. It is static and is not put back
        // after the test.
        ScomsConfig.CurrentProductId = Guid.Empty.ToString();
        // The layout is created with new rather than rendered, so nothing injects its properties
        // and the ones it needs are set here. AuthResponse is the sign-in reply read with the web
        // JSON options, which use camelCase names and match case-insensitively.
        var layout = new Allevik.Scoms.Mobile.Components.Layout.MainLayout
        {
            Roles = ["Orgn Admin"], AuthResponse = Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web),
            ProductClient = Services.GetRequiredService<CYRODEX.Client.Interface.Auth.IProductClient>(), NavigationManager = Services.GetRequiredService<NavigationManager>()
        };
        // Invoke returns the method's Task as object; it is cast and awaited so the menus finish
        // loading before the list renders. A renamed method makes GetMethod return null and the
        // test fails here.
        await (Task)typeof(Allevik.Scoms.Mobile.Components.Layout.MainLayout).GetMethod("LoadDynamicMenusAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(layout, null)!;

        // House List shows a row's edit button to those who may update.
        var cut = Render<DynamicComponent>(p => p.Add(x => x.Type, typeof(Allevik.Scoms.Examination.Components.Setup.HouseListComponent)).Add(x => x.Parameters,
            new Dictionary<string, object> { ["SubMenuId"] = SubMenuId("hr", "staffProfile", "houseList"), ["ApplicationUrl"] = "hr", ["MenuUrl"] = "staffprofile" }));

        // The count must reach exactly two edit icons. If the update operation were not granted,
        // the list would render none and the wait would time out.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("i.fa-edit").Count));
    }

    // Class Teacher Setup reads the classes and sections from local storage: the staff sign-in stores them.
    [Fact]
    public async Task StaffSignInStoresTheClassesAndSectionsThatClassTeacherSetupReads()
    {
        await SignInAsStaffAsync();
        // Registers the app's own MasterDataService for the interface, so the layout's loading
        // goes through it.
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        // The matcher accepts any arguments and SetVoidResult completes every call. Each setItem
        // the layout makes therefore succeeds and is kept in stored.Invocations for the checks
        // below.
        var stored = JSInterop.SetupVoid("localStorage.setItem", _ => true);
        stored.SetVoidResult();
        var layout = new Allevik.Scoms.Mobile.Components.Layout.MainLayout
        {
            AuthResponse = Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web),
            MasterDataService = Services.GetRequiredService<Allevik.Scoms.Shared.Interface.IMasterDataService>(),
            LocalStorageService = Services.GetRequiredService<Blazored.LocalStorage.ILocalStorageService>(), ToastService = Toasts,
        };
        // Runs the layout's private loading step the same way as the menu test: the returned
        // object is cast to Task and awaited.
        await (Task)typeof(Allevik.Scoms.Mobile.Components.Layout.MainLayout).GetMethod("LoadUserYearOfficeFiscalYearAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(layout, null)!;

        // Arguments[0] is the key and Arguments[1] the value passed to setItem. The classes entry
        // must include a class named One, while for sections only the key is checked.
        Assert.Contains(stored.Invocations, i => Equals(i.Arguments[0], "studentClasses") && i.Arguments[1]!.ToString()!.Contains("One"));
        Assert.Contains(stored.Invocations, i => Equals(i.Arguments[0], "studentSections"));
    }

    // The embedded settings hold what the screens read: a purchase's currency, a term's school days, the SMS gateway.
    [Fact]
    public async Task BookPurchaseStartsInTheFirstCurrencyOfTheSettings()
    {
        // StartApp runs before the sign-in. The test then clicks the parent element of the first
        // chevron icon, then Add Purchase, and checks the new purchase's currency symbol.
        StartApp();
        await SignInAsStaffAsync();
        var cut = Render<DynamicComponent>(p => p.Add(x => x.Type, typeof(Allevik.Scoms.Library.Components.Books.BooksComponent)).Add(x => x.Parameters,
            new Dictionary<string, object> { ["SubMenuId"] = SubMenuId("hr", "staffProfile", "books"), ["ApplicationUrl"] = "hr", ["MenuUrl"] = "staffprofile" }));

        // Each click sits in a wait because its element appears only after the previous step's
        // data has loaded.
        cut.WaitForAssertion(() => cut.Find("i.fa-chevron-right").ParentElement!.Click());
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Add Purchase").Click());

        // BookDetail is read through ?., so the wait keeps retrying while it is still null instead
        // of throwing.
        cut.WaitForAssertion(() => Assert.Equal("Rs.", cut.FindComponent<Allevik.Scoms.Library.Components.Books.BooksComponent>().Instance.BookDetail?.CurSymbol));
        Assert.Empty(Toasts.Errors);
    }

    // The admin's Book Issue / Return desk with the dialog of its action open.
    private async Task<IRenderedComponent<Allevik.Scoms.Library.Components.BookIssue.BookIssueDashboardComponent>> OpenIssueDeskAsync(string action)
    {
        // Renders the Book Issue / Return dashboard and clicks the ScomsButton whose Title equals
        // action, such as "Issue Book" or "Return Book". The dashboard found inside the
        // DynamicComponent is returned so tests can read its Instance.
        await SignInAsStaffAsync();
        var cut = Render<DynamicComponent>(p => p.Add(x => x.Type, typeof(Allevik.Scoms.Library.Components.BookIssue.BookIssueDashboardComponent)).Add(x => x.Parameters,
            new Dictionary<string, object> { ["SubMenuId"] = SubMenuId("hr", "staffProfile", "bookIssueReturn"), ["ApplicationUrl"] = "hr", ["MenuUrl"] = "staffprofile" }));
        cut.WaitForAssertion(() => cut.FindComponents<Allevik.Scoms.Shared.Components.Button.ScomsButton>().First(b => b.Instance.Title == action).Find("button").Click());
        return cut.FindComponent<Allevik.Scoms.Library.Components.BookIssue.BookIssueDashboardComponent>();
    }

    // A barcode typed key by key into the desk's Barcode/Book No. box.
    private static void TypeBarcode(IRenderedComponent<Allevik.Scoms.Library.Components.BookIssue.BookIssueDashboardComponent> desk, string code)
    {
        // Fires one input event per prefix: "00000002" sends "0", "00" and so on up to all eight
        // characters. Each event sits in a wait so the box is found again if the desk re-renders,
        // and an empty code sends nothing.
        for (var n = 1; n <= code.Length; n++)
            desk.WaitForAssertion(() => desk.Find("input[placeholder='Barcode/Book No.']").Input(code[..n]));
    }

    [Fact]
    public async Task ABarcodeTypedKeyByKeyIsLookedUpOnceWhole()
    {
        StartApp();
        var desk = await OpenIssueDeskAsync("Issue Book");

        TypeBarcode(desk, "00000002");

        // After eight input events the book id must be 2. Assert.Single then requires exactly one
        // barcode lookup among all the requests sent.
        desk.WaitForAssertion(() => Assert.Equal(2, desk.Instance.IssueBook.BookId));
        Assert.Single(Sent, s => s.Contains("getindividualbooksbybarcode"));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Two refusals on one desk: returning copy 00000001 must raise "Book is not issued.", and
    /// member code 99 under Issue Book must raise the not-found toast and keep the member details
    /// hidden.
    /// </summary>
    [Fact]
    public async Task TheIssueDeskRefusesACopyNotOutAndAnUnknownMember()
    {
        StartApp();
        var desk = await OpenIssueDeskAsync("Return Book");
        TypeBarcode(desk, "00000001");
        desk.WaitForAssertion(() => Assert.Contains("Book is not issued.", Toasts.Errors));

        // This click is not wrapped in a wait, so the Issue Book button must already be rendered
        // once the return toast has appeared.
        desk.FindComponents<Allevik.Scoms.Shared.Components.Button.ScomsButton>().First(b => b.Instance.Title == "Issue Book").Find("button").Click();
        var memberCode = desk.FindComponents<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<int>>().First(b => b.Instance.Label == "Member Code").Find("input");
        // Input sets the value as typing does, and ChangeAsync then commits it, so handlers bound
        // to either event see 99.
        memberCode.Input("99");
        await memberCode.ChangeAsync("99");
        desk.WaitForAssertion(() => Assert.Contains("The requested record was not found.", Toasts.Errors));
        Assert.False(desk.Instance.ShowMemberDetails);
    }

    [Fact]
    public async Task StudentsListTheCurrentStudentsUnderTheStatusOfTheSettings()
    {
        StartApp();
        await SignInAsStaffAsync();
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        // The year is stored as a short with value 1, the same year the constructor puts in
        // ScomsConfig.UserYear.
        Store("userYear", (short)1);

        var cut = Render<Allevik.Scoms.Students.Components.Students.StudentsComponent>(p => p.Add(x => x.ApplicationUrl, "hr").Add(x => x.MenuUrl, "staffprofile")
            .Add(x => x.SubMenuId, SubMenuId("hr", "staffProfile", "students")));

        // The list loads after render, so the table body is searched again until Sita appears.
        cut.WaitForAssertion(() => Assert.Contains("Sita", cut.Find("tbody").TextContent));
    }

    [Fact]
    public async Task ExamAttendanceTakesATermsSchoolDays()
    {
        StartApp();
        // Signs in as the teacher, not the admin, and waits until the attendance rows show before
        // typing.
        await SignInAsStaffAsync("teacher", "Teacher@123");
        var cut = Render<ExamAttendance>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MainMenuUrl, "submitdata")
            .Add(x => x.SubMenuId, SubMenuId("academic", "submitData", "examAttendanceEntry").ToString()));
        cut.WaitForAssertion(() => Assert.Contains("Sita Parent", cut.Markup));

        // Change sets the school days to 80 and the Enter key-up then applies them. The screen's
        // only attendance row must take 80, and no error toast may start with "School days".
        cut.Find("input[placeholder='School Days']").Change("80");
        cut.Find("input[placeholder='School Days']").KeyUp("Enter");

        var screen = cut.FindComponent<Allevik.Scoms.Examination.Components.AttendanceEntry.SchoolAttendanceComponent>().Instance;
        // Single fails unless the list holds exactly one row.
        cut.WaitForAssertion(() => Assert.Equal(80, screen.AttendanceList.Single().SchoolDays));
        Assert.DoesNotContain(Toasts.Errors, e => e.StartsWith("School days"));
    }

    [Fact]
    public async Task SmsGoesToTheGatewayOfTheSettings()
    {
        StartApp();
        await SignInAsStaffAsync();
        var asked = new List<Uri>();
        // The SmsService is built by hand over Gateway, so its requests are only recorded and
        // answered, never sent.
        var sms = new SmsService(new HttpClient(new Gateway(asked)), Services.GetRequiredService<Blazored.LocalStorage.ILocalStorageService>(),
            Services.GetRequiredService<CYRODEX.Client.Interface.Auth.IClientService>());

        await sms.SendSmsAsync(["9800000003"], "School opens at ten.");
        await sms.SmsCreditCheckAsync();

        // The list order is the call order: first the send request, then the credit check.
        Assert.Equal(["http://127.0.0.1:5070/v3/send/", "http://127.0.0.1:5070/v1/credit"], asked.Select(u => u.ToString()));
    }

    /// <summary>
    /// Records each request address in the list the test owns and answers 200 with an empty JSON
    /// object, whatever the method or body.
    /// </summary>
    private sealed class Gateway(List<Uri> asked) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            asked.Add(request.RequestUri!);
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = JsonContent.Create(new { }) });
        }
    }

    // The selector hands each student screen the parameters it names; a name the screen lacks stops the page.
    [Theory]
    [InlineData("homework", typeof(Allevik.Scoms.Students.Components.StudentProfile.StudentHomeworkComponent))]
    [InlineData("examRoutine", typeof(Allevik.Scoms.Students.Components.StudentProfile.StudentExamRoutineComponent))]
    [InlineData("teacherSubjects", typeof(Allevik.Scoms.Students.Components.StudentProfile.StudentTeacherSubjectComponent))]
    [InlineData("dsbrHistory", typeof(Allevik.Scoms.Students.Components.StudentProfile.DsbrHistoryComponent))]
    public async Task StudentMenuOpensTheScreenItNamesThroughTheSelector(string key, Type screen)
    {
        // Renders the student SubMenuDetails for student 1 at office 1 and waits until a component
        // of the named type is among those rendered. An error toast fails the test even when the
        // screen appears.
        await SignInAsStaffAsync();
        var subMenu = SubMenuId("students", "studentProfile", key);

        var cut = Render<SubMenuDetails>(p => p.Add(x => x.StudentId, "1").Add(x => x.SubMenuId, subMenu.ToString()).Add(x => x.OfficeId, "1"));

        cut.WaitForAssertion(() => Assert.Contains(cut.FindComponents<IComponent>(), c => c.Instance.GetType() == screen));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ScannedCodeRecordsTheStudentPresentAndAnEmptyCodeIsRefused()
    {
        await SignInAsStaffAsync();
        // Constructing the Application makes it Application.Current, which ScanAsync reads. Its
        // ContentPage gives the scanner a navigation whose modal stack ScanAsync inspects.
        _ = new Microsoft.Maui.Controls.Application { MainPage = new ContentPage() };
        var profile = Render<UserProfileComponent>();

        // Opens the scanner from its profile card and takes the page on top of the modal stack, a
        // NavigationPage whose root is the Scanner. It then raises a detection of code as an
        // EAN-13 on the camera view, and the 100 ms pause lets the handler start before the
        // assertions poll.
        async Task ScanAsync(string code)
        {
            profile.WaitForAssertion(() => profile.FindAll(".card").First(c => c.TextContent.Contains("Scan Bar Code")).Click());
            var modals = Microsoft.Maui.Controls.Application.Current!.MainPage!.Navigation.ModalStack;
            var scanner = (Scanner)((NavigationPage)modals[^1]).RootPage;
            scanner.FindByName<CameraBarcodeReaderView>("CameraBarcodeReaderView").RaiseBarcodesDetected(new BarcodeResult(code, BarcodeFormat.Ean13));
            await Task.Delay(100);
        }

        // The whole error list is compared, so an empty code must raise exactly the one toast
        // "Invalid Bar code" and no attendance post.
        await ScanAsync("");
        profile.WaitForAssertion(() => Assert.Equal(["Invalid Bar code"], Toasts.Errors));
        Assert.DoesNotContain(Sent, s => s.Contains("Attendance/studentsin"));

        // A full code is looked up by barcode and then posted to Attendance/studentsin. Both
        // requests and the success toast are checked.
        await ScanAsync("4006381333931");
        profile.WaitForAssertion(() => Assert.Contains("Attendance submitted successfully", Toasts.Successes));
        Assert.Contains("GET /scomsinfo/api/1/studentinfoes/studentinfobybarcode?uniqueidentity=4006381333931", Sent);
        Assert.Contains("POST /scomsinfo/api/1/Attendance/studentsin", Sent);
    }

    private sealed class StandInClients(HttpClient client) : Allevik.Scoms.Shared.Interface.IHttpClientHelper
    {
        /// <summary>
        /// Ignores which API is asked for and always hands back the one client it was built with.
        /// </summary>
        public Task<HttpClient> GetHttpClient(Allevik.Scoms.Shared.Enums.Apis apis) => Task.FromResult(client);
    }

    /// <summary>The API refuses the helper's clients: the app's direct clients, built from the stored token, reach the
    /// API stand-in on its own port at the addresses of the settings.</summary>
    private IDisposable RefuseTheHelpersClients()
    {
        // The helper's clients now get 401 for every request, so a page must use its own clients
        // to get data. Port 0 lets Kestrel take any free port, and the base address read after
        // StartServer is that real address.
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IHttpClientHelper>(_ => new StandInClients(new HttpClient(new Refused()) { BaseAddress = new Uri("http://localhost/") }));
        var server = new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactory<Program>();
        server.UseKestrel(0);
        server.StartServer();
        // Only the student info and HRM addresses point at the server, and the other addresses of
        // the new settings object keep their defaults. The old object is kept so the restore can
        // put it back.
        var urls = ScomsMobileConfig.ApiUrls;
        ScomsMobileConfig.ApiUrls = new() { StudentInfoApi = server.ClientOptions.BaseAddress.ToString(), HrmApi = server.ClientOptions.BaseAddress.ToString() };
        // Disposing puts the settings back and stops the server, so later tests see the original
        // addresses. Callers hold the result in a using, so this runs even when an assertion
        // fails.
        return new Restore(() => { ScomsMobileConfig.ApiUrls = urls; server.Dispose(); });
    }

    private sealed class Refused : HttpMessageHandler
    {
        /// <summary>
        /// Answers 401 with no content to every request, without touching the network.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.Unauthorized));
    }

    private sealed class Restore(Action restore) : IDisposable
    {
        /// <summary>
        /// Runs the given action on each Dispose call.
        /// </summary>
        public void Dispose() => restore();
    }

    [Fact]
    public async Task ParentHomeLoadsTheChildrenThroughTheRetryClientWhenTheFirstClientIsRefused()
    {
        // Signs in as the parent and stores the token before the helper's clients are refused.
        await SignInAsStaffAsync("parent", "Parent@123");
        Store("authToken", Login["Token"]!.GetValue<string>());
        using var api = RefuseTheHelpersClients();

        var cut = Render<ParentHomeComponent>();

        // The children must still load, shown by Sita in the markup, with no error toast.
        cut.WaitForAssertion(() => Assert.Contains("Sita", cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ProfilePageShowsTheStaffMembersCard()
    {
        await SignInAsStaffAsync("teacher", "Teacher@123");
        Store("authToken", Login["Token"]!.GetValue<string>());

        var cut = Render<ParentProfile>();

        // The staff id shown must be the ScomsStaffId from the sign-in reply, and the first name
        // loaded with it must appear in the markup.
        cut.WaitForAssertion(() => Assert.Equal(Login["ScomsStaffId"]!.ToString(), cut.Instance.StaffDetail?.StaffId.ToString()));
        cut.WaitForAssertion(() => Assert.Contains(cut.Instance.StaffDetail!.FirstName, cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ProfilePageLoadsTheStaffMemberThroughTheRetryClientWhenTheFirstClientIsRefused()
    {
        await SignInAsStaffAsync("teacher", "Teacher@123");
        Store("authToken", Login["Token"]!.GetValue<string>());
        // Same page as above with the helper's clients refused; only the staff id and the absence
        // of error toasts are checked.
        using var api = RefuseTheHelpersClients();

        var cut = Render<ParentProfile>();

        cut.WaitForAssertion(() => Assert.Equal(Login["ScomsStaffId"]!.ToString(), cut.Instance.StaffDetail?.StaffId.ToString()));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task StudentMenuLoadsTheStudentThroughTheRetryClientWhenTheFirstClientIsRefused()
    {
        await SignInAsStaffAsync();
        using var api = RefuseTheHelpersClients();

        // Renders the student selector for student 1 at office 1 with the calendar sub menu;
        // SubMenuid and the short OfficeId are this component's own parameter name and type.
        var cut = Render<SubMenuSelectorComponent>(p => p.Add(x => x.StudentId, "1").Add(x => x.SubMenuid, SubMenuId("students", "studentProfile", "calendar").ToString()).Add(x => x.OfficeId, (short)1));

        // The student's first name must come back as Sita with the helper's clients refused.
        cut.WaitForAssertion(() => Assert.Equal("Sita", cut.Instance.StudentInfoes.FirstName));
    }

    [Fact]
    public async Task StaffMenuLoadsTheStaffMemberThroughTheRetryClientWhenTheFirstClientIsRefused()
    {
        await SignInAsStaffAsync("teacher", "Teacher@123");
        using var api = RefuseTheHelpersClients();

        var cut = Render<SubMenuSelectorOfStaffComponent>(p => p.Add(x => x.SubMenuId, SubMenuId("hr", "staffProfile", "calendar").ToString()));

        // The employee info must carry the teacher's ScomsStaffId from the sign-in reply.
        cut.WaitForAssertion(() => Assert.Equal(Login["ScomsStaffId"]!.ToString(), cut.Instance.EmployeeInfo?.StaffId.ToString()));
    }

    [Fact]
    public async Task EveryScreenOfTheMenusResolvesAndHasItsServicesRegistered()
    {
        // Collects the service types the app's own start registers, and fetches the private static
        // ResolveType of StaffSubMenuComponent by reflection.
        var registered = StartApp().Select(d => d.ServiceType).ToHashSet();
        var resolve = typeof(StaffSubMenuComponent).GetMethod("ResolveType", BindingFlags.NonPublic | BindingFlags.Static)!;
        // No user is named, only office 1, and the menus returned are walked down to their
        // components.
        var menus = await Api.CreateClient().GetFromJsonAsync<List<OfficeApplicationsPermission>>("authorization/api/1/Permissions/userpermissions?officeId=1");

        var missing = new List<string>();
        // Each component becomes a name of the form Type.ComponentName, so Type X with
        // ComponentName Y gives "X.Y". A sub menu with no Components counts as empty, and Distinct
        // checks each name once.
        foreach (var name in menus!.SelectMany(a => a.ApplicationMenus).SelectMany(m => m.ApplicationSubMenus).SelectMany(s => s.Components ?? []).Select(c => $"{c.Type}.{c.ComponentName}").Distinct())
        {
            // A name ResolveType cannot turn into a type is recorded as missing, and its services
            // are not checked.
            if (resolve.Invoke(null, [name]) is not Type type) { missing.Add(name); continue; }
            // For a resolved type, each [Inject] property whose type lies outside the Microsoft
            // namespaces must be a registered service type. The match is by exact type, so a
            // property type not registered as itself is listed as missing.
            missing.AddRange(type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.IsDefined(typeof(InjectAttribute), true) && p.PropertyType.Namespace?.StartsWith("Microsoft") != true && !registered.Contains(p.PropertyType))
                .Select(p => $"{name}: {p.PropertyType}"));
        }
        // Using the joined list as the message shows every missing name or service at once, not
        // only the first.
        Assert.True(missing.Count == 0, string.Join("\n", missing));
    }

    [Fact]
    public void ThePdfPreviewAsksToDrawOnlyOnceItsCanvasIsRendered()
    {
        // PageScripts is registered as IJSRuntime after bUnit's own, so it is the runtime the
        // previewer receives.
        var page = new PageScripts();
        Services.AddSingleton<Microsoft.JSInterop.IJSRuntime>(page);
        Render<CanvasWatch>(p => p.Add(x => x.PdfUrl, "blob:grade-sheet"));
        // Load holds the address and the canvas flag at the moment LoadPdf was called. It stays
        // null if LoadPdf never runs, and a call made before the tree was built records false.
        Assert.Equal(("blob:grade-sheet", true), page.Load);
    }

    /// <summary>The previewer, telling the page's scripts when its canvas has been rendered.</summary>
    private sealed class CanvasWatch : Allevik.Scoms.Mobile.Components.Component.Generic.ScomsPdfPreviewer
    {
        /// <summary>
        /// Resolves to the same runtime the previewer calls. The cast in BuildRenderTree holds only
        /// because the test registers PageScripts.
        /// </summary>
        [Inject] private Microsoft.JSInterop.IJSRuntime Page { get; set; } = null!;
        /// <summary>
        /// The flag is set after the base has built the tree, so a LoadPdf call before the first
        /// build completes sees false and a call after it sees true.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            base.BuildRenderTree(builder);
            ((PageScripts)Page).CanvasRendered = true;
        }
    }

    /// <summary>The page's scripts: LoadPdf records its address and whether the canvas was there to draw into.</summary>
    private sealed class PageScripts : Microsoft.JSInterop.IJSRuntime
    {
        /// <summary>
        /// CanvasWatch sets CanvasRendered. Load keeps the last LoadPdf call seen, with its first
        /// argument.
        /// </summary>
        public bool CanvasRendered;
        public (object?, bool)? Load;
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            // Other identifiers are ignored, and every call returns the default of TValue, so
            // callers get null or zero back.
            if (identifier == "LoadPdf") Load = (args?[0], CanvasRendered);
            return ValueTask.FromResult(default(TValue)!);
        }
        /// <summary>
        /// The token is ignored and the call goes to the overload above.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) => InvokeAsync<TValue>(identifier, args);
    }

    public class Device : DispatchProxy
    {
        /// <summary>
        /// Answers each interface call by its return type: string members give "Allevik", value
        /// types give their default (an enum's zero value), and void or other reference types give
        /// null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.ReturnType == typeof(string) ? "Allevik" : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}
