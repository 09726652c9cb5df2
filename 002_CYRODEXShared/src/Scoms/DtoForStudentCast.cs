/*
 * Carries one cast entry, with its id, name and CastGroupID, and derives from ClientTenant.
 */
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentCast : ClientTenant
{
    public short CastID { get; set; }
    public string? CastName { get; set; }
    public short CastGroupID { get; set; }
}
