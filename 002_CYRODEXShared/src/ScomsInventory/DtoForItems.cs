/*
 * Carries one item's master data: category, subcategory, unit, tax flag, reorder levels and linked
 * income, asset and expense accounts. It also holds joined display names, current rates, stock on
 * hand and a total count.
 */
using CYRODEX.Shared.Enum;
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItems: Tenant.ClientTenant
    {
        public int ItemsId { get; set; }
        public int CategoryId { get; set; }
        public int SubCategoryId { get; set; }
        public string? ItemsName { get; set; }
        public string? ItemsCode { get; set; }
        public string? HsCode { get; set; }
        public string? BarCode { get; set; }
        public int UnitId { get; set; }
        public string? Remarks { get; set; }
        /// <summary>
        /// Both order levels are plain ints with no range or ordering check here.
        /// </summary>
        public int ReOrderLevel { get; set; }
        public int MaxOrderLevel { get; set; }
        public bool IsActive { get; set; }
        public bool IsTaxable { get; set; }
        public short IncomeId {  get; set; }
        public ItemsType Type { get; set; }
        public string? CategoryName { get; set; }
        public string? SubCategoryName { get; set; }
        public string? UnitName {  get; set; }
        public int AssetsId{ get; set; }
        public int ExpensesId { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// Rates are float while Stock is decimal.
        /// </summary>
        public float PurchaseRate {  get; set; }
        public float SalesRate {  get; set; }
        public decimal Stock {  get; set; }
        public int LastUpdatedBy { get; set; }
    }
}
