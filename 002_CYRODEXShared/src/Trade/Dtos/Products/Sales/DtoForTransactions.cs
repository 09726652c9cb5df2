/*
 * Declares an empty class with no members to set.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Sales;

public class DtoForTransactions
{
}
