/*
 * Keys for sorting Pos sections: Name at 0 and Description at 1.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum PosSectionSortBy
{
    Name,
    Description,
}
