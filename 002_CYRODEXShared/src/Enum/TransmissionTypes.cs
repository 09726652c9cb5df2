/*
 * Transmission kinds: Automatic 1, Manual 2, CVT 3; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum TransmissionTypes
    {
        Automatic = 1,
        Manual = 2,
        CVT = 3
    }
}
