/*
 * Groups a user's UserTransactionDto lines under one user, year, office, tenant and SaveDate.
 * TenantId is a string and UserId a short.
 */
namespace CYRODEX.Shared.Accounting;

public class UserTransactionsDto
{
    public short UserId { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public string TenantId { get; set; }
    public string SaveDate { get; set; }
    /// <summary>
    /// UserTransactions has no initializer, so it stays null until a caller assigns it.
    /// </summary>
    public System.Collections.Generic.IEnumerable<CYRODEX.Shared.Accounting.UserTransactionDto> UserTransactions { get; set; }
}
