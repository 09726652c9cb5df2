/*
 * Table states: Available is fixed at 1, then Reserved 2 and Merged 3.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum TableStatus
{
    Available= 1,
    Reserved,
    Merged
}
