using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Homework;
using Allevik.Scoms.Students.Components.StudentProfile;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The homework job: the teacher adds a homework for the class assigned to them, the class's parents see it.</summary>
public class HomeworkJobTests : SignedInScreenTest
{
    [Fact]
    public async Task TeacherAddsHomeworkForTheirClassAndThePupilsHomeworkTabListsIt()
    {
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
        await SignInAsync("teacher", "Teacher@123");
        Store("officeDetails", new { OfficeId = 1, TypeId = 1, Name = "Main Campus" });
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        var subMenuId = MenuService.GetSubMenuIdFromKey("academic", "homework", "homeworkComponent");

        // Both lists open on today's homework.
        var today = NepDate.NepaliDate.Now.ToString();
        var screen = Render<HomeworkComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "homework").Add(x => x.SubMenuId, subMenuId));
        screen.WaitForAssertion(() => Assert.Contains($"GET /general/api/1/Assignments/assignmentbysection?classId=1&sectionId=1&fromDate={today}&toDate={today}", Sent));
        Assert.Empty(Toasts.Errors);

        // The Add action of the menu opens the form on the teacher's class with the subjects they teach in it.
        screen.WaitForAssertion(() => screen.Find("button:has(i.fa-plus)").Click());
        screen.WaitForAssertion(() => Assert.Contains("GET /allevikhrm/api/1/EmployeeInfo/getteachersubjects?staffId=1&officeId=1&ayearId=1", Sent));
        screen.WaitForAssertion(() => screen.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click());
        screen.WaitForAssertion(() => Assert.Contains("Assignment saved successfully", Toasts.Successes));
        Assert.Empty(Toasts.Errors);

        // Opened again, the teacher's list and the pupil's homework tab (class One, section A) show it at once.
        var reopened = Render<HomeworkComponent>(p => p.Add(x => x.ApplicationUrl, "academic").Add(x => x.MenuUrl, "homework").Add(x => x.SubMenuId, subMenuId));
        var tab = Render<StudentHomeworkComponent>(p => p.Add(x => x.ClassId, (short)1).Add(x => x.SectionId, (short)1));
        reopened.WaitForAssertion(() => reopened.Find("span.badge.bg-success"));
        tab.WaitForAssertion(() => tab.Find("span.badge.bg-success"));
        Assert.Empty(Toasts.Errors);
    }
}
