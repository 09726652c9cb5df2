/*
 * One department lookup row with code, name and active flag, derived from ClientTenant.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStaffDepartment : ClientTenant
{
    public short DepartmentID { get; set; }
    public string DepartmentCode { get; set; }
    public string DepartmentName { get; set; }
    public bool IsActive { get; set; }
}
