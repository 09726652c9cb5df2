/*
 * Online order fulfilment kinds, where None at 0 is the unset default.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum OnlineOrderType
{
    None,
    SelfPickUp,
    Delivery,
}
