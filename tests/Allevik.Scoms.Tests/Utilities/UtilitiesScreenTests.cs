using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.Conversation;
using Allevik.Scoms.Utilities.Components.Meeting;
using Allevik.Scoms.Utilities.Components.Notices;
using Allevik.Scoms.Utilities.Components.SmsPortal;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Utilities.Components.StudentUpgrade;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class UtilitiesScreenTests : SignedInScreenTest
{
    private static readonly Guid SubMenuId = Guid.NewGuid();

    public UtilitiesScreenTests()
    {
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
        ScomsConfig.MeetingDurationList = new() { ["30 minutes"] = 30, ["1 hour"] = 60 };
        // The master data of the office comes from the API stand-in, as in the app.
        Services.AddScoped<MasterDataService>();
        Services.AddScoped<IMasterDataService>(s => s.GetRequiredService<MasterDataService>());
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/utilities", Key = "utilities" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/tools", Key = "tools", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Upgrade", Function = "OpenUpgradeDialog" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.Create, PermissionType.Update, PermissionType.Delete] }] }]
            }
        ];
    }

    private async Task SignInAsAdminAsync()
    {
        await SignInAsync("admin", "Admin@123");
        Store("authToken", Login["Token"]!.GetValue<string>());
        Store("officeId", 1);
        Store("userYear", 1);
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, Name = "Main Campus", TypeId = AcademicOfficeType.School });
    }

    private IRenderedComponent<DynamicComponent> Open(Type screen, Dictionary<string, object>? more = null) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "utilities", ["MenuUrl"] = "tools" }
            .Concat(more ?? []).Where(kv => screen.GetProperty(kv.Key)?.IsDefined(typeof(ParameterAttribute), true) == true).ToDictionary()));

    private static void Click<T>(IRenderedComponent<T> cut, string title) where T : class, IComponent =>
        cut.FindComponents<ScomsButton>().Single(b => b.Instance.Title == title).Find("button").Click();

    [Fact]
    public async Task TheFeedOpensForStaffAndForParents()
    {
        await SignInAsAdminAsync();
        var staff = Open(typeof(FeedComponent));
        staff.WaitForAssertion(() => Assert.Contains("GET /general/api/1/notifications/usernotifications?parentId=0&staffId=2", Sent));

        await SignInAsync("parent", "Parent@123");
        var parent = Open(typeof(FeedComponent));
        parent.WaitForAssertion(() => Assert.Contains("GET /general/api/1/notifications/usernotifications?parentId=1&staffId=0", Sent));
        parent.WaitForAssertion(() => Assert.DoesNotContain("spinner", parent.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheUpgradeOfTheTickedStudentsIsSentAndTheFormCloses()
    {
        await SignInAsAdminAsync();
        Services.AddScoped(s => WithOffices.Over(s.GetRequiredService<MasterDataService>()));
        AnswerLater = true;

        var screen = Open(typeof(StudentUpgradeComponent));
        screen.WaitForAssertion(() => Assert.Contains("Sita", screen.Markup));
        screen.FindAll("td input[type=checkbox]")[0].Change(true);
        Click(screen, "Upgrade");
        var form = screen.FindComponent<StudentUpgradeFormComponent>();
        form.WaitForAssertion(() => Assert.NotEmpty(form.FindComponent<ScomsDropdownList<short, DtoForLevels>>().Instance.DataSource!));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForLevels>>().Instance.SelectedValueChanged.InvokeAsync(1));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>().Instance.SelectedValueChanged.InvokeAsync(1));
        var sections = form.FindComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>();
        form.WaitForAssertion(() => Assert.NotEmpty(sections.Instance.DataSource!));
        await form.InvokeAsync(() => sections.Instance.SelectedValueChanged.InvokeAsync(sections.Instance.DataSource!.First()));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForGroupType>>().Instance.SelectedValueChanged.InvokeAsync(1));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForYear>>().Instance.SelectedValueChanged.InvokeAsync(1));
        form.FindAll("button").Single(b => b.TextContent.Trim() == "Upgrade").Click();

        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<StudentUpgradeFormComponent>()));
        Assert.Contains("PUT /scomsinfo/api/1/StudentInfoes/upgradestudents", Sent);
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>The master data of the API stand-in, with the office list (#28.5: the form asks for offices by a
    /// name that answers none).</summary>
    public class WithOffices : System.Reflection.DispatchProxy
    {
        private IMasterDataService inner = default!;
        public static IMasterDataService Over(IMasterDataService inner)
        {
            var proxy = Create<IMasterDataService, WithOffices>();
            ((WithOffices)(object)proxy).inner = inner;
            return proxy;
        }
        protected override object? Invoke(System.Reflection.MethodInfo? method, object?[]? args) =>
            method!.Name == nameof(IMasterDataService.GetOffices)
                ? Task.FromResult(new List<DtoForOfficeDetail> { new() { OfficeId = 1, Name = "Main Campus", TypeId = AcademicOfficeType.School } })
                : method.Invoke(inner, args);
    }
}
