/*
 * Vehicle kinds numbered 1 to 6, Car to Scooter; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum VehicleTypes
    {
        Car = 1,
        Ven = 2,
        SUV = 3,
        Bus = 4,
        Motorcycle = 5,
        Scooter = 6
    }
}
