/*
 * Pairs a Token string with an Email address for validation.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForTokenValidation
{
    public string Token { get; set; }
    public string Email { get; set; }
}
