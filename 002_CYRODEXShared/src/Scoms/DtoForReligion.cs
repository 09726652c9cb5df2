/*
 * One religion lookup row with its active flag, derived from ClientTenant.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForReligion : ClientTenant
{
	public short ReligionID { get; set; }
	public string ReligionName { get; set; }
	public bool IsActive { get; set; }
}
