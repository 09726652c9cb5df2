/*
 * Keys for sorting memberships, numbered implicitly from Name at 0 to MembershipStatus at 12.
 */
namespace CYRODEX.Shared.Trade.Dtos.MemberHub;
public enum MembershipSortBy
{
    Name,
    Zone,
    District,
    Vdc,
    WardNo,
    PhoneNo,
    Email,
    MembershipId,
    ReferenceId,
    MembershipType,
    MemberType,
    PanNo,
    MembershipStatus
}
