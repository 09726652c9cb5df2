/*
 * Has the same members as AttendanceChannel, Web = 0 and Device = 1, but the two enums are
 * distinct types and converting between them needs a cast.
 */
namespace CYRODEX.Shared.Enum
{
    public enum AttendanceTypes
    {
        Web,
        Device
    }
}
