/*
 * One stored credential record for a tenant: Guid ids for the record, the tenant and the users
 * involved, with a user name and created and updated timestamps.
 */
namespace CYRODEX.Shared.Tenants;

public class DtoForTenantIrdCredential
{
    public Guid Id { get; set; }
    public string Credential { get; set; }
    public string UserName { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public System.Guid TenantId { get; set; }
    public Guid UpdatedBy { get; set; }
    public DateTime UpdatedOn { get; set; }
}
