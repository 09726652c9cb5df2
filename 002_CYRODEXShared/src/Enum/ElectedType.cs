/*
 * Election outcomes: Vote as 1, Unanimously as 2; zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ElectedType
    {
        Vote = 1,
        Unanimously = 2
    }
}
