/*
 * Fuel kinds 1 to 4, Gasoline to Electric; zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum FuelTypes
    {
        Gasoline = 1,
        Diesel = 2,
        Hybrid = 3,
        Electric = 4
    }
}
