/*
 * Nationalities numbered 1 to 8, Nepali first; zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum Nationality
    {
        Nepali = 1,
        Indian = 2,
        Bhutanese = 3,
        Chainese = 4,
        Pakistani = 5,
        Shrilankan = 6,
        Bangali = 7,
        American = 8
    }
}
