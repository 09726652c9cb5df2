/*
 * Registration input: mobile number, user name, Password with ComparePassword, a TenantId Guid,
 * and IsFather and IsScomsUser flags.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserRegister
{
    public string MobileNo { get; set; }
    public string Password { get; set; }
    public string ComparePassword { get; set; }
    public string UserName { get; set; }
    public bool IsFather { get; set; }
    public Guid TenantId { get; set; }
    public bool IsScomsUser { get; set; }
}
