/*
 * Distinguishes a student-profile menu from a user-profile menu.
 */
namespace Allevik.Scoms.Mobile.Enum;

public enum MenuType
{
    StudentProfileMenu = 0,
    UserProfileMenu = 1,
}
