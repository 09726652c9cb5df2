/*
 * A short staff record for attendance: id, code, and first and last name.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStaffAttendanceInfo : ClientTenant
{
    public int StaffId { get; set; }
    public string Code { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
