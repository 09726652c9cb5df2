/*
 * Order line states, implicitly numbered Submitted at 1 through Canceled at 6.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;
public enum OrderDetailsStatus
{
    Submitted=1,
    Accepted,
    InProcess,
    Delivering,
    Completed,
    Canceled
}
