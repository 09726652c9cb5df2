/*
 * Mobile user kinds; UserInfoComponent chooses its card layout by these.
 */
namespace Allevik.Scoms.Mobile.Enum
{
    public enum MobileUserType
    {
        Staff = 0,
        Parent = 1,
        StaffAndParent = 2,
        Student = 3
    }
}
