/*
 * Store rejection reasons, where None at 0 is the unset default.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Store;
public enum StoreRejectionType
{
    None,
    Fraud,
    InvalidDocuments
}
