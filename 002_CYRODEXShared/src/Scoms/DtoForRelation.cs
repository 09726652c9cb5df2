/*
 * One relation lookup row with its active flag, derived from ClientTenant.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForRelation : ClientTenant
{
	public short RelationID { get; set; }
	public string Relation { get; set; }
	public bool IsActive { get; set; }
}
