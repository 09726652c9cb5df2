/*
 * Request kinds numbered 1 to 5, Web first; zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum RequestType
    {
        Web = 1,
        Mobile = 2,
        UI = 3,
        Admitted = 4,
        Add = 5
    }
}
