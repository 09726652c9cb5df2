/*
 * Leave periods: Monthly is 1 and Yearly 2, so 0 names none.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum LeaveSystem
    {
        Monthly=1,
        Yearly
    }
}
