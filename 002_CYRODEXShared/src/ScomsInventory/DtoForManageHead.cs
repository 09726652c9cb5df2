/*
 * Pairs an account id with its name for one tenant.
 */
using CYRODEX.Shared.Tenant;


namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForManageHead : ClientTenant
    {
        public int AccountId { get; set; }
        public string? AccountName { get; set; }
    }
}
