/*
 * Carries one account line for a student and income type, with fixed and percentage discounts, a
 * bond amount and an applicability flag. It has no logic.
 */
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForAccountDetails
    {
        public int Id { get; set; }
        public int StudentId { get; set; }
        public int IncomeTypeId { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal BondAmount { get; set; }
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public bool Applicable { get; set; }
    }
}
