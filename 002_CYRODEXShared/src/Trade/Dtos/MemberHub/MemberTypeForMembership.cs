/*
 * Member kinds for a membership: Customer at 1 and Student at 2.
 */
namespace CYRODEX.Shared.Trade.Dtos.MemberHub;

public enum MemberTypeForMembership
{
    Customer=1,
    Student
}
