/*
 * A main menu under ApplicationId, inheriting the shared menu fields and holding an initially
 * empty sub-menu list.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForMainMenus : DtoForMenuDetails
    {
        public Guid MainMenuId { get; set; }
        public Guid ApplicationId { get; set; }
        public List<DtoForSubMenus> ApplicationSubMenus { get; set; } = new List<DtoForSubMenus>();
    }
}
