/*
 * Request naming, by TenantId, the tenant an API key is generated for.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForGenerateApiKey
    {
        public Guid TenantId { get; set; }
    }
}
