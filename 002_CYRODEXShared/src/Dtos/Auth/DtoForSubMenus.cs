namespace CYRODEX.Shared.Dtos.Auth
{
    /// <summary>
    /// Sub menu under a main menu; its actions start empty.
    /// </summary>
    public class DtoForSubMenus : DtoForMenuDetails
    {
        public Guid SubMenuId { get; set; }
        public Guid MainMenuId { get; set; }
        public List<DtoForActions> Actions { get; set; }
    }
}
