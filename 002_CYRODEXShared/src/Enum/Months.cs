/*
 * Month numbers 1 to 12, Baishak first and Chaitra twelfth; zero names no month.
 */
namespace CYRODEX.Shared.Enum
{
    public enum Months
    {
        Baishak = 1,
        Jestha = 2,
        Asar = 3,
        Sharawan = 4,
        Bhadra = 5,
        Aswin = 6,
        Kartik = 7,
        Mangsir = 8,
        Poush = 9,
        Magh = 10,
        Falgun = 11,
        Chaitra = 12
    }
}
