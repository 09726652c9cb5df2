/*
 * Sort columns, ProductName as default 0 through ProductType 5.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ProductSortBy
    {
        ProductName = 0,
        CategoryName = 1,
        SubCategoryName = 2,
        Price = 3,
        FiscalYearId = 4,
        ProductType = 5,
    }
}
