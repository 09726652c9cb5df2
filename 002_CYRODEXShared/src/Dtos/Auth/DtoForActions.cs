/*
 * Describes an action under a sub-menu, adding call and styling fields to the shared menu details.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForActions : DtoForMenuDetails
    {
        public Guid SubMenuId { get; set; }
        public Guid ActionId { get; set; }
        public string Function { get; set; }
        public string Method { get; set; }
        public string ButtonClass { get; set; }
        /// <summary>
        /// Title hides the inherited Title, so code that holds the object as DtoForMenuDetails uses
        /// a separate property.
        /// </summary>
        public string Title { get; set; }
    }
}
