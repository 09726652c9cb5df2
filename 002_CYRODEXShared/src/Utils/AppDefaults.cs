/*
 * Holds a shared compile-time constant; because it is const, its value is copied into callers when
 * they are compiled.
 */
namespace CYRODEX.Shared.Utils;

public static class AppDefaults
{
    public const int Nepal_Nationality_Id = 1;
}
