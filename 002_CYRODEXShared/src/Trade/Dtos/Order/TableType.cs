/*
 * Table kinds, where IndividualTable at 0 is the unset default and VirtualTable is 1.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum TableType
{
    IndividualTable,
    VirtualTable
}
