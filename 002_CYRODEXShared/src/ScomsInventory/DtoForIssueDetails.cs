/*
 * Holds one line of an issue: item, quantity, rate and amount, plus linked asset, expense and
 * income ids and a display serial number.
 */
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForIssueDetails : Tenant.ClientTenant
    {

        public int DetailId { get; set; }
        public int MasterId { get; set; }
        public string? SaveDate { get; set; }
        /// <summary>
        /// ItemsId is short here but int in DtoForItems, so item ids above 32767 cannot be carried
        /// in this field.
        /// </summary>
        public short ItemsId { get; set; }
        public decimal Quantity { get; set; }

        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
     
        public string? ItemName { get; set; }
        public string? HsCode { get; set; }
        public int AssetsId { get; set; }
        public int ExpensesId { get; set; }
        public short IncomeId { get; set; }

        public int Sn {  get; set; }
    }
}
