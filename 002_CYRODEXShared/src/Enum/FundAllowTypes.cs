/*
 * Values 0 to 7; DashainBonus through OverTime take 1 to 4 implicitly.
 */
namespace CYRODEX.Shared.Enum;

public enum FundAllowTypes
{
    Regular = 0,
    DashainBonus,
    LeaveCash,
    ExtraClass,
    OverTime,
    Both = 5,
    None = 6,
    Staff = 7
}
