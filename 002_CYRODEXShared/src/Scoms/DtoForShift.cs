/*
 * One shift lookup row tied to a class, with a name and an active flag.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForShift : ClientTenant
{
	public short ShiftId { get; set; }
	public short ClassId { get; set; }
	public string ShiftName { get; set; }
	public bool IsActive { get; set; }
}
