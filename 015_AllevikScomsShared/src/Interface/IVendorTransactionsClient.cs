/*
 * Fetches a vendor's transaction summary rows for an office; the result may be null, per its
 * nullable type.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Trade.Dtos.Products.Reports;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IVendorTransactionsClient
    {
        Task<IEnumerable<DtoForTransactionSummaryGrid>?> GetVendorTransactions(
            int vendorId,
            CustomerTypes vendorType,
            int officeId
            );
    }
}
