/*
 * Religions numbered 1 to 5 with upper-case names; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum Religions
    {
        HINDU = 1,
        MUSLIM = 2,
        CHRISTIAN = 3,
        BUDDHIST = 4,
        SHIKH = 5
    }
}
