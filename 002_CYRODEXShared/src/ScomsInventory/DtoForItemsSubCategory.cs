/*
 * Names one subcategory and points to its parent category through CategoryId.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItemsSubCategory : ClientTenant
    {
        public int SubCategoryId { get; set; }
        public int CategoryId { get; set; }
        public string? SubCategoryName { get; set; }
    }
}
