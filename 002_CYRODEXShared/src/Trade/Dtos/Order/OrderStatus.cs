/*
 * Order states, implicitly numbered Submitted at 1 through Merged at 7.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;
public enum OrderStatus
{
    Submitted=1,
    Accepted,
    InProcess,
    Delivering,
    Completed,
    Canceled,
    Merged
}
