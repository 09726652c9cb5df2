/*
 * Tests that drive the in-process API host through the app's own client classes and raw JSON
 * calls, checking what its stores hand back after the app writes to them. Each test saves through
 * one route and reads through another, so every assertion checks that a write route and a read
 * route share one store. Many expected values, such as class, book, publisher and staff names, are
 * never sent by the test and must come from resolving the saved ids against seeded rows. Exact
 * counts and ids (a single customer, copies numbered 3 and 4) assume each test starts from the
 * seed alone. The first test reads the route table and seed files to check which read routes still
 * have no data behind them.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Allevik.Scoms.Shared.Services.Documentation;
using Allevik.Scoms.Shared.Services.Library;
using Allevik.Scoms.Shared.Services.Meeting;
using CYRODEX.Client.Services.Accounting;
using CYRODEX.Client.Services.Auth;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Client.Services.Notification;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Meeting;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Library;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

/// <summary>The API stand-in's stores through the app's clients: ids, deleted rows, names and answer shapes.</summary>
public class ApiStoreTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of this class for every test, so every test gets its own factory
    /// and host, and the exact counts it asserts start from the seed.
    /// </summary>
    private readonly WebApplicationFactory<Program> factory = new();
    /// <summary>
    /// Every read creates a new HttpClient, but all of them reach the same host of this factory, so
    /// data saved through one client is read back through another.
    /// </summary>
    private HttpClient Http => factory.CreateClient();

    /// <summary>
    /// Disposing the factory stops the host built for this test.
    /// </summary>
    public void Dispose() => factory.Dispose();

    /// <summary>
    /// The read routes whose store no write route and no seed entry fills and that no compose op answers: each
    /// awaits its composition from what other routes keep (the issue named). The list only shrinks.
    /// </summary>
    private static readonly string[] AwaitingComposition =
    [
        // #25: the staff hierarchy (no screen reads it; its answers hold no fields)
        "GET allevikhrm/api/1/Manager/employeehierarchy", "GET allevikhrm/api/1/Manager/employeeswithmanager", "GET allevikhrm/api/1/Manager/employeewithmanager",
        "GET allevikhrm/api/1/Manager/headofmanager", "GET allevikhrm/api/1/Manager/managerprofile",
        // #25: a staff member's Zoom tokens: exchanging the authorization code needs Zoom's own OAuth server
        "GET communication/api/1/zoom/gettoken",
        // #25: the collection history (no screen reads it; its request and answer hold no fields)
        "POST scomsinfo/api/1/Dashboards/collectionhistorymatrix",
    ];

    /// <summary>
    /// Reads the route table and seed file copied beside the test binary, works out which stores
    /// something fills, and checks that the read routes left over are exactly the listed ones.
    /// </summary>
    [Fact]
    public void EveryReadRoutesStoreIsFilledOrItsAnswerAwaitsItsComposition()
    {
        // Each route carries its method, path segments, an op name, extra words and a key naming
        // the store it uses.
        var routes = Allevik.Api.RouteTable.Load(Path.Combine(AppContext.BaseDirectory, "api-routes.txt"));
        // Only the keys of the loaded seed matter: a store with seed rows counts as filled even if
        // no route writes it.
        var seeded = Allevik.Api.Store.Load(Path.Combine(AppContext.BaseDirectory, "api-seed.json"), routes.Ids).Keys;
        // Op names of routes that write a store. The filled set also takes composed routes whose
        // first word starts with "keep", every seeded key and the evaluation store that mark
        // processing fills.
        string[] writes = ["save", "saverows", "register", "copies", "bill", "signup", "userroles", "pin", "reset", "change"];
        // A composed answer that keeps what it was sent (keepbank, keepvoucher...) writes too.
        // Processing marks (processmarks) keeps the results.
        var filled = routes.All.Where(r => writes.Contains(r.Op) || r.Op == "compose" && r.Words[0].StartsWith("keep")).Select(r => r.Key).Concat(seeded).Append("examination/evaluation").ToHashSet(StringComparer.OrdinalIgnoreCase);

        // The `is "list" or "get"` pattern binds before `&&`, so this keeps list and get routes
        // whose store is unfilled. Assert.Equal compares the sequences in order, so
        // AwaitingComposition must follow the route table's order, and any newly filled route
        // fails the test until it is removed from that list.
        Assert.Equal(AwaitingComposition, routes.All.Where(r => r.Op is "list" or "get" && !filled.Contains(r.Key)).Select(r => $"{r.Method} {string.Join('/', r.Segments)}"));
    }

    /// <summary>
    /// Saved rows must get positive, distinct ids in the field each screen keys on, and opening an
    /// item by that id must return it.
    /// </summary>
    [Fact]
    public async Task ItemsGetTheIdTheAppKeysOnAndOpenByIt()
    {
        // The income head client's submit, list and get calls all reach the same store.
        var heads = new IncomeTypeClient(Http);
        await heads.SubmitIncomeTypeAsync(new DtoForIncomeType { Name = "Library" });
        await heads.SubmitIncomeTypeAsync(new DtoForIncomeType { Name = "Sports" });
        var added = (await heads.GetIncomeTypesAsync()).Where(h => h.Name is "Library" or "Sports").ToList();
        // Two heads saved must come back with two different ids, both above zero, in IncomeTypeId.
        Assert.Equal(2, added.Select(h => h.IncomeTypeId).Distinct().Count(id => id > 0));
        // The generic Id field must carry the same value as IncomeTypeId, since both are read.
        Assert.All(added, h => Assert.Equal(h.Id, h.IncomeTypeId));
        // Where keeps list order, so added[1] is the second head saved; opening it by its id must
        // give back that name.
        Assert.Equal("Sports", (await heads.GetIncomeTypeAsync(added[1].IncomeTypeId)).Name);

        var banks = new BankClient(Http);
        await banks.SubmitBankAsync(new BankInfoDto { CategoryId = 1, BankName = "Nabil" });
        await banks.SubmitBankAsync(new BankInfoDto { CategoryId = 1, BankName = "Sanima" });
        // Banks are keyed on AccountId; both saved banks need their own positive one.
        Assert.Equal(2, (await banks.GetBankInfoesAsync(0)).Select(b => b.AccountId).Distinct().Count(id => id > 0));

        var customers = new CustomersClient(Http);
        await customers.SubmitCusSupAsync(new CustomersDto { Name = "Ram Stores" });
        // Assert.Single passes only if the customer store starts empty, so the one row is the one
        // just saved.
        Assert.True(Assert.Single(await customers.GetCusSupListAsync()).AccountId > 0);

        var subjects = new SubjectService(Http);
        await subjects.SubmitSubjectAsync(new DtoForSubject { SubjectName = "Nepali" });
        var subject = (await subjects.SubjectsAsync())!.Single(s => s.SubjectName == "Nepali");
        // SubjectAsync takes a short, so the int id from the list is cast; the lookup must find
        // the same subject.
        Assert.Equal("Nepali", (await subjects.SubjectAsync((short)subject.SubjectId))!.SubjectName);

        var zoom = new ZoomAppService(Http);
        await zoom.SubmitZoomAppAsync(new DtoForZoomApp { StaffId = 1, AppName = "Class" });
        await zoom.SubmitZoomAppAsync(new DtoForZoomApp { StaffId = 1, AppName = "Staff" });
        // Two apps for the same staff id must still get two different AppIds.
        Assert.Equal(2, (await zoom.GetZoomAppsAsync()).Select(a => a.AppId).Distinct().Count());
    }

    /// <summary>
    /// Roles get a Guid id on creation; adding users to a role lists them with the name, email and
    /// role name resolved from seeded users.
    /// </summary>
    [Fact]
    public async Task RolesAreKeyedByTheirGuidAndListTheirUsersByName()
    {
        var roles = new TenantRoleClient(Http);
        await roles.CreateTenantRoleAsync(new TenantRolesDto { RoleName = "Accountant" });
        // The role list passed Guid.Empty must hold just this role, so no roles are seeded.
        var role = Assert.Single((await roles.GetTenantRolesAsync(Guid.Empty))!);
        Assert.NotEqual(Guid.Empty, role.RoleId);

        var users = new TenantRolesUserClient(Http);
        // Two fixed user ids that must exist in the seed, since the assertions below expect their
        // display names and emails.
        var (admin, teacher) = (Guid.Parse("0f5a7c1e-1111-4a5b-9c01-000000000001"), Guid.Parse("0f5a7c1e-1111-4a5b-9c01-000000000002"));
        await users.AddUserToRoleAsync([new TenantUserRolesDto { RoleId = role.RoleId, UserId = admin }]);
        await users.AddUserToRoleAsync([new TenantUserRolesDto { RoleId = role.RoleId, UserId = teacher }]);
        var members = (await users.GetTenantRoleUsersAsync(Guid.Empty, role.RoleId))!;
        // Members come back in the order they were added, with display names looked up from the
        // users, not sent in the request.
        Assert.Equal(["Asha Admin", "Tara Teacher"], members.Select(m => m.UserDisplayName));
        Assert.Equal("teacher@allevik.test", members[1].EmailAddress);
        Assert.Equal("Accountant", members[1].RoleName);

        // Removing one user must report success and leave one member; deleting the role must then
        // succeed too.
        Assert.True((await users.RemoveUserFromRoleAsync(admin, role.RoleId)).IsSuccess);
        Assert.Single((await users.GetTenantRoleUsersAsync(Guid.Empty, role.RoleId))!);
        Assert.True((await roles.DeleteTenantRoleAsync(role.RoleId)).IsSuccess);
    }

    /// <summary>
    /// A row saved back with IsDeleted set stays out of the list that follows.
    /// </summary>
    [Fact]
    public async Task RowsMarkedDeletedLeaveTheLists()
    {
        var scholarships = new ScholarshipTypeClient(Http);
        await scholarships.SubmitScholarshipAsync(new DtoForScholarshipType { Type = "Merit" });
        await scholarships.SubmitScholarshipAsync(new DtoForScholarshipType { Type = "Sports" });
        var merit = (await scholarships.GetScholarshipsAsync()).Single(s => s.Type == "Merit");
        // The delete goes through the same submit route as a create, with the flag set on the row
        // just read.
        merit.IsDeleted = true;
        await scholarships.SubmitScholarshipAsync(merit);
        // Of the two types saved, only the one not marked deleted is listed.
        Assert.Equal("Sports", Assert.Single(await scholarships.GetScholarshipsAsync()).Type);
    }

    /// <summary>
    /// The list answer flattens each ticket for the dashboard: the reporter object sent on create
    /// comes back as a plain name next to an id, status and creation date.
    /// </summary>
    [Fact]
    public async Task TicketsAreListedInTheDashboardShapeWithTheirIdStatusAndDate()
    {
        var tickets = new IssueReportClient(Http);
        foreach (var title in new[] { "Printer", "Login" })
            await tickets.CreateIssueAsync(new DtoForIssueReport { IssueTitle = title, IssueReporter = new() { Id = "u1", Name = "Asha Admin" } });

        var listed = await tickets.GetIssueReportsAsync();
        // Ticket ids are strings; both tickets need a non-empty id and the two must differ.
        Assert.Equal(2, listed.Select(t => t.IssueId).Distinct().Count(id => !string.IsNullOrEmpty(id)));
        // Every new ticket starts in Submitted, and its reporter is the Name of the object that
        // was sent.
        Assert.All(listed, t => Assert.Equal(("Asha Admin", CYRODEX.Shared.Enum.IssueStatus.Submitted), (t.IssueReporter, t.IssueStatus)));
        // Only the date part is compared with DateTime.Today, so the creation time must be stored
        // in local time.
        Assert.Equal(DateTime.Today, listed[0].IssueCreatedDate.Date);
        // listed[1] is the second ticket created; opening it by its string id returns its title.
        Assert.Equal("Login", (await tickets.GetIssueReportAsync(listed[1].IssueId))!.IssueTitle);
    }

    /// <summary>
    /// Listing by user id filters on the reporter, while the mentioned-user lookup finds tickets
    /// through the MentionUserIds of their responses.
    /// </summary>
    [Fact]
    public async Task AUsersTicketsAreThoseItReportedOrIsMentionedInAndATicketOpensWithItsResponses()
    {
        var tickets = new IssueReportClient(Http);
        await tickets.CreateIssueAsync(new DtoForIssueReport { IssueTitle = "Printer", IssueReporter = new() { Id = "u1", Name = "Asha Admin" } });
        await tickets.CreateIssueAsync(new DtoForIssueReport { IssueTitle = "Login", IssueReporter = new() { Id = "u2", Name = "Tara Teacher" } });
        // Only the ticket whose reporter id is "u2" is listed for "u2".
        var login = Assert.Single(await tickets.GetIssueReportsAsync("u2"));
        Assert.Equal("Login", login.IssueTitle);
        // A ticket with no responses opens with an empty response list, not null.
        Assert.Empty((await tickets.GetIssueReportAsync(login.IssueId))!.IssueResponse);

        foreach (var text in new[] { "Which browser?", "Chrome" })
            await tickets.UpdateIssueResponseAsync(new DtoForIssueResponse { IssueId = login.IssueId, Response = text, ResponseBy = "Asha Admin", MentionUserIds = ["u1"] });
        // Responses are appended in the order they were sent, each update adding one.
        Assert.Equal(["Which browser?", "Chrome"], (await tickets.GetIssueReportAsync(login.IssueId))!.IssueResponse.Select(r => r.Response));
        // Only the ticket whose responses mention "u1" is returned, even though "u1" reported the
        // other ticket; this lookup uses a second service class over the same host.
        Assert.Equal(["Login"], (await new Allevik.Scoms.Shared.Services.IssueReport.IssueReportService(Http).GetMentionedUserIssues("u1")).Select(t => t.IssueTitle));
    }

    /// <summary>
    /// A new occupation is stored as active though the request leaves IsActive unset; an edit then
    /// stores the flag exactly as sent.
    /// </summary>
    [Fact]
    public async Task ANewOccupationIsKeptActiveAndAnEditKeepsWhatItSends()
    {
        var occupations = new CYRODEX.Client.Services.General.OccupationClient(Http);
        await occupations.SubmitOccupationAsync(new DtoForOccupation { Occupation = "Farmer" });
        var farmer = Assert.Single(await occupations.GetOccupationsAsync());
        // The occupation store starts empty, so the single row is the new one.
        Assert.True(farmer.IsActive);
        farmer.IsActive = false;
        await occupations.SubmitOccupationAsync(farmer);
        // Resubmitting the row with IsActive false must store false and not re-apply the default
        // meant for new rows.
        Assert.False((await occupations.GetOccupationAsync(farmer.OccupationID)).IsActive);
    }

    /// <summary>
    /// Ids in a saved row are answered with the names of the seeded rows they point to, and paged
    /// lists report the count of all matching rows.
    /// </summary>
    [Fact]
    public async Task ListsCarryTheNamesOfTheIdsSavedAndTheirTotalCount()
    {
        var books = new BookClient(Http);
        await books.SubmitBookAsync(new DtoForBook { Title = "Palpasa Cafe", CategoryId = 1, LanguageId = 1 });
        var book = (await books.GetBooksAsync()).Single(b => b.Title == "Palpasa Cafe");
        // Category id 1 and language id 1 must resolve to those names from the seed.
        Assert.Equal(("Literature", "Nepali"), (book.CategoryName, book.LanguageName));

        var plans = new LessonPlanClient(Http);
        foreach (var lesson in new[] { "Nouns", "Verbs", "Tenses" })
            await plans.SubmitYearlyLessonPlanAsync(new DtoForYearlyLessonPlan { Lesson = lesson, ClassId = 1, SectionId = 1, SubjectId = 1, TeacherId = 1 });
        // Three plans and a page size of 2 give page 1 with the first two and page 2 with the
        // third alone.
        var page = (await plans.GetYearlyLessonPlansAsync(new YearlyLessonPlanFilter { PageNumber = 2, PageSize = 2 })).ToList();
        var plan = Assert.Single(page);
        // On page 2 the single row is the third plan saved, and TotalCount is 3: all matching
        // rows, not the page's one.
        Assert.Equal(("Tenses", 3), (plan.Lesson, plan.TotalCount));
        Assert.Equal(("One", "A", "English", "Tara Teacher"), (plan.ClassName, plan.SectionName, plan.SubjectName, plan.TeacherName));

        // Leave configuration and issue routes are called with raw JSON and read back as
        // JsonArray.
        await Http.PostAsJsonAsync("general/api/1/LeaveConfigurations/submit", new { typeId = 2, leaveDays = 10, yearId = 1 });
        // The type id 2 sent must come back as its type name in the first configuration of year 1.
        Assert.Equal("Casual Leave", (string?)(await Http.GetFromJsonAsync<JsonArray>("general/api/1/LeaveConfigurations/configurations?yearId=1"))![0]!["typeName"]);
        await Http.PostAsJsonAsync("pos/api/1/Issue/submitissuedetail", new { masterId = 0, departmentId = 1, saveDate = "2083/08/02" });
        // An issue master saved with department 1 must be found by a date range around its save
        // date and carry that department's name.
        Assert.Equal("Academics", (string?)(await Http.GetFromJsonAsync<JsonArray>("pos/api/1/Issue/getissuemasters?fromDate=2083/08/01&toDate=2083/08/30"))![0]!["name"]);
    }

    /// <summary>
    /// The new assignment is listed after one already in the seed, each with the teacher's name and
    /// email and the class and section names, all looked up from ids.
    /// </summary>
    [Fact]
    public async Task ClassTeachersAssignedAreListedWithTheTeachersNameAndEmailAndTheClassAndSectionNames()
    {
        var assignments = new AssignmentClient(Http);
        await assignments.SubmitAssignmentAsync(new DtoForClassTeacherInfo { ClassId = 2, SectionId = 2, StaffId = 2, YearId = 1, OfficeId = 1 });
        // Order matters: the seeded assignment comes first, then the new one for class id 2.
        Assert.Equal([("Tara Teacher", "teacher@allevik.test", "One", "A"), ("Asha Admin", "admin@allevik.test", "Two", "A")],
            (await assignments.GetTeacherAssignmentAsync(1, 0)).Select(a => (a.ClassTeacher, a.Email, a.ClassName, a.SectionName)));
    }

    /// <summary>
    /// A rate saved with only an item id comes back with the item's name, and a meeting with only
    /// ids comes back with the teacher's first and last names and the class, section and subject
    /// names.
    /// </summary>
    [Fact]
    public async Task RatesNameTheirItemAndMeetingsTheirTeacherClassSectionAndSubject()
    {
        await new Allevik.Scoms.Shared.Services.Pos.ItemClient(Http).SubmitItemAsync(new CYRODEX.Shared.ScomsInventory.DtoForItems { ItemsName = "Chalk", OfficeId = 1 });
        var rates = new Allevik.Scoms.Shared.Services.Pos.ItemsRateClient(Http);
        // ItemsId 1 refers to the item saved just above, so the item store must start empty and
        // give the first item id 1.
        await rates.SubmitRateAsync(new CYRODEX.Shared.ScomsInventory.DtoForItemsRate { ItemsId = 1, SalesRate = 50, OfficeId = 1 });
        Assert.Equal("Chalk", Assert.Single(await rates.GetRatesAsync(1)).ItemsName);

        var meetings = new MeetingService(Http);
        await meetings.SubmitMeetingAsync(new DtoForMeeting { Topic = "Tenses", StaffId = 1, ClassId = 1, SectionId = 1, SubjectId = 1 });
        var meeting = Assert.Single(await meetings.GetMeetingsAsync(1));
        // The staff id is resolved to a first and last name in separate fields, unlike lists
        // elsewhere that give a full name.
        Assert.Equal(("Tara", "Teacher", "One", "A", "English"), (meeting.FirstName, meeting.LastName, meeting.ClassName, meeting.SectionName, meeting.SubjectName));
    }

    /// <summary>
    /// Each write here is read back through a different screen's client, and the audit trail then
    /// shows only these writes.
    /// </summary>
    [Fact]
    public async Task StaffBusRoutesParentsAndActivitiesAnswerWhatTheScreensRead()
    {
        await new CYRODEX.Client.Services.General.BusRouteClient(Http).SubmitBusRouteAsync(new DtoForBusRoute { RouteName = "Ring Road", StaffId = 1 });
        // A route saved with StaffId 1 is found through the employee client's bus route list for
        // that staff id.
        Assert.Equal("Ring Road", Assert.Single((await new EmployeeInfoClient(Http).GetStaffBusRoutesAsync(1))!).RouteName);

        var parents = new ParentClient(Http);
        await parents.AddParentAsync(new DtoForParent { PFirstName = "Hari", PLastName = "Rai", MFirstName = "Gita", MLastName = "Rai", MobileNo = "9800000009" });
        // Dashboard arguments of empty text and zeros still list the new parent, found here by
        // mobile number.
        var parent = (await parents.ParentDashboardAsync("", 0, 0)).Single(p => p.MobileNo == "9800000009");
        Assert.Equal(("Hari Rai", "Gita Rai"), (parent.FatherName, parent.MotherName));

        var activities = new UserActivityClient(Http);
        // The app's changes of the last hour are in the audit trail, with the values sent.
        var changes = await activities.AuditTrialDashAsync(Guid.Empty, Guid.Empty, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow);
        // Only the two POSTs of this test fall in the last hour, both with status text "200"; the
        // GET calls made here leave no entry.
        Assert.Equal([("POST", "200"), ("POST", "200")], changes.Select(c => (c.MethodName, c.StatusCode)));
        // changes[0] is the bus route save, the earlier of the two, and its detail keeps the
        // values sent, so the route name shows up in them.
        Assert.Contains("Ring Road", (await activities.GetActivityDetailsAsync(changes[0].Id))!.Values.ToString());
        // A fixed past window returns just one entry, so entries are filtered by their own time
        // and older entries can come from the seed.
        Assert.Single(await activities.AuditTrialDashAsync(Guid.Empty, Guid.Empty, new DateTime(2025, 11, 30), new DateTime(2025, 12, 2)));
    }

    /// <summary>
    /// Voucher numbers count up separately for each type within a fiscal year, and each voucher
    /// names the user who made it.
    /// </summary>
    [Fact]
    public async Task VouchersAreNumberedPerTypeAndFiscalYearWithTheirMaker()
    {
        var vouchers = new VoucherClient(Http);
        foreach (var type in new[] { VoucherTypes.Journal, VoucherTypes.Payment, VoucherTypes.Journal })
            await vouchers.SubmitVoucherSaveAsync(new VoucherSaveDto { VType = type, FYearId = 2, CUserId = 2, Narration = $"{type}" });

        var listed = await vouchers.GetVouchersListAsync("2000/01/01", "2200/12/30", 0);
        // Journal, Payment, Journal get 1, 1, 2: the second journal is the second of its type,
        // while the payment starts its own count.
        Assert.Equal([1, 1, 2], listed.Select(v => v.Vno));
        Assert.All(listed, v => Assert.Equal("Asha Admin", v.CreatedBy));
        // The list gives the creator as a name, while the by-id answer gives a creator object that
        // also holds the position name.
        Assert.Equal("Principal", (await vouchers.GetVoucherByIdAsync(listed[2].MasterId, 0))!.CreatedBy.PositionName);
    }

    /// <summary>
    /// Copies are made for a purchase, numbered after the copies already seeded, and found by id or
    /// barcode; the purchase and book then count them.
    /// </summary>
    [Fact]
    public async Task AsManyCopiesAsAskedAreNumberedAndFoundByNumberOrBarcodeAndCountedOnTheirPurchase()
    {
        var purchases = new BookDetailClient(Http);
        await purchases.SubmitBookDetailAsync(new DtoForBookDetail { NameId = 1, PublisherId = 1, Authors = [new() { AuthorId = 1 }], BillNo = "SP-202", PlaceOfPublication = "Lalitpur" });
        var purchase = (await purchases.GetBookDetailsAsync(1)).Single(p => p.BillNo == "SP-202");
        var copies = new IndividualBookClient(Http);
        // A request for zero copies must fail and create nothing.
        Assert.False((await copies.SubmitIndividualBookAsync(new DtoForIndividualBookSubmit { NameId = 1, DetailId = purchase.DetailId, NoOfCopies = 0 })).IsSuccess);
        await copies.SubmitIndividualBookAsync(new DtoForIndividualBookSubmit { NameId = 1, DetailId = purchase.DetailId, NoOfCopies = 2, BookStatus = CYRODEX.Shared.Enum.BookStatus.VIRTUAL });

        var made = (await copies.GetIndividualBooksByDetailIdAsync(purchase.DetailId))!;
        // The new copies get ids 3 and 4, right after the two copies in the seed.
        Assert.Equal([3, 4], made.Select(c => c.BookId));
        // The VIRTUAL status sent is not kept: new copies are Available, and carry the title of
        // the book name id and the purchase's bill number.
        Assert.All(made, c => Assert.Equal((CYRODEX.Shared.Enum.BookStatus.Available, "Muna Madan", "SP-202"), (c.BookStatus, c.BookTitle, c.BillNo)));
        // The barcode is the copy id padded with zeros to eight digits: id 4 gives 00000004.
        Assert.Equal("00000004", made[1].BarCode);
        Assert.Equal(4, (await copies.GetIndividualBookAsync(made[1].BarCode))!.BookId);
        // The same lookup takes either a barcode or a bare id text, so "3" finds the copy whose
        // barcode is 00000003.
        Assert.Equal(made[0].BarCode, (await copies.GetIndividualBookAsync("3"))!.BarCode);
        // An unknown number is answered 404, which the client surfaces as an HttpRequestException
        // carrying that status.
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await Assert.ThrowsAsync<HttpRequestException>(() => copies.GetIndividualBookAsync("99999999"))).StatusCode);

        purchase = (await purchases.GetBookDetailsAsync(1)).Single(p => p.BillNo == "SP-202");
        // Read again, the purchase names its publisher and author from their ids and counts the
        // two copies made, both available.
        Assert.Equal(("Sajha Prakashan", "Laxmi Prasad Devkota", 2, 2), (purchase.PublisherName, purchase.Authors.Single().AuthorName, purchase.NoOfCopies, purchase.NoOfAvailableCopies));
        // Book 1 counts all its copies: two seeded plus the two just made give 4.
        Assert.Equal(4, (await new BookClient(Http).GetBookAsync(1)).TotalCopies);
        // The entries made today are grouped into one row for the title, with the place of
        // publication and a count of 2.
        Assert.Equal(("Muna Madan", "Lalitpur", 2), (await copies.GetTodayBookEntriesAsync())!.Select(e => (e.BookTitle, e.PlaceOfPublication, e.TotalCount)).Single());
    }

    /// <summary>
    /// Files sent with a notice are stored, served at the addresses the notice lists, and kept when
    /// an edit sends no files.
    /// </summary>
    [Fact]
    public async Task ANoticeSentWithFilesListsTheirServedAddressesAndKeepsThemWhenEdited()
    {
        var notices = new NoticeService(Http);
        // Builds the multipart body the notice screen sends: the notice as JSON in a "notice"
        // part, and optionally one file in a "files" part whose name is sent quoted.
        MultipartFormDataContent Form(DtoForNotice notice, bool file) => file
            ? new() { { new ByteArrayContent([1, 2, 3]), "\"files\"", "trip.png" }, { new StringContent(System.Text.Json.JsonSerializer.Serialize(notice)), "notice" } }
            : new() { { new StringContent(System.Text.Json.JsonSerializer.Serialize(notice)), "notice" } };
        var id = (await notices.SubmitNoticeAsync(Form(new DtoForNotice { Title = "Trip" }, true)))!.Id;
        var trip = await notices.NoticeAsync(id);
        // The address listed must serve back exactly the bytes uploaded.
        Assert.Equal([1, 2, 3], await Http.GetByteArrayAsync(Assert.Single(trip.ImageUrls)));
        trip.Title = "School trip";
        // The edit sends only the JSON part; the stored file list must survive instead of being
        // emptied.
        await notices.SubmitNoticeAsync(Form(trip, false));
        var edited = await notices.NoticeAsync(id);
        Assert.Equal(("School trip", trip.ImageUrls[0]), (edited.Title, Assert.Single(edited.ImageUrls)));
        // A notice created without files answers an empty address list.
        Assert.Empty((await notices.NoticeAsync((await notices.SubmitNoticeAsync(Form(new DtoForNotice { Title = "Holiday" }, false)))!.Id)).ImageUrls);
    }

    /// <summary>
    /// An update of a copy keeps the fields the request leaves out, such as the barcode and the
    /// authors of its purchase.
    /// </summary>
    [Fact]
    public async Task AnEditedCopyKeepsWhatTheEditDoesNotSend()
    {
        var copies = new IndividualBookClient(Http);
        // The edit sends the copy's status and remarks, not its purchase.
        Assert.True((await copies.UpdateIndividualBookAsync(new DtoForIndividualBookSubmit { BookId = 2, NameId = 1, BookStatus = BookStatus.Lost, Remarks = "Torn" })).IsSuccess);

        var copy = (await copies.GetIndividualBooksByDetailIdAsync(1))!.Single(c => c.BookId == 2);
        // Copy 2 of the seed: status and remarks are the new values, while the barcode and author
        // come from the stored copy.
        Assert.Equal((BookStatus.Lost, "Torn", "00000002", "Laxmi Prasad Devkota"), (copy.BookStatus, copy.Remarks, copy.BarCode, copy.Authors.Single().AuthorName));
    }

    /// <summary>
    /// Requests are saved with the member type enum and found by member id and type, with the book
    /// and publisher named from the detail id.
    /// </summary>
    [Fact]
    public async Task AMembersBookRequestsAreFoundByTheNameOfItsMemberType()
    {
        var requests = new Allevik.Scoms.Shared.Services.Library.BookRequestClient(Http);
        await requests.SubmitBookRequestAsync(new() { DetailId = 1, MemberId = 1, MemberType = CYRODEX.Shared.Enum.MemberType.Student });

        var request = Assert.Single(await requests.GetBookRequestsAsync(1, CYRODEX.Shared.Enum.MemberType.Student));
        // The request names its book and is requested today.
        Assert.Equal(("Muna Madan", "Sajha Prakashan", CYRODEX.Shared.Scoms.Library.BookRequestStatus.Requested, NepDate.NepaliDate.Now.ToString()),
            (request.BookTitle, request.PublisherName, request.RequestStatus, request.RequestDate));
        // Same member id but a different member type finds nothing, so the type is part of the
        // lookup.
        Assert.Empty(await requests.GetBookRequestsAsync(1, CYRODEX.Shared.Enum.MemberType.Staff));
    }

    /// <summary>
    /// A notification of type Notice whose RefId is a notice's id marks that notice published.
    /// </summary>
    [Fact]
    public async Task ANoticesNotificationPublishesIt()
    {
        var notices = new NoticeService(Http);
        var id = (await notices.SubmitNoticeAsync(new MultipartFormDataContent { { new StringContent(System.Text.Json.JsonSerializer.Serialize(new DtoForNotice { Title = "Sports day" })), "notice" } }))!.Id;
        Assert.False((await notices.NoticeAsync(id)).IsPublished);

        // Publishing happens only through this notification; the notice itself is never
        // resubmitted.
        await new CYRODEX.Client.Services.Notification.NotificationsClient(Http).SubmitNotificationAsync(new DtoForNotifications { NotificationType = CYRODEX.Shared.Enum.NotificationTypes.Notice, RefId = id });

        Assert.True((await notices.NoticeAsync(id)).IsPublished);
        // The notice views ask for every notice, with no dates.
        Assert.Contains(await notices.NoticesAsync(), n => n.NoticeId == id && n.IsPublished);
    }

    /// <summary>
    /// Registering a mobile number that a staff member holds creates a login that answers with that
    /// staff member's names and staff id.
    /// </summary>
    [Fact]
    public async Task AUserRegisteredOnUsersSignsInAsTheStaffMemberOfItsMobileNumber()
    {
        // Only the HttpClient is supplied; the three other constructor arguments are passed as
        // null! because registration uses only the HttpClient.
        var auth = new AuthService(Http, null!, null!, null!);
        Assert.True((await auth.UserRegisterAsync(new DtoForUserRegister { UserName = "9800000002", MobileNo = "9800000002", Password = "Tara@123" })).IsSuccessStatusCode);

        var login = await (await Http.PostAsJsonAsync("authorization/api/1/Account/login", new { userName = "9800000002", password = "Tara@123" })).Content.ReadFromJsonAsync<DtosForOrgnAuthResponse>();
        // Login is called directly on the account route; the answer names the staff member whose
        // mobile number was registered, which the request itself never names.
        Assert.Equal(("Tara", "Teacher", 1), (login!.FirstName, login.LastName, login.EmployeeInfo!.StaffId));
    }

    /// <summary>
    /// Registration of a number held by no staff member or parent fails with a message, and no
    /// login is created.
    /// </summary>
    [Fact]
    public async Task ANumberNoStaffMemberOrParentHoldsIsNotRegistered()
    {
        var answer = await new AuthService(Http, null!, null!, null!).UserRegisterAsync(new DtoForUserRegister { UserName = "9801000061", MobileNo = "9801000061", Password = "Pass@123" });
        Assert.False(answer.IsSuccessStatusCode);
        // The failure body is read as the shared Response type, and its Message must match this
        // text exactly.
        Assert.Equal("No staff member or parent has this mobile number", (await answer.Content.ReadFromJsonAsync<CYRODEX.Shared.Dtos.Response.Response>())!.Message);
        // Since registration failed, logging in with that number and password must fail too.
        Assert.False((await Http.PostAsJsonAsync("authorization/api/1/Account/login", new { userName = "9801000061", password = "Pass@123" })).IsSuccessStatusCode);
    }

    /// <summary>
    /// A user's menus come from the permissions last saved for its roles, with each main menu
    /// bringing all its sub menus.
    /// </summary>
    [Fact]
    public async Task AUserRegisteredInTheAppHasTheMenusOfItsRolesLastSavedPermissions()
    {
        // The role screen saves the main menus ticked, without their sub menus: a main menu gives its sub menus.
        await new AuthService(Http, null!, null!, null!).UserRegisterAsync(new DtoForUserRegister { UserName = "9800000004", MobileNo = "9800000004", Password = "Dipak@123" });
        var dipak = (await (await Http.PostAsJsonAsync("authorization/api/1/Account/login", new { userName = "9800000004", password = "Dipak@123" })).Content.ReadFromJsonAsync<DtosForOrgnAuthResponse>())!;
        var permissions = new PermissionClient(Http);
        // Before any role is assigned, the new user has no menus.
        Assert.Empty(await permissions.GetUserPermissionsAsync(dipak.UserId!, "", Guid.Empty));

        var role = Guid.NewGuid();
        await new TenantRoleClient(Http).CreateTenantRoleAsync(new TenantRolesDto { RoleId = role, RoleName = "Storekeeper" });
        await new TenantRolesUserClient(Http).AddUserToRoleAsync([new TenantUserRolesDto { RoleId = role, UserId = Guid.Parse(dipak.UserId!) }]);
        // The permissions of a seeded user, used here as the full list of applications and menus,
        // supply the ids for the save below.
        var all = await permissions.GetUserPermissionsAsync("0f5a7c1e-1111-4a5b-9c01-000000000001", "", Guid.Empty);
        foreach (var keys in new[] { new[] { "homework", "accountingReports" }, ["homework"] })
            await permissions.SaveRolePermissionsAsync(new DtoForPermissions { RoleId = role.ToString(), OfficePermissions = [new DtoForOfficePermission { OfficeId = 1, OfficeApplications =
                [.. all.Select(a => new OfficeApplicationsPermission { Application = a.Application, ApplicationMenus = [.. a.ApplicationMenus.Where(m => keys.Contains(m.Key)).Select(m => new DtoForMainMenus { MainMenuId = m.MainMenuId, Key = m.Key })] }).Where(a => a.ApplicationMenus.Count > 0)] }] });

        // Saved twice, first with two main menus and then with one; the second save replaces the
        // first for the role.
        var menus = await permissions.GetUserPermissionsAsync(dipak.UserId!, "", Guid.Empty);
        // Only the menu of the last save is left, so the earlier save's second menu is gone.
        Assert.Equal(["homework"], menus.SelectMany(a => a.ApplicationMenus).Select(m => m.Key));
        // The menu comes back with the same sub menu ids as in the full list, though the save sent
        // none.
        Assert.Equal(all.SelectMany(a => a.ApplicationMenus).Single(m => m.Key == "homework").ApplicationSubMenus.Select(s => s.SubMenuId), menus.Single().ApplicationMenus.Single().ApplicationSubMenus.Select(s => s.SubMenuId));
    }

    /// <summary>
    /// A student is registered with a class and year, and is joined to the parent found by the
    /// father's mobile number, listed among that parent's students with her class history.
    /// </summary>
    [Fact]
    public async Task ARegisteredStudentKeepsItsYearAndJoinsItsParentWithItsClassHistory()
    {
        var students = new StudentInfoesClient(Http);
        // The first registration sends no parent id; the mobile number matches the seeded parent
        // 1.
        await students.InsertAsync(new DtoForStudentRegistration
        {
            StudentInfoes = new() { FirstName = "Ram", LastName = "Parent", OfficeId = 1, Email = "ram@allevik.test" },
            StudentDetails = new() { ClassId = 1, SectionId = 1, ShiftId = 1, AYearId = 1 },
            // The form sends no parent id: the father's mobile number finds the parent.
            StudentParent = new() { PFirstName = "Pawan", MobileNo = "9800000003" },
        });
        await students.InsertAsync(new DtoForStudentRegistration
        {
            StudentInfoes = new() { FirstName = "Gita", LastName = "Rai", OfficeId = 1 },
            StudentDetails = new() { ClassId = 1, SectionId = 1, ShiftId = 1, AYearId = 1 },
            StudentParent = new() { PFirstName = "Hari", PLastName = "Rai", MobileNo = "9800000009" },
        });

        var ram = (await students.GetStudentInfoListAsync(1, 1, 1, 0)).Single(s => s.FirstName == "Ram");
        Assert.Equal("One", ram.ClassName);
        var family = await new ParentClient(Http).ParentWithStudentsProfileAsync(1);
        // Parent 1 lists the seeded student first and then the new one, in registration order.
        Assert.Equal(["Sita", "Ram"], family.StudentsProfile.Select(s => s.FirstName));
        // The new student's single academic history entry names class id 1 as its class.
        Assert.Equal("One", family.StudentsProfile[1].AcademicHistories.Single().ClassName);
        // The second registration's parent is found by mobile number and has only that student.
        Assert.Equal(["Gita"], (await new ParentClient(Http).ParentWithStudentsProfileAsync("9800000009")).StudentsProfile.Select(s => s.FirstName));
    }

    /// <summary>
    /// A registered student shows up on the dashboard list, gets a thirteen-digit id card number
    /// and a parent detail with the zone filled in.
    /// </summary>
    [Fact]
    public async Task ARegisteredStudentListsAmongTheStudentsWithHerIdCardNumberAndHerParentsAddressLists()
    {
        var students = new StudentInfoesClient(Http);
        // The form saves a new student's details with the status Active.
        var id = await students.InsertAsync(new DtoForStudentRegistration
        {
            StudentInfoes = new() { FirstName = "Gita", LastName = "Rai", OfficeId = 1 },
            StudentDetails = new() { ClassId = 1, SectionId = 1, ShiftId = 1, AYearId = 1, IsActive = "C", Status = "Active" },
            StudentParent = new() { PFirstName = "Hari", PLastName = "Rai", MobileNo = "9800000009" },
        });

        // Status "C" matches the IsActive value sent at registration; the seeded student is listed
        // first, then the new one.
        var listed = await new CYRODEX.Client.Services.Dashboard.DashboardClient(Http).StudentListForDashboardAsync(new StudentSearchModel { YearId = 1, OfficeId = 1, Status = "C" });
        Assert.Equal(["Sita", "Gita"], listed!.Select(s => s.FirstName));
        // UniqueIdentity must be exactly thirteen digits, matched by the regular expression
        // anchored at both ends.
        Assert.Matches("^[0-9]{13}$", (await students.GetStudentMainInfoAsync(id)).UniqueIdentity);
        Assert.NotNull((await students.GetStudentParentDetailAsync(id)).Zone);
    }

    /// <summary>
    /// A bulk detail save changes only the fields it carries; the class, section and other names
    /// already stored stay.
    /// </summary>
    [Fact]
    public async Task AStudentsDetailSavedOntoHerKeepsWhatTheDetailLeavesBlank()
    {
        var students = new StudentInfoesClient(Http);
        // Bulk Modification sends Sita's detail with a new roll number and no class name, year or status.
        await students.UpdateStudentsDetailAsync([new DtoForStudentDetail { StudentId = 1, ClassId = 1, SectionId = 1, GroupId = 1, ShiftId = 1, RollNo = 7 }]);

        var sita = Assert.Single(await students.GetStudentInfoListAsync(1, 1, 1, 0), s => s.FirstName == "Sita");
        // The roll number is updated while the class and section names, which the request never
        // sent, are still answered.
        Assert.Equal(("One", "A", (short)7), (sita.ClassName, sita.SectionName, sita.RollNo));
    }

    /// <summary>
    /// Registering a mobile number must leave the role list of staff id 2 at exactly one role.
    /// </summary>
    [Fact]
    public async Task RolesOfAUserAreNotThoseOfAUserWithoutEmail()
    {
        await Http.PostAsJsonAsync("authorization/api/1/userregister/register", new { userName = "9800000004", mobileNo = "9800000004", password = "Pass@123" });
        var roles = await Http.GetFromJsonAsync<JsonArray>("authorization/api/1/Account/scomsuserroles?scomsStaffId=2");
        // Assert.Single checks that the answer holds one role and returns it; the returned node is
        // cast to string and compared with the role name.
        Assert.Equal("Orgn Admin", (string?)Assert.Single(roles!));
    }
}
