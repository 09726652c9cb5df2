/*
 * Login input: UserName and Password, plus a separate Key string.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserLogin
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Key { get; set; }
}
