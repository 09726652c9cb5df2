/*
 * Class change outcomes 1 to 5; Upgrade (1) and Upgraded (5) differ.
 */
namespace CYRODEX.Shared.Enum;

public enum StudentClassChangeStatus
{
    Upgrade = 1,
    Downgrade = 2,
    Retain = 3,
    Pass = 4,
    Upgraded = 5
}
