/*
 * Keys for sorting tables: Name 0, Capacity 1, Section 2, Staff 3.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;
public enum TableSortBy
{
    Name,
    Capacity,
    Section,
    Staff
}
