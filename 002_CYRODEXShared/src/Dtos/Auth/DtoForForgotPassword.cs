/*
 * Forgot-password request carrying only the account's Email, with no validation attributes.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForForgotPassword
    {
        public string Email { get; set; }
    }
}
