/*
 * Login request for an admin user; Required rejects a null, empty or whitespace-only Email or
 * Password.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForAdminUserLogin
    {
        [Required(ErrorMessage ="Email is required.")]
        public string Email { get; set; }
        [Required(ErrorMessage = "Password is required.")]
        public string Password { get; set; } 
    }
}
