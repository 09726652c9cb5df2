/*
 * Tenant transaction kinds 1 to 4, Invoice to CASHJOURNAL; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
	public enum TenantTransactionType
	{
		Invoice = 1,
		Payment = 2,
		ClientReceivables = 3,
		CASHJOURNAL = 4
	}
}
