/*
 * Top level of the navigation tree: one application with its display data and its MainMenus, each
 * holding its own sub-menus. MainMenus starts as an empty list, so new instances can be filled
 * without a null check.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForApplicationMenus
    {
        public Guid ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public string Url { get; set; }
        public int OrderNo { get; set; }
        public string Icon { get; set; }
        public string DisplayName { get; set; }
        public string ToolTips { get; set; }
        public string Colors { get; set; }
        public string Key { get; set; }
        public PublishMode PublishMode { get; set; }
        public List<DtoForMainMenus> MainMenus { get; set; } = new List<DtoForMainMenus>();
    }
}
