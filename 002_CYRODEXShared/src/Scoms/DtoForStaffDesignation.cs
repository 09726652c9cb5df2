/*
 * One designation row: PositionId, PositionName, and an IsActive value held as text.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStaffDesignation : ClientTenant
{
    public short PositionId { get; set;}
    public string PositionName { get; set; }
    public string IsActive { get; set; }
}
