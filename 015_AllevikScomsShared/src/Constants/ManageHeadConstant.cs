/*
 * Upper-case codes for manage heads; Tax maps to TAXEXP, PurchaseDiscount to PDISCOUNT and
 * FixedAssets to FASSETS.
 */
namespace Allevik.Scoms.Shared.Constants
{
    public static class ManageHeadConstant
    {
        public const string Cash = "CASH";
        public const string Tax = "TAXEXP";
        public const string PurchaseDiscount = "PDISCOUNT";
        public const string Stock =  "STOCK";
        public const string FixedAssets = "FASSETS";
    }
}
