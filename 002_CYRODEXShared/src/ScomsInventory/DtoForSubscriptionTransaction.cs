/*
 * Declares an empty class; an instance holds no data.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSubscriptionTransaction
{
}
