/*
 * Operating systems numbered 1 to 5; DeviceTypes numbers these differently.
 */
namespace CYRODEX.Shared.Enum
{
    public enum OsTypes
    {
        Windows = 1,
        Mac = 2,
        Linux = 3,
        Android = 4,
        iPhone = 5
    }
}
