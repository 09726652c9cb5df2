/*
 * Loads a small permission tree into the static ScomsConfig and checks MenuService's lookups
 * against it. It covers the visible menus of an application, URLs built from keys, whether a menu
 * is reachable and submenu ids found by key.
 */
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Tests;

public class MenuServiceTests
{
    [Fact]
    public void LooksUpMenusByUrlAndKeyAndHidesUnpublishedOnes()
    {
        var subMenuId = Guid.NewGuid();
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/students", Key = "students", ApplicationId = Guid.NewGuid() },
                ApplicationMenus =
                [
                    new DtoForMainMenus { Url = "/profile", Key = "studentProfile", IsActive = true, ShowInNavMenu = true, OrderNo = 2,
                        ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = subMenuId, Key = "fees", IsActive = true, Actions = [] }] },
                    new DtoForMainMenus { Url = "/list", Key = "studentList", IsActive = true, ShowInNavMenu = true, OrderNo = 1 },
                    new DtoForMainMenus { Url = "/draft", Key = "draft", IsActive = true, ShowInNavMenu = true, PublishMode = PublishMode.NotPublished },
                    new DtoForMainMenus { Url = "/hidden", Key = "hidden", IsActive = true, ShowInNavMenu = false }
                ]
            }
        ];

        // The application URL matches regardless of case, and menus come back in OrderNo order.
        // Unpublished menus and menus kept out of the navigation are left out.
        Assert.Equal(new[] { "/list", "/profile" }, MenuService.GetMenus("/STUDENTS")!.Select(m => m.Url));
        Assert.Equal("/students/profile", MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile"));
        Assert.Equal("", MenuService.GetApplicationAndMainMenuUrl("unknown", "studentProfile"));
        // A menu hidden from navigation can still be reached by URL, while an unknown URL cannot.
        Assert.True(MenuService.IsMainMenuAccessible("/students", "/hidden"));
        Assert.False(MenuService.IsMainMenuAccessible("/students", "/nowhere"));
        // The submenu key matches regardless of case, and a menu with no submenus gives
        // Guid.Empty.
        Assert.Equal(subMenuId, MenuService.GetSubMenuIdFromKey("students", "studentProfile", "FEES"));
        Assert.Equal(Guid.Empty, MenuService.GetSubMenuIdFromKey("students", "studentList", "fees"));
    }
}
