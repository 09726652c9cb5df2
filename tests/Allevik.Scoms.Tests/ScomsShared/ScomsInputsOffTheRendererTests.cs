using System.Net.Http.Json;
using Allevik.Scoms.HRM.Components.Setup;
using Allevik.Scoms.Library.Components.BookIssue;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Services.Library;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The shared inputs raise their callbacks on the renderer's thread when the script call or the
/// parent's handler before them completes elsewhere, as over a device's web view.</summary>
public class ScomsInputsOffTheRendererTests : SignedInScreenTest
{
    [Fact]
    public async Task ADigitTypedIntoALettersOnlyFieldIsDroppedAndTheNameSaved()
    {
        await SignInAsync("admin", "Admin@123");
        // Recording setInputValue captures the text the field writes back, and leaves the call
        // pending until the test completes it.
        var written = JSInterop.SetupVoid("setInputValue", _ => true);

        var screen = Render<DepartmentComponent>(p => p.Add(c => c.ShowStaticActions, true).Add(c => c.PageSize, 10));
        screen.WaitForAssertion(() => Assert.Contains("GET /allevikhrm/api/1/Departments/departments", Sent));
        screen.FindComponents<ScomsButton>().First(b => b.Instance.Title == "Add Department").Find("button").Click();
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindAll("input[placeholder='Department Name']")));
        var typed = screen.Find("input[placeholder='Department Name']").InputAsync("Science1");
        // The script writes the trimmed text back and answers from another thread.
        await Task.Run(() => written.SetVoidResult());
        await typed;

        // The second argument is the text written back, with the digit already removed.
        screen.WaitForAssertion(() => Assert.Equal("Science", Assert.Single(written.Invocations).Arguments[1]));
        // Add stays disabled until the cleaned name reaches the form, so the test waits for it to
        // enable before clicking.
        screen.WaitForAssertion(() => Assert.False(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").HasAttribute("disabled")));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();
        screen.WaitForAssertion(() => Assert.Contains("Department saved successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForStaffDepartment>>("allevikhrm/api/1/Departments/departments");
        Assert.Contains(saved!, x => x.DepartmentName == "Science");
    }

    [Fact]
    public async Task AMemberCodeLooksUpTheMemberWhenTheAnswerComesLater()
    {
        // Registers every class in the library services namespace under each interface it
        // implements, so the dashboard's clients resolve.
        foreach (var type in typeof(BookFlowClient).Assembly.GetTypes().Where(t => t.Namespace == typeof(BookFlowClient).Namespace && t.IsClass))
            foreach (var contract in type.GetInterfaces())
                Services.AddScoped(contract, type);
        var subMenuId = Guid.NewGuid();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // Permissions give the book issue menu an Issue Book action for this submenu, which the
        // dashboard renders as a button.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/library" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/bookissue", ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = subMenuId,
                    Actions = [new DtoForActions { Title = "Issue Book", Function = "OnIssueBookBtnClicked" }] }] }]
            }
        ];
        await SignInAsync("admin", "Admin@123");
        // AnswerLater is set after sign-in, so only the screen's own requests are answered late.
        AnswerLater = true;

        var screen = Render<BookIssueDashboardComponent>(p => p.Add(c => c.SubMenuId, subMenuId).Add(c => c.ApplicationUrl, "library").Add(c => c.MenuUrl, "bookissue"));
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindComponents<ScomsButton>()));
        screen.FindComponents<ScomsButton>().First(b => b.Instance.Title == "Issue Book").Find("button").Click();
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindComponents<ScomsNumericTextBox<int>>()));
        var memberCode = screen.FindComponents<ScomsNumericTextBox<int>>().First(b => b.Instance.Label == "Member Code").Find("input");
        memberCode.Input("1");
        // Typing fills the value and the change event triggers the member lookup.
        await memberCode.ChangeAsync("1");

        // The member's name appears only after the late answer has been applied.
        screen.WaitForAssertion(() => Assert.Contains("Sita Parent", screen.Markup));
        Assert.Empty(Toasts.Errors);
    }
}
