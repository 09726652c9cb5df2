/*
 * Names the two channels attendance can come through; Web is 0, so an unset value reads as Web.
 */
namespace CYRODEX.Shared.Enum
{
    public enum AttendanceChannel
    {
        Web,
        Device
    }
}
