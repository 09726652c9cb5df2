using System.Net.Http.Json;
using Allevik.Scoms.HRM.Components.Setup;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class HrmScreenTests : SignedInScreenTest
{
    public HrmScreenTests()
    {
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<StateContainerService>();
        Services.AddScoped<StaffGridStateHandler>();
    }

    [Fact]
    public async Task DepartmentEntrySavesTheNewDepartment()
    {
        await SignInAsync("admin", "Admin@123");

        var screen = Render<DepartmentComponent>(p => p.Add(c => c.ShowStaticActions, true).Add(c => c.PageSize, 10));
        screen.WaitForAssertion(() => Assert.Contains("GET /allevikhrm/api/1/Departments/departments", Sent));
        await ClickAsync(screen, "Add Department");
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindAll("input[placeholder='Department Name']")));
        screen.Find("input[placeholder='Department Name']").Input("Science");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        screen.WaitForAssertion(() => Assert.Contains("Department saved successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForStaffDepartment>>("allevikhrm/api/1/Departments/departments");
        Assert.Contains(saved!, x => x.DepartmentName == "Science");
    }

    /// <summary>Clicks the screen's button of that title (through its own OnClick).</summary>
    private static Task ClickAsync(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> screen, string title) =>
        screen.InvokeAsync(() => screen.FindComponents<ScomsButton>().First(b => b.Instance.Title == title).Instance.OnClick.InvokeAsync());
}
