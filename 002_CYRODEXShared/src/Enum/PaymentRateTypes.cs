/*
 * Rate bases: Hourly 1, Monthly 2, Yearly 3; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum PaymentRateTypes
    {
        Hourly = 1,
        Monthly = 2,
        Yearly = 3
    }
}
