/*
 * Sort columns for inventory lists, ProductName as default 0 through InventoryType 10; the first
 * six match ProductSortBy.
 */
namespace CYRODEX.Shared.Enum
{
    public enum InventorySortBy
    {
        ProductName = 0,
        CategoryName = 1,
        SubCategoryName = 2,
        Price = 3,
        FiscalYearId = 4,
        ProductType = 5,
        OfficeId = 6,
        PurchaseQuantity = 7,
        SalesQuantity = 8,
        Balance = 9,
        InventoryType = 10,
    }
}
