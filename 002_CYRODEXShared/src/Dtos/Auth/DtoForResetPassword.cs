/*
 * Carries a password reset: the new Password and ConfirmPassword, the account Email and a Token;
 * nothing here checks that the two passwords match.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForResetPassword
{
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    public string Email { get; set; }
    public string Token { get; set; }
}
