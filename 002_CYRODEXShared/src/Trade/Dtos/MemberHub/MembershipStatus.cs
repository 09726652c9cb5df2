/*
 * Membership states numbered New 1, Active 2, Expired 3, Suspended 4.
 */
namespace CYRODEX.Shared.Trade.Dtos.MemberHub;
public enum MembershipStatus
{
    New=1,
    Active,
    Expired,
    Suspended
}
