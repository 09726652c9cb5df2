/*
 * Carries five summary counts as plain integers: items, active items, categories, subcategories
 * and units.
 */
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForInventoryOverview
    {
        public int TotalItems { get; set; }
        public int TotalActiveItems { get; set; }
        public int TotalCategories { get; set; }
        public int TotalSubCategories { get; set; }
        public int TotalUnits { get; set; }
    }
}
