/*
 * Renders the student profile and the parent profile against the signed-in test API, and checks
 * what they show, which requests they sent, which toasts they raised and which JS interop calls
 * they made. Data is seeded first through the same HTTP endpoints the screens read from. The
 * constructor fills shared ScomsConfig values only where they are unset (??=), so a value another
 * test class already assigned is kept. Each test signs in before it seeds or renders, and
 * StoreStudentAsync must run before the profile renders, because the profile loads its student on
 * first render.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.ParentProfile;
using Allevik.Scoms.Students.Components.StudentProfile;
using Bunit;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>A student's profile and the parent profile that lists the parent's students.</summary>
public class StudentProfileComponentTests : SignedInScreenTest
{
    public StudentProfileComponentTests()
    {
        // Registered before any Render call, because bUnit does not allow services to be added
        // once the first component has been rendered.
        Services.AddScoped<DynamicLayoutStateHandler>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // The single "Active" entry matches the IsActive value that StoreStudentAsync writes into
        // the student's class detail.
        ScomsConfig.StudentStatusList ??= new() { ["Active"] = "Active" };
    }

    /// <summary>
    /// Writes student 9 with parent 1 and one active class detail through the update endpoint. The
    /// response is not checked, so a failed PUT shows up later as a profile heading that never gets
    /// the student's name.
    /// </summary>
    private async Task StoreStudentAsync() =>
        await Api.CreateClient().PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/updatestudentmain", new DtoForStudentMain
        {
            StudentID = 9, FirstName = "Hari", LastName = "Thapa", ParentId = 1,
            Parent = new DtoForParent { ParentId = 1, PFirstName = "Pawan", PLastName = "Parent", MobileNo = "9800000003" },
            StudentDetails = [new DtoForStudentDetail { StudentId = 9, ClassId = 1, ClassName = "One", SectionName = "A", AYearId = 1, IsActive = "Active" }]
        });

    [Fact]
    public async Task TheProfileShowsTheStudentUpdatesItsStatusAndOpensTheParent()
    {
        await SignInAsync("admin", "Admin@123");
        await StoreStudentAsync();
        var profile = Render<StudentProfileComponent>(p => p.Add(x => x.Id, 9).Add(x => x.ApplicationUrl, "students").Add(x => x.MenuUrl, "studentProfile"));
        profile.WaitForAssertion(() => Assert.Contains("Hari", profile.Find("h4").TextContent));
        // Sent holds entries of the form "METHOD path?query". This one proves the profile loaded
        // the Id it was given.
        Assert.Contains("GET /scomsinfo/api/1/studentinfoes/studentinfo?studentId=9", Sent);

        profile.FindAll("button").First(b => b.TextContent.Trim() == "Update Status").Click();
        // The selector accepts either a textarea or an input with the Reason placeholder.
        // WaitForAssertion retries until the dialog has rendered one of them.
        profile.WaitForAssertion(() => profile.Find("textarea, input[placeholder='Reason']").Input("Left the school"));
        profile.FindAll("button").First(b => b.TextContent.Trim() == "Update").Click();
        profile.WaitForAssertion(() => Assert.Contains("Status update successfully!", Toasts.Successes));
        // Recorded paths keep the casing they were sent with, so this entry is matched with its
        // capitalised segment, unlike the GET above.
        Assert.Contains(Sent, s => s.StartsWith("PUT /scomsinfo/api/1/StudentInfoes/updatestudentstatus"));

        profile.FindAll("button").First(b => b.QuerySelector("i.fa-comment-sms") != null).Click();
        // The SMS button collects the stored parent's mobile number, which is exactly one number
        // here.
        Assert.Equal(["9800000003"], profile.Instance.PhoneNumbers);

        profile.FindAll("button").First(b => b.QuerySelector("i.fa-eye") != null).Click();
        // Arguments are typed as object, so Equals compares the stored key and the string value
        // "1" without casting.
        profile.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "localStorage.setItem" && Equals(i.Arguments[0], "parentId") && Equals(i.Arguments[1], "1")));
    }

    [Fact]
    public async Task TheTransactionsTabHandsTheBalanceToTheProfileWhenAnswersArriveLater()
    {
        await SignInAsync("admin", "Admin@123");
        await StoreStudentAsync();
        // officeId and userYear are stored as short. The invoice and permission requests below
        // reuse office 1 and year 1.
        Store("officeId", (short)1);
        Store("userYear", (short)1);
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, vOfficeID = 1, IOfficeID = 1 });
        // Seeds one invoice line of 1500 without a receipt, which the balance assertion below
        // expects as the whole amount.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId=9&yearId=1", new DtoForTransactionProcessing
        {
            StudentId = 9, YearId = 1, Remarks = "Baisakh fees", InvoiceDetails = [new InvoiceDetail { Id = 1, Title = "Tuition", Amount = 1500 }]
        });
        // The signed-in user's real permissions, so the profile renders the tabs that user may
        // open.
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Dtos.Auth.OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        ScomsConfig.DevTenantId ??= Guid.NewGuid().ToString();
        // Set only after seeding, so the delayed answers apply to the requests the rendered
        // profile makes.
        AnswerLater = true;

        var profile = Render<StudentProfileComponent>(p => p.Add(x => x.Id, 9).Add(x => x.ApplicationUrl, "students").Add(x => x.MenuUrl, "studentprofile"));

        profile.WaitForAssertion(() => Assert.Contains("Baisakh fees", profile.Markup));
        profile.WaitForAssertion(() => Assert.Contains("Balance: 1500", profile.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task EveryTabOfTheSeedsProfileMenuOpens()
    {
        await SignInAsync("admin", "Admin@123");
        Store("officeId", (short)1);
        Store("userYear", (short)1);
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Dtos.Auth.OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        ScomsConfig.DevTenantId ??= Guid.NewGuid().ToString();
        // Assigned outright rather than with ??=, so every run sees all seven days.
        ScomsConfig.WeekDays = ["Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"];
        var profile = Render<StudentProfileComponent>(p => p.Add(x => x.Id, 1).Add(x => x.ApplicationUrl, "students").Add(x => x.MenuUrl, "studentprofile"));
        profile.WaitForAssertion(() => Assert.NotEmpty(profile.FindAll("button.scoms-tab")));

        // A tab that cannot open throws from its click.
        for (var tab = 0; tab < profile.FindAll("button.scoms-tab").Count; tab++)
            profile.FindAll("button.scoms-tab")[tab].Click();
    }

    [Fact]
    public async Task TheParentProfileListsTheParentsStudentsAndTheMothersNumber()
    {
        await SignInAsync("admin", "Admin@123");
        // This component takes its Id as a string, unlike the student profile's integer Id.
        var parent = Render<ParentProfileComponent>(p => p.Add(x => x.Id, "1").Add(x => x.ApplicationUrl, "students").Add(x => x.MenuUrl, "parentProfile"));
        parent.WaitForAssertion(() => Assert.Contains("Pawan", parent.Markup));
        // Requires exact equality of the paragraph text, so any extra whitespace or label wording
        // fails the test.
        Assert.Contains(parent.FindAll("p"), p => p.TextContent == "Mother's Mobile No.: 9800000005");
        Assert.Contains(Sent, s => s.StartsWith("GET /scomsinfo/api/1/Parents/parentwithstudentsprofilebyid"));
        Assert.Empty(Toasts.Errors);
    }
}
