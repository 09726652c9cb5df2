/*
 * Names the user whose password is reset and the admin doing it, both by user name.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForResetUserPasswordByAdmin
{
    public string UserUserName { get; set; }
    public string AdminUserName { get; set; }
}
