/*
 * Which parent is the primary contact: Father 1, Mother 2.
 */
namespace CYRODEX.Shared.Enum;

public enum PrimaryContact
{
    Father = 1,
    Mother = 2
}
