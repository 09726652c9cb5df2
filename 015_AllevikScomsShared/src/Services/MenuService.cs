/*
 * Answers navigation and permission questions by searching the tree held in
 * ScomsConfig.OfficeApplicationsPermissions, which runs from application to main menu to submenu
 * to action. Each method walks down that tree the same way: it matches the application by URL or
 * key, then the main menu by URL or key, then the submenu and action by Guid. URL and key
 * comparisons lowercase both sides, so letter case is ignored. An unmatched level gives null,
 * false or Guid.Empty, and FirstOrDefault means the first entry wins when two share a URL or key.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Shared.Services
{
    public static class MenuService
    {
        /// <summary>
        /// Returns the whole permission entry whose application Url equals applicationUrl ignoring
        /// case, or null when nothing matches or the permission list is null.
        /// </summary>
        public static OfficeApplicationsPermission? GetApplication(string applicationUrl)
        {
            return ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
        }
        /// <summary>
        /// Keeps only menus that are ShowInNavMenu, IsActive and not NotPublished, sorted by
        /// OrderNo ascending; null when the application is not found.
        /// </summary>
        public static List<DtoForMainMenus>? GetMenus(string applicationUrl)
        {
            var permissions = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
            return permissions?.ApplicationMenus.Where(x => x.ShowInNavMenu && x.IsActive && x.PublishMode != PublishMode.NotPublished).OrderBy(x => x.OrderNo).ToList();
        }
        /// <summary>
        /// Unlike GetMenus, this applies no visibility, active or publish filter, so it can return
        /// a hidden or unpublished menu.
        /// </summary>
        public static DtoForMainMenus? GetMenu(string applicationUrl, string mainMenuUrl)
        {
            var permissions = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
            return permissions?.ApplicationMenus?.FirstOrDefault(x => x.Url?.ToLower() == mainMenuUrl?.ToLower()); 
        }
        /// <summary>
        /// Filters on IsActive and publish mode but not on ShowInNavMenu, then sorts by OrderNo.
        /// </summary>
        public static List<DtoForSubMenus>? GetSubMenus(string applicationUrl, string mainMenuUrl)
        {
            var permissions = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
            var mainMenu = permissions?.ApplicationMenus?.FirstOrDefault(x => x.Url?.ToLower() == mainMenuUrl?.ToLower());
            return mainMenu?.ApplicationSubMenus.Where(x => x.IsActive && x.PublishMode != PublishMode.NotPublished).OrderBy(x => x.OrderNo).ToList();
        }
        public static DtoForSubMenus? GetSubMenu(string applicationUrl, string mainMenuUrl, Guid subMenuId)
        {
            var permissions = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
            var mainMenu = permissions?.ApplicationMenus?.FirstOrDefault(x => x.Url?.ToLower() == mainMenuUrl?.ToLower());
            return mainMenu?.ApplicationSubMenus?.FirstOrDefault(x => x.SubMenuId == subMenuId);
        }
        /// <summary>
        /// Applies the same three filters as GetMenus to the actions of the matched submenu.
        /// </summary>
        public static List<DtoForActions>? GetActions(string applicationUrl, string mainMenuUrl, Guid subMenuId)
        {
            var permissions = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
            var mainMenu = permissions?.ApplicationMenus?.FirstOrDefault(x => x.Url?.ToLower() == mainMenuUrl?.ToLower());
            var subMenu = mainMenu?.ApplicationSubMenus?.FirstOrDefault(x => x.SubMenuId == subMenuId);
            return subMenu?.Actions.Where(x => x.ShowInNavMenu && x.IsActive && x.PublishMode != PublishMode.NotPublished).OrderBy(x => x.OrderNo).ToList();
        }
        public static DtoForActions? GetAction(string applicationUrl, string mainMenuUrl, Guid subMenuId, Guid actionId)
        {
            var permissions = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower());
            var mainMenu = permissions?.ApplicationMenus?.FirstOrDefault(x => x.Url?.ToLower() == mainMenuUrl?.ToLower());
            var subMenu = mainMenu?.ApplicationSubMenus?.FirstOrDefault(x => x.SubMenuId == subMenuId);
            return subMenu?.Actions?.FirstOrDefault(x => x.ActionId == actionId);
        }
        /// <summary>
        /// True only if the application exists and lists a main menu with that URL. No active or
        /// publish check is made, and an unknown application gives false.
        /// </summary>
        public static bool IsMainMenuAccessible(string applicationUrl, string mainMenuUrl) =>
            ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == applicationUrl?.ToLower())?.ApplicationMenus?.Any(x => x.Url?.ToLower() == mainMenuUrl?.ToLower()) ?? false;
        public static string? GetApplicationUrl(string applicationKey)
        {
            return ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Key?.ToLower() == applicationKey?.ToLower())?.Application?.Url;
        }
        public static string? GetMainMenuUrl(string applicationKey, string mainMenuKey)
        {
            var app = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Key?.ToLower() == applicationKey?.ToLower());
            return app?.ApplicationMenus?.FirstOrDefault(x => x.Key?.ToLower() == mainMenuKey?.ToLower())?.Url;
        }
        /// <summary>
        /// Joins the two URLs by plain concatenation, where C# treats a null operand as empty. With
        /// "/hr" and "/payroll" the result is "/hr/payroll". An unmatched menu yields just "/hr",
        /// and if neither matches the result is an empty string, never null.
        /// </summary>
        public static string? GetApplicationAndMainMenuUrl(string applicationKey, string mainMenuKey)
        {
            return GetApplicationUrl(applicationKey) + GetMainMenuUrl(applicationKey, mainMenuKey);
        }

        /// <summary>
        /// Adds "/" before comparing, so the argument should have no leading slash: "Sales" matches
        /// a stored Url of "/sales". Returns Guid.Empty when nothing matches.
        /// </summary>
        public static Guid GetApplicationIdFromUrl(string applicationUrl)
        {
            return ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == $"/" + applicationUrl?.ToLower())?.Application?.ApplicationId ?? Guid.Empty;
        }
        public static Guid GetApplicationIdFromApplicationUrl(string ApplicationUrl)
        {
            return ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Url?.ToLower() == $"/" + ApplicationUrl?.ToLower())?.Application?.ApplicationId ?? Guid.Empty;
        }
        /// <summary>
        /// Walks application, main menu and submenu by key rather than URL, and returns Guid.Empty
        /// if any level is missing.
        /// </summary>
        public static Guid GetSubMenuIdFromKey(string applicationKey, string mainMenuKey, string subMenuKey)
        { 
            var app = ScomsConfig.OfficeApplicationsPermissions?.FirstOrDefault(x => x.Application?.Key?.ToLower() == applicationKey?.ToLower());
            var mainmenu = app?.ApplicationMenus?.FirstOrDefault(x => x.Key?.ToLower() == mainMenuKey?.ToLower());
            return mainmenu?.ApplicationSubMenus?.FirstOrDefault(x => x.Key?.ToLower() == subMenuKey?.ToLower())?.SubMenuId ?? Guid.Empty;
        }
    }
}
