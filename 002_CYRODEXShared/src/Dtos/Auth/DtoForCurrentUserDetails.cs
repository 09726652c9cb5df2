/*
 * Minimal identity of the current user: the two ids plus first and last name.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForCurrentUserDetails
    {
        public Guid UserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string FirstName { get; set; }  
        public string LastName { get; set; }
    }
}
