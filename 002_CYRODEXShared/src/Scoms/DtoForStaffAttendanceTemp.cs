/*
 * Holds one raw punch: machine, EnrollNo, punch date and time, attend date and VariMode, all as
 * text, with a Posted flag.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStaffAttendanceTemp : ClientTenant
{
    public int Id { get; set; }
    public string MachineNo { get; set; }
    public string EnrollNo { get; set; }
    public string PunchDate { get; set; }
    public string PunchTime { get; set; }
    public string AttendDate { get; set; }
    public string VariMode { get; set; }
    public bool Posted { get; set; }
}
