/*
 * Walks the examination setup screens through the admin's jobs in bUnit, with the real
 * MasterDataService reading the school's data from the test API. A test may first seed records by
 * posting straight to the API. It then calls OpenAsync, which writes the menu permissions, signs
 * in, stores the token, office and year, and renders the screen through DynamicComponent. Because
 * answers come in later, every step waits with WaitForAssertion, and the screen's requests are
 * checked through Sent. Toast messages show whether a save or delete succeeded, and no error toast
 * may appear.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Examination.Components.Setup;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The examination setup jobs as the admin does them, with the school's master data from the API and its answers
/// arriving off the renderer's thread, as on a device.</summary>
public class ExaminationJobTests : SignedInScreenTest
{
    /// <summary>
    /// Shared by the permission entry and the screen parameters, so the screen finds its submenu
    /// and the actions on it.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    public ExaminationJobTests()
    {
        // The real master data service, so the class and exam type lists come from the API instead
        // of a stub.
        Services.AddScoped<Allevik.Scoms.Shared.Interface.IMasterDataService, MasterDataService>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
    }

    /// <summary>The screen opened from a submenu whose actions call the named methods (button class "btn-" + name).</summary>
    private async Task<IRenderedComponent<DynamicComponent>> OpenAsync(Type screen, params string[] actions)
    {
        // Static configuration. The single permission grants read, create, edit and delete, and
        // each named action becomes a button that tests click by its btn- class.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/examination", Key = "examination" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [.. actions.Select(a => new DtoForActions { Title = a, Function = a, ButtonClass = "btn-" + a })],
                        OperationPermissions = [PermissionType.Read, PermissionType.Create, PermissionType.Edit, PermissionType.Delete] }] }]
            }
        ];
        await SignInAsync("admin", "Admin@123");
        // The sign-in's token is kept in storage as authToken, next to the office and year ids of
        // 1 that the expected request paths carry.
        Store("authToken", Login["Token"]!.GetValue<string>());
        Store("officeId", 1);
        Store("userYear", 1);
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        // Chained assignment: both static settings become 1.
        ScomsConfig.UserYear = ScomsConfig.OfficeId = 1;
        AnswerLater = true;
        return Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "examination", ["MenuUrl"] = "setup" }));
    }

    private bool WasSent(string request)
    {
        // Sent is read under a lock on itself, since requests may be recorded while the screen
        // works off the renderer's thread. A prefix match lets a request be checked by the start
        // of its query string.
        lock (Sent) return Sent.Any(s => s.StartsWith(request));
    }

    [Fact]
    public async Task AClassSubjectIsEditedByItsCsIdAndDeleted()
    {
        // A class subject with CsId 7 is posted directly, so the edit must fetch it by that id.
        await Api.CreateClient().PostAsJsonAsync("examination/api/1/ClassSubject/submitclasssubject",
            new { csId = 7, subjectId = 1, subjectName = "English", sCode = "ENG", classId = 1, yearId = 1, officeId = 1 });
        // Opened with no actions, so the grid's own Edit and Delete buttons are used.
        var cut = await OpenAsync(typeof(ClassSubjectsComponent));

        cut.WaitForAssertion(() => cut.Find("button[title=Edit]").Click());
        cut.WaitForAssertion(() => Assert.Contains("Edit Class Subject", cut.Markup));
        // Opening the edit dialog requests the subject's details by its CsId, 7.
        cut.WaitForAssertion(() => Assert.True(WasSent("GET /examination/api/1/ClassSubject/classsubjectinfo?id=7")));
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click());
        cut.WaitForAssertion(() => Assert.Contains("Class Subject updated successfully", Toasts.Successes));
        // After the update, a dialog with a No button appears; No is pressed before the delete is
        // tried.
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "No").Click());

        cut.WaitForAssertion(() => cut.FindAll("button[title=Delete]").First().Click());
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Delete").Click());
        cut.WaitForAssertion(() => Assert.Contains("Subject English deleted successfully", Toasts.Successes));
        // After the delete, the subject code disappears from the grid.
        cut.WaitForAssertion(() => Assert.DoesNotContain("ENG", cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheExamRoutineIsMadeForAClassWithoutGroups()
    {
        // Class Two has English and no group type in use.
        var api = Api.CreateClient();
        // Group 2 of class Two is posted as inactive, so the class has no group in use and its
        // routine requests carry groupId=0.
        await api.PostAsJsonAsync("general/api/1/Groups/submitgroup", new { groupID = 2, groupType = "General", officeId = 1, classID = 2, isActive = false });
        await api.PostAsJsonAsync("examination/api/1/ClassSubject/submitclasssubject", new { subjectId = 1, subjectName = "English", classId = 2, yearId = 1, officeId = 1 });
        await api.PostAsJsonAsync("examination/api/1/ExamRoutine/submit",
            new[] { new { subjectId = 1, subjectName = "English", classId = 2, examTypeId = 1, officeId = 1, ayearId = 1, groupId = 0 } });
        // Only the update action is granted; its button is clicked by its btn- class below.
        var cut = await OpenAsync(typeof(ExamRoutineComponent), "OpenUpdateConfirmationDialog");

        cut.WaitForAssertion(() => cut.Find("input[placeholder='Class']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Two")).Click());
        cut.WaitForAssertion(() => Assert.True(WasSent("GET /examination/api/1/ExamRoutine/list?officeId=1&yearId=1&examTypeId=1&classId=2&groupId=0")));
        var picker = cut.WaitForComponent<DatePickerComponent>();
        // The date is given through the picker's OnSelect callback, run with InvokeAsync on the
        // renderer's dispatcher rather than typed into the picker.
        await picker.InvokeAsync(() => picker.Instance.OnSelect.InvokeAsync("2082/09/10"));
        cut.Find("button.btn-OpenUpdateConfirmationDialog").Click();
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Yes").Click());

        cut.WaitForAssertion(() => Assert.Contains("Exam routine updated successfully", Toasts.Successes));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AMarksDerivationAddedInTheGridIsSavedForTheClass()
    {
        var cut = await OpenAsync(typeof(MarksDerivationComponent), "UpdateMarksDerivationAsync");

        cut.WaitForAssertion(() => cut.Find("input[placeholder='Derived Exam Type']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("First Terminal")).Click());
        // Input and then Change are raised on the Th field, so the value reaches the row whichever
        // event the field is bound to.
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Th']").Input("40"));
        cut.Find("input[placeholder='Th']").Change("40");
        // Exactly one enabled plus button is expected once the exam type and Th are set; clicking
        // it adds the row to the grid.
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.InnerHtml.Contains("fa-plus") && !b.HasAttribute("disabled")).Click());
        cut.WaitForAssertion(() => cut.Find("button.btn-UpdateMarksDerivationAsync").Click());

        cut.WaitForAssertion(() => Assert.Contains("Marks derivation updated successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Scoms.DtoForMarkDerivation>>(
            "examination/api/1/MarkDerivation/derivations?classId=1&examTypeId=1&officeId=1");
        // ClassIds is compared as a list of shorts that holds only class 1.
        Assert.Equal([(short)1], saved!.Single().ClassIds);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AMarksDerivationSavedTwiceKeepsItsOneClass()
    {
        var cut = await OpenAsync(typeof(MarksDerivationComponent), "UpdateMarksDerivationAsync");
        // Adds a First Terminal row with Th 40 to the grid, then saves it.
        AddFirstTerminalRow(cut);
        cut.WaitForAssertion(() => cut.Find("button.btn-UpdateMarksDerivationAsync").Click());
        cut.WaitForAssertion(() => Assert.Contains("Marks derivation updated successfully", Toasts.Successes));

        // The first save has reloaded the rows from the API before the second one starts.
        cut.WaitForAssertion(() => Assert.False(cut.FindComponent<MarksDerivationComponent>().Instance.IsSubmitButtonDisabled));
        cut.Find("button.btn-UpdateMarksDerivationAsync").Click();

        // Two success toasts confirm that both saves went through, yet the derivation still lists
        // class 1 once, so resaving does not add the class again.
        cut.WaitForAssertion(() => Assert.Equal(2, Toasts.Successes.Count(s => s == "Marks derivation updated successfully")));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Scoms.DtoForMarkDerivation>>(
            "examination/api/1/MarkDerivation/derivations?classId=1&examTypeId=1&officeId=1");
        Assert.Equal([(short)1], saved!.Single().ClassIds);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AMarksDerivationNotYetSavedIsDeletedFromTheGridOnly()
    {
        var cut = await OpenAsync(typeof(MarksDerivationComponent), "UpdateMarksDerivationAsync");
        AddFirstTerminalRow(cut);

        // The row was never saved, so deleting it must only remove it from the grid, and no delete
        // request may reach the API.
        cut.WaitForAssertion(() => cut.Find("button[title=Delete]").Click());

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("button[title=Delete]")));
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST /examination/api/1/MarkDerivation/delete"));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Shared steps that add a First Terminal row with Th 40 to the grid without saving it.
    /// </summary>
    private static void AddFirstTerminalRow(IRenderedComponent<DynamicComponent> cut)
    {
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Derived Exam Type']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("First Terminal")).Click());
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Th']").Input("40"));
        cut.Find("input[placeholder='Th']").Change("40");
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.InnerHtml.Contains("fa-plus") && !b.HasAttribute("disabled")).Click());
    }
}
