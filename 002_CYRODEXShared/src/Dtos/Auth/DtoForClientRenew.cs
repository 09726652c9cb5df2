/*
 * Renewal request for the tenant TenantId, covering NoOfDays days.
 */
using System;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForClientRenew
    {
        public Guid TenantId { get; set; }
        public int NoOfDays { get; set; }
    }
}
