using Allevik.Scoms.Students.Components.StudentProfile;
using Allevik.Scoms.Students.Components.Homework;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class ProbeTmp : SignedInScreenTest
{
    private static readonly Guid SubMenuId = Guid.NewGuid();
    public ProbeTmp()
    {
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<StateContainerService>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/students", Key = "students" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/profile", Key = "profile", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true, Actions = [],
                        OperationPermissions = [PermissionType.Read, PermissionType.View, PermissionType.Update, PermissionType.Create] }] }]
            }
        ];
    }

    [Theory]
    [InlineData(typeof(StudentAcademicDetailsComponent), "StudentId", 1)]
    [InlineData(typeof(StudentActivityComponent), "StudentId", 1)]
    [InlineData(typeof(StudentCalendar), "StudentId", "1")]
    [InlineData(typeof(StudentDepositComponent), "StudentId", 1)]
    [InlineData(typeof(StudentExamRoutineComponent), "ClassId", (short)1)]
    [InlineData(typeof(StudentHomeworkComponent), "ClassId", (short)1)]
    [InlineData(typeof(StudentInventoryComponent), "StudentId", 1)]
    [InlineData(typeof(StudentLearningComponent), "ClassId", 1)]
    [InlineData(typeof(StudentSettingComponent), null, null)]
    [InlineData(typeof(TransportationHistoryComponent), "StudentId", 1)]
    [InlineData(typeof(StudentOnlinePaymentComponent), "StudentId", 1)]
    [InlineData(typeof(DsbrHistoryComponent), "StudentId", 1)]
    [InlineData(typeof(PreviousAcademicDetailsComponent), "StudentId", 1)]
    [InlineData(typeof(HomeworkComponent), null, null)]
    public async Task Probe(Type type, string? key, object? value)
    {
        await SignInAsync("admin", "Admin@123");
        var ps = new Dictionary<string, object> { ["ApplicationUrl"] = "students", ["MenuUrl"] = "profile" };
        if (type.GetProperty("SubMenuId") != null) ps["SubMenuId"] = SubMenuId;
        if (key != null) ps[key] = value!;
        string markup = "";
        try { var c = Render<DynamicComponent>(p => p.Add(x => x.Type, type).Add(x => x.Parameters, ps)); await Task.Delay(1500); markup = c.Markup; }
        catch (Exception e) { Console.WriteLine("PROBE " + type.Name + " THROWS " + e.GetType().Name + ": " + e.Message + e.StackTrace?.Split('\n').FirstOrDefault(l => l.Contains("Allevik.Scoms.Students"))); }
        Console.WriteLine("PROBE " + type.Name + " SENT " + string.Join(" | ", Sent) + " ERR " + string.Join(" | ", Toasts.Errors) + " MARKUP " + markup.Length);
    }
}
