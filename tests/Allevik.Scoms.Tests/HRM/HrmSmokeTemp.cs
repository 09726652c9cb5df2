using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Allevik.Scoms.Shared.Services;
using Xunit.Abstractions;

namespace Allevik.Scoms.Tests;

public class HrmSmokeTemp : SignedInScreenTest
{
    private readonly ITestOutputHelper output;
    public HrmSmokeTemp(ITestOutputHelper output)
    {
        this.output = output;
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<StateContainerService>();
        Services.AddScoped<StaffGridStateHandler>();
        Services.AddScoped<BarCodeService>();
    }

    public static IEnumerable<object[]> Screens() =>
        typeof(Allevik.Scoms.HRM.Components.Setup.DepartmentComponent).Assembly.GetTypes()
            .Where(t => t.IsPublic && !t.IsAbstract && typeof(IComponent).IsAssignableFrom(t) && !t.IsGenericType)
            .Select(t => new object[] { t.FullName! });

    [Theory]
    [MemberData(nameof(Screens))]
    public async Task Renders(string name)
    {
        await SignInAsync("admin", "Admin@123");
        var type = typeof(Allevik.Scoms.HRM.Components.Setup.DepartmentComponent).Assembly.GetType(name)!;
        var ps = new Dictionary<string, object?>();
        foreach (var p in type.GetProperties().Where(p => p.IsDefined(typeof(ParameterAttribute), true)))
        {
            object? v = p.Name switch
            {
                "ApplicationUrl" => "hr", "MenuUrl" => "staffprofile", "SubMenuId" when p.PropertyType == typeof(Guid) => Guid.Parse("6a1f0000-0000-4000-8000-000000000001"),
                "EmployeeId" or "StaffId" or "Id" => p.PropertyType == typeof(string) ? "2" : p.PropertyType == typeof(short) ? (short)2 : p.PropertyType == typeof(int) || p.PropertyType == typeof(int?) ? 2 : null,
                "ShowStaticActions" => true, "PageSize" => p.PropertyType == typeof(int) || p.PropertyType == typeof(int?) ? 10 : null,
                _ => null
            };
            if (v != null) ps[p.Name] = v;
        }
        try
        {
            var cut = Render(b => { b.OpenComponent(0, type); foreach (var (k, v) in ps) b.AddAttribute(1, k, v); b.CloseComponent(); });
            await Task.Delay(300);
            output.WriteLine($"OK {name} markup={cut.Markup.Length}");
        }
        catch (Exception ex) { output.WriteLine($"EXC {name}: {ex.GetType().Name}: {ex.Message.Split('\n')[0]}"); }
        output.WriteLine("SENT " + string.Join(" | ", Sent));
        output.WriteLine("ERR " + string.Join(" | ", Toasts.Errors));
    }
}
