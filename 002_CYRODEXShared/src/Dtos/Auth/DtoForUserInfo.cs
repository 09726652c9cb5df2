/*
 * Basic user profile: a string UserId, full name, mobile number and email, a UserType and
 * DeviceTypes value, and integer ScomsStaffId and ParentId links to other records.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserInfo
{
    public string UserId { get; set; }
    public string UserFullName { get; set; }
    public string MobileNo { get; set; }
    public UserType UserType { get; set; }
    public DeviceTypes DeviceType { get; set; }
    public string UserEmail { get; set; }
    public int ScomsStaffId { get; set; }
    public int ParentId { get; set; }
}
