/*
 * Keys for sorting inventory items, numbered implicitly from ItemsName at 0 to ReOrderLevel at 11.
 */
namespace CYRODEX.Shared.ScomsInventory;
public enum ItemsSortBy
{
    ItemsName,
    ItemsCode,
    CategoryName,
    PurchaseRate,
    SalesRate,
    Remarks,
    ReorderLevel,
    MaxOrderLevel,
    Stock,
    ItemCode,
    ItemName,
    ReOrderLevel
}
