using System.Net.Http.Json;
using Allevik.Scoms.Accounting.Components.CashClosing;
using Allevik.Scoms.Accounting.Components.Overview;
using Allevik.Scoms.Accounting.Components.Setup;
using Allevik.Scoms.Accounting.Components.Support;
using Allevik.Scoms.Accounting.Components.VendorProfile;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class AccountingScreenTests : SignedInScreenTest
{
    private static readonly Guid SubMenuId = Guid.NewGuid();

    public AccountingScreenTests()
    {
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<StateContainerService>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/accounting", Key = "accounting" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Add", Function = "OnAddBtnClickedAsync", ButtonClass = "btn-add" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.View, PermissionType.Update] }] }]
            }
        ];
    }

    private IRenderedComponent<DynamicComponent> Open(Type screen, Dictionary<string, object>? more = null) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "accounting", ["MenuUrl"] = "setup" }.Concat(more ?? []).ToDictionary()));

    [Theory]
    [InlineData(typeof(CashClosingComponent))]
    [InlineData(typeof(AccountingOverview))]
    [InlineData(typeof(CustomerSuppliersComponent))]
    [InlineData(typeof(BanksComponent))]
    [InlineData(typeof(FiscalYearListComponent))]
    [InlineData(typeof(VendorEntryComponent))]
    [InlineData(typeof(VendorTransactionsComponent))]
    [InlineData(typeof(AccountingSupport))]
    public async Task Smoke(Type type)
    {
        await SignInAsync("admin", "Admin@123");
        var screen = Open(type);
        await Task.Delay(1500);
        Console.WriteLine("#### " + type.Name + ": " + string.Join(", ", Sent) + " | errors: " + string.Join(";", Toasts.Errors));

    }
}
