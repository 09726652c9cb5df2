/*
 * Declares async calls to list a tenant's transactions for one fiscal id, fetch a single
 * transaction, and submit a transaction for invoice generation or payment processing.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface ITenantTransactionClient
{
    Task<List<DtoForClientTransaction>> GetTransactionDetailsAsync(Guid tenantId, short fiscalId);
    Task<DtoForClientTransaction> GetTransactionDetailAsync(Guid tenantId, Guid transactionId);
    Task<Response> GenerateInvoiceAsync(DtoForClientTransaction clientTransaction);
    Task<Response> PaymentProcessingAsync(DtoForClientTransaction clientTransaction);
}
