/*
 * Employment states 1 to 4, Continue to Break; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum JobStatus
    {
        Continue = 1,
        Leave = 2,
        Retired = 3,
        Break = 4
    }
}
