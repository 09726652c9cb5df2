/*
 * Order origin kinds, where None at 0 is the unset default.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum OrderType
{
    None,
    InPerson,
    OnlineOrder,
}
