/*
 * Checks the data the app starts with, as its own clients and a few raw HTTP calls return it: the
 * account tree, fee heads and rates, months, years, signed-in users and their menus and roles,
 * module records, the parent form's lookups, default print templates, staff and payroll setup, and
 * the tenant's payments. Each test gets a fresh factory, so every read sees only the seed plus
 * what that test itself wrote. SignInAsync posts the login request directly and returns the
 * deserialized response for tests that need a user id or office profile.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Services.Documentation;
using Allevik.Scoms.Shared.Services.Library;
using CYRODEX.Client.Services.Accounting;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Client.Services.General;
using CYRODEX.Client.Services.Notification;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

/// <summary>What a school has set up before its staff use the screens, as the API stand-in's seed gives it to the app's clients.</summary>
public class ApiSeedTests : IDisposable
{
    private readonly WebApplicationFactory<Program> factory = new();
    private HttpClient Http => factory.CreateClient();

    public void Dispose() => factory.Dispose();

    /// <summary>
    /// The response body is deserialized without checking the status code, so a failed sign-in
    /// shows up as missing or default fields rather than as an exception here.
    /// </summary>
    private async Task<DtosForOrgnAuthResponse> SignInAsync(string user, string password) =>
        (await (await Http.PostAsJsonAsync("authorization/api/1/Account/login", new { userName = user, password })).Content.ReadFromJsonAsync<DtosForOrgnAuthResponse>())!;

    [Fact]
    public async Task AccountsFeeRatesMonthsAndTheCurrentYearsAreSetUp()
    {
        var tree = new AccTreeClient(Http);
        // Each named head is resolved to its account id, and that account must have at least one
        // child in the tree.
        foreach (var head in new[] { "FASSETS", "STOCK" })
            Assert.NotEmpty(await tree.GetAccTreeListAsync((await tree.GetManageHeadAsync(head)).AccountId));
        // Every fee head's AccountId must be one of account 9's children in the tree.
        var incomeLedgers = await tree.GetAccTreeListAsync(9);
        var feeHeads = await new IncomeTypeClient(Http).GetIncomeTypesAsync();
        Assert.All(feeHeads, h => Assert.Contains(incomeLedgers, l => l.AccountId == h.AccountId));
        // Fee rate headings must match the fee head names in both content and order.
        Assert.Equal(feeHeads.Select(h => h.Name), (await new BillingClient(Http).GetFeeRatesAsync(1, 1, 1, 1, 1))!.Select(r => r.Heading));
        Assert.All(await new MonthClient(Http).GetMonthsAsync(), m => Assert.Equal(1, m.LevelID));

        Assert.Equal("2083", Assert.Single(await new YearClient(Http).YearsAsync()).SYear);
        // The fiscal year with the highest FYearId is taken as the current one.
        Assert.Equal("2083/2084", (await new FiscalYearClient(Http).FiscalYearsAsync()).MaxBy(y => y.FYearId)!.FBsYear);
        // The school is Nepali: its offices' approver, and Nepal's number (the accounting screens then show Nepali dates).
        var school = (await SignInAsync("admin", "Admin@123")).TenantOfficesProfile!;
        // The signed-in school must have exactly one office, whose approver is user 2, and its
        // country must be Nepal.
        Assert.Equal(((short)2, (int)Countries.Nepal), (school.UserOfficeDetails.Single().ApprovedBy, school.CountryId));
    }

    [Fact]
    public async Task MenusAndRolesGiveTheScreensTheirEntries()
    {
        var admin = await SignInAsync("admin", "Admin@123");
        var menus = await new CYRODEX.Client.Services.Auth.PermissionClient(Http).GetUserPermissionsAsync(admin.UserId!, "", Guid.Empty);
        var students = menus.Single(a => a.Application.Key == "students");
        Assert.Equal("ParentProfileComponent", students.ApplicationMenus.Single(m => m.Key == "parentProfile").Components.Single().ComponentName);
        Assert.Contains(students.ApplicationMenus.SelectMany(m => m.ApplicationSubMenus).Single(s => s.Key == "library").Actions, a => a.Key == "bookRequestAction");
        var supports = menus.SelectMany(a => a.ApplicationMenus).SelectMany(m => m.ApplicationSubMenus).Where(s => s.Key.EndsWith("Support")).ToList();
        // Exactly seven submenus end in "Support", and each one has exactly these two actions in
        // this order.
        Assert.Equal(7, supports.Count);
        Assert.All(supports, s => Assert.Equal(["OnAddTicket", "LoadIssueReportsAsync"], s.Actions.Select(a => a.Function)));

        Assert.Contains("General Employee", (await Http.GetFromJsonAsync<List<string>>("authorization/api/1/Account/userroles?userName=teacher"))!);
        // The teacher's screens offer every operation they check (a meeting's Create and Update among them).
        var meetings = (await new CYRODEX.Client.Services.Auth.PermissionClient(Http).GetUserPermissionsAsync((await SignInAsync("teacher", "Teacher@123")).UserId!, "", Guid.Empty)).SelectMany(a => a.ApplicationMenus).SelectMany(m => m.ApplicationSubMenus).First(s => s.Key == "meetings");
        // The teacher's meetings submenu must list every PermissionType value, in declaration
        // order.
        Assert.Equal(Enum.GetValues<PermissionType>(), meetings.OperationPermissions);
    }

    [Fact]
    public async Task ModulesStartFromTheirSetUp()
    {
        var staff = await Http.GetFromJsonAsync<List<CYRODEX.Shared.HRM.DtoForEmployeeDashboard>>("allevikhrm/api/1/EmployeeInfo/employeeinfoes?officeId=1&statusId=1");
        Assert.Equal("Driver", staff!.Single(s => s.GroupId == 1).PositionName);
        // Every subject code must parse as an integer.
        Assert.All((await new SubjectService(Http).SubjectsAsync())!, s => Assert.True(int.TryParse(s.SCode, out _)));
        // Borrowing limits must come back in exactly this member type order.
        Assert.Equal([MemberType.Staff, MemberType.Student, MemberType.Employee], (await new BorrowingLimitsClient(Http).GetBorrowingLimitsAsync()).Select(l => l.MemberType));
        Assert.Equal(2, (await new IndividualBookClient(Http).GetIndividualBooksAsync(1))!.Count(c => c.BookStatus == BookStatus.Available));

        var documents = new DocumentClient(Http);
        var chapter = (await documents.GetDocumentChaptersAsync(false)).First();
        Assert.True((await documents.GetDocumentContentAsync(chapter.Id, false)).IsPublish);
        // First throws if the audit trail has no activity in the given range, so the range must
        // include a seeded entry.
        var activity = (await new UserActivityClient(Http).AuditTrialDashAsync(Guid.Empty, Guid.Empty, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31))).First();
        Assert.NotNull((await new UserActivityClient(Http).GetActivityDetailsAsync(activity.Id))!.Values);
        var leave = Assert.Single(await new LeaveRequestClient(Http).GetLeaveRequestsByRequesterAsync(1, RequesterType.Employee));
        Assert.Equal(LeaveStatus.Pending, leave.RequestStatus);
    }

    [Fact]
    public async Task TheParentsFormFindsTheParentsMotherAddressAndItsLists()
    {
        var parent = await new ParentClient(Http).ParentProfileAsync("9800000003");
        Assert.Equal(("Maya", "9800000005"), (parent.MFirstName, parent.MMobileNo));
        Assert.True(parent is { ZoneID: > 0, DistrictID: > 0, VdcID: > 0 });
        var address = (await new AddressClient(Http).GetAddressAsync("Kathmandu")).First();
        // The parent and address DTOs use different integer widths, so both sides are cast before
        // the ids are compared.
        Assert.Equal((parent.VdcID, (int)parent.DistrictID, (int)parent.ZoneID), ((short)address.VdcId, address.DistrictId, address.ZoneId));
        Assert.NotEmpty(await new ReligionClient(Http).GetReligionsAsync());
        Assert.NotEmpty(await new StudentCastClient(Http).GetStudentCastsAsync());
        Assert.NotEmpty((await Http.GetFromJsonAsync<List<DtoForNationality>>("general/api/1/Nationality/getnationalities"))!);
    }

    /// <summary>
    /// Each template type runs as its own case, and every one of them must have a default template.
    /// </summary>
    [Theory]
    [InlineData(TemplateType.Voucher), InlineData(TemplateType.Bill), InlineData(TemplateType.Performa), InlineData(TemplateType.SalesInvoice)]
    [InlineData(TemplateType.AdmitCardDesign), InlineData(TemplateType.IdCard), InlineData(TemplateType.BusCard), InlineData(TemplateType.BirthdayCard), InlineData(TemplateType.StaffBirthday)]
    public async Task PrintsAndCardsFindTheirDefaultTemplate(TemplateType type)
    {
        var templates = new TemplateDesignClient(Http);
        var template = await templates.GetDefaultTemplateAsync(1, type);
        Assert.NotEmpty(template.ReceiptTemplate);
        Assert.Equal((short)(int)type, template.TemplateMaster.TemplateType);
        // Looking the template up again by its master id must return as many receipt template
        // lines as looking it up by type did.
        Assert.Equal(template.ReceiptTemplate.Count, (await templates.GetDefaultTemplateAsync(1, template.TemplateMaster.MasterId)).ReceiptTemplate.Count);
        // The bulk card prints take the default master of their type from the list, then its details.
        var master = (await templates.GetTemplateDesignListAsync(1)).Single(m => m.TemplateType == (short)(int)type && m.IsDefault);
        Assert.NotEmpty(await templates.GetTemplateDetailByMasterIdAsync(master.MasterId));
    }

    [Fact]
    public async Task StaffGroupsOfficesTaxSlabsPayrollAccountsAndTheSmsTokenAreSetUpAndMenusCarryTheSubmitActions()
    {
        var staff = await new CYRODEX.Client.Services.HRM.EmployeeInfoClient(Http).EmployeeInfoesAsync(1);
        Assert.Equal(["Tara"], staff.Where(s => s.GroupId == 2).Select(s => s.FirstName));
        Assert.Equal("Main Campus", Assert.Single(await new UserOfficeClient(Http).GetUserOfficesAsync(1)).OfficeName);
        // Exactly six income tax slabs must belong to fiscal year 2.
        Assert.Equal(6, (await new CYRODEX.Client.Services.HRM.StaffConfigurationClient(Http).GetIncomeTaxLimitListAsync(2)).Count(t => t.FYearId == 2));
        Assert.Equal(["F", "F", "A", "A"], (await new CYRODEX.Client.Services.HRM.SalarySetUpClient(Http).GetFundAllowAcListAsync()).Select(a => a.Type));
        // The token is read from the raw JSON, because the check only needs the one field.
        Assert.Equal("allevik-demo-sms-token", (string?)(await Http.GetFromJsonAsync<System.Text.Json.Nodes.JsonObject>("authorization/api/1/client/clientinfo"))!["smsToken"]);

        var admin = await SignInAsync("admin", "Admin@123");
        var subMenus = (await new CYRODEX.Client.Services.Auth.PermissionClient(Http).GetUserPermissionsAsync(admin.UserId!, "", Guid.Empty))
            .SelectMany(a => a.ApplicationMenus).SelectMany(m => m.ApplicationSubMenus).ToList();
        // Each pair names a submenu key and the action function that submenu must offer.
        foreach (var (key, function) in new[] { ("subjectSelection", "SubmitStudentSubjectAsync"), ("evaluationClassSetup", "OnEvaluationSubmit"), ("marksDerivation", "UpdateMarksDerivationAsync") })
            Assert.Contains(subMenus.Single(s => s.Key == key).Actions, a => a.Function == function);
    }

    [Fact]
    public async Task TheSchoolIsAClientWithTwoPaymentsOfTheFiscalYear()
    {
        var school = Assert.Single(await new CYRODEX.Client.Services.Auth.ClientService(Http).ScomsClientListAsync());
        var transactions = new CYRODEX.Client.Services.Auth.TenantTransactionClient(Http);
        var payments = await transactions.GetTransactionDetailsAsync(school.OrgnId, 2);
        Assert.Equal([TenantTransactionType.Payment, TenantTransactionType.Payment], payments.Select(p => p.TransactionType));
        // A single transaction's total must equal the credit amount of the second payment in the
        // list.
        Assert.Equal(payments[1].CrAmount, (await transactions.GetTransactionDetailAsync(school.OrgnId, payments[1].TransactionId)).TotalAmount);
    }

    [Fact]
    public async Task JobDetailsOfferTheActiveDesignationsSeededAndSaved()
    {
        var designations = new CYRODEX.Client.Services.HRM.DesignationClient(Http);
        await designations.SubmitDesignationAsync(new DtoForStaffDesignation { PositionName = "Accountant" });
        // Only the twentieth constructor argument, the designation client, is supplied.
        // GetDesignationsAsync must therefore rely on that client alone, and it returns the two
        // seeded designations followed by the newly saved one.
        var service = new Allevik.Scoms.Shared.Services.MasterDataService(null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!,
            null!, null!, null!, null!, null!, null!, designations, null!, null!, null!);
        Assert.Equal(["Teacher", "Principal", "Accountant"], (await service.GetDesignationsAsync()).Select(d => d.PositionName));
    }
}
