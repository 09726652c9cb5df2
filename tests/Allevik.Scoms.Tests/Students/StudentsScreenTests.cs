/*
 * Drives the Students screen as opened from the hr staff-profile menu. It covers the parent search
 * leading into the admission form, saving a registration, prefilling the form for an unknown
 * number, and reloading the list when a filter changes. The constructor registers an HttpClient
 * whose RegistrationRecorder handler logs every request into Sent and keeps each insert body in
 * registrations, so tests can read back what the form posted field by field. OpenAsync signs in,
 * stores the office and year, loads permissions, renders the screen, and returns only after the
 * first dashboard POST and the Status input are present.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using Allevik.Scoms.Students.Components.Students;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The Students screen as the admin's menu opens it: registering a student through the parent search and
/// the admission form, and the list's filters.</summary>
public class StudentsScreenTests : SignedInScreenTest
{
    /// <summary>The body of each student registration the form sent.</summary>
    private readonly List<JsonObject> registrations = [];

    public StudentsScreenTests()
    {
        // The lambda reads AnswerLater on every request, so setting it after the screen opens
        // still delays later answers.
        Services.AddScoped(_ => Api.CreateDefaultClient(new RegistrationRecorder(Sent, registrations, () => AnswerLater)));
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // Assigned outright rather than with ??=, so the "Left" option always exists for the
        // filter test.
        ScomsConfig.StudentStatusList = new() { ["Active"] = "Active", ["Left"] = "Left" };
        ScomsConfig.Dsbr ??= ["Day Scholar", "Boarder"];
        ScomsConfig.StudentStatus ??= ["Active"];
    }

    private async Task<IRenderedComponent<StudentsComponent>> OpenAsync()
    {
        await SignInAsync("admin", "Admin@123");
        Store("officeId", (short)1);
        Store("userYear", (short)1);
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        // The screen receives the submenu id that the "students" key maps to under the hr
        // staff-profile menu, matching the permissions just loaded.
        var screen = Render<StudentsComponent>(p => p.Add(x => x.ApplicationUrl, "hr").Add(x => x.MenuUrl, "staffprofile")
            .Add(x => x.SubMenuId, MenuService.GetSubMenuIdFromKey("hr", "staffProfile", "students")));
        // Waiting for the first list load here means every later count of dashboard POSTs starts
        // at one.
        screen.WaitForAssertion(() => Assert.Contains("POST /scomsinfo/api/1/Dashboards/studentdashboard", Sent));
        screen.WaitForAssertion(() => screen.Find("input[placeholder='Status']"));
        return screen;
    }

    /// <summary>✓ → Regular → Proceed → the mobile number → Search → Yes: the admission form opens for that number.</summary>
    private static IRenderedComponent<StudentFormComponent> SearchParent(IRenderedComponent<StudentsComponent> screen, string mobile)
    {
        screen.Find("button:has(i.fa-check)").Click();
        screen.WaitForAssertion(() => Button(screen, "Proceed").Click());
        screen.WaitForAssertion(() => screen.Find("input[placeholder='Mobile Number']").Input(mobile));
        Button(screen, "Search").Click();
        screen.WaitForAssertion(() => Button(screen, "Yes").Click());
        // The form is captured inside the assertion because FindComponent throws until the dialog
        // has rendered it.
        IRenderedComponent<StudentFormComponent>? form = null;
        screen.WaitForAssertion(() => form = screen.FindComponent<StudentFormComponent>());
        form!.WaitForAssertion(() => form.Find("input[placeholder='First Name']"));
        return form;
    }

    /// <summary>
    /// Disabled buttons are skipped, so the first enabled button with the given trimmed text is
    /// clicked.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<StudentsComponent> screen, string text) =>
        screen.FindAll("button").First(b => b.TextContent.Trim() == text && !b.HasAttribute("disabled"));

    [Fact]
    public async Task AStudentOfTheFoundParentIsRegisteredWithTheParentSectionShiftAndEmail()
    {
        var screen = await OpenAsync();
        var form = SearchParent(screen, "9800000003");

        form.Find("input[placeholder='First Name']").Input("Gita");
        // The student's own contact number is left blank: it is optional.
        form.Find("input[placeholder=\"Student's Email\"]").Input("gita@allevik.test");
        // Fields with no simple text input are set on the component instance, inside the
        // renderer's dispatcher.
        await form.InvokeAsync(() =>
        {
            var f = form.Instance;
            (f.StudentInfoes.Dob, f.StudentInfoes.Gender, f.StudentDetails.FreeId) = ("2075-01-01", "Female", 1);
            // What the seed does not hold of the parent yet: the mother and the address.
            (f.ParentDetails.MFirstName, f.ParentDetails.MLastName, f.ParentDetails.MMobileNo) = ("Maya", "Parent", "9800000004");
            (f.ParentDetails.ZoneID, f.ParentDetails.DistrictID, f.ParentDetails.VdcID) = (1, 2, 3);
        });
        form.FindAll("button").First(b => b.TextContent.Trim() == "Next").Click();
        // Next must move the form to the academic tab before the Class input exists.
        form.WaitForAssertion(() => Assert.Equal("studentAcademicInfo", form.Instance.ActiveTabId));
        form.WaitForElement("input[placeholder='Class']").Click();
        form.WaitForAssertion(() => form.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "One").Click());
        // The class's first shift and section is chosen with it.
        form.WaitForAssertion(() => Assert.Equal("Morning - A", form.Instance.ShiftSection?.ShiftSection));
        form.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        form.WaitForAssertion(() => Assert.Contains("Student registered successfully", Toasts.Successes));
        // The form's dialog closes and the list is read again.
        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<StudentFormComponent>()));
        var sent = Assert.Single(registrations);
        // The body is read as JSON with camelCase names, so fields are reached by path and cast to
        // string or int, and a missing path yields null.
        Assert.Equal(("Pawan", "Parent", "9800000003"), ((string?)sent["studentParent"]?["pFirstName"], (string?)sent["studentParent"]?["pLastName"], (string?)sent["studentParent"]?["mobileNo"]));
        // The student's last name was never typed, yet it is expected to equal the parent's last
        // name.
        Assert.Equal(("Parent", "gita@allevik.test"), ((string?)sent["studentInfoes"]?["lastName"], (string?)sent["studentInfoes"]?["email"]));
        // Section 1 and shift 1 are the ids behind the first shift and section chosen with the
        // class.
        Assert.Equal((1, 1), ((int?)sent["studentDetails"]?["sectionId"], (int?)sent["studentDetails"]?["shiftId"]));
    }

    [Fact]
    public async Task ANewParentsFormStartsWithTheSearchedMobileNumber()
    {
        var screen = await OpenAsync();
        var form = SearchParent(screen, "9811111111");

        // Both the father's and the mother's mobile fields start with the number searched.
        Assert.Equal(("9811111111", "9811111111"), (form.Instance.ParentDetails.MobileNo, form.Instance.ParentDetails.MMobileNo));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ChangingAFilterReloadsTheListWhenAnswersArriveLater()
    {
        var screen = await OpenAsync();
        // Set after opening, so the first load was answered at once and only the reload is
        // delayed.
        AnswerLater = true;

        screen.Find("input[placeholder='Status']").Click();
        screen.WaitForAssertion(() => screen.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "Left").Click());

        screen.WaitForAssertion(() => Assert.Equal("Left", Services.GetRequiredService<StudentGridStateHandler>().StudentGridFilter.Status));
        // Exactly two dashboard POSTs are expected: the one made on opening and the one caused by
        // the filter change.
        Assert.Equal(2, Sent.Count(s => s == "POST /scomsinfo/api/1/Dashboards/studentdashboard"));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>The base test's recorder, keeping the body of each registration too.</summary>
    private sealed class RegistrationRecorder(System.Collections.Concurrent.ConcurrentQueue<string> sent, List<JsonObject> registrations, Func<bool> later) : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Logged before sending, with the path and query unescaped, so tests compare readable
            // text.
            sent.Enqueue($"{request.Method} {Uri.UnescapeDataString(request.RequestUri!.PathAndQuery)}");
            // The insert body is read before the request is sent. The response is buffered so its
            // content can still be read after this handler returns.
            var answer = Task.Run(async () =>
            {
                if (request.RequestUri!.AbsolutePath.EndsWith("studentinfoes/insert", StringComparison.OrdinalIgnoreCase))
                    registrations.Add((await request.Content!.ReadFromJsonAsync<JsonObject>(cancellationToken))!);
                // Delays each answer by 20 ms whenever AnswerLater is on.
                if (later()) await Task.Delay(20, cancellationToken);
                var response = await base.SendAsync(request, cancellationToken);
                await response.Content.LoadIntoBufferAsync(cancellationToken);
                return response;
            }, cancellationToken);
            // Answered before returning unless answers arrive later, as the base test's recorder does.
            return later() ? answer : Task.FromResult(answer.GetAwaiter().GetResult());
        }
    }
}
