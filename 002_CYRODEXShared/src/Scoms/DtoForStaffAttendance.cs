/*
 * Holds one staff attendance day: in and out times as text, the channel for each, leave added and
 * taken, total working hours, presence, leave type and status, with names beside StaffId for
 * display.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStaffAttendance : ClientTenant
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    /// <summary>
    /// An int here, while DtoForStaffAttendanceTemp keeps EnrollNo as text, so moving data between
    /// them needs a parse.
    /// </summary>
    public int EnrollNo { get; set; }
    public string AttendDate { get; set; }
    public string OfficeIn { get; set; }
    public string OfficeOut { get; set; }
    public string Type { get; set; }
    public decimal LeaveAdded { get; set; }
    public decimal LeaveTaken { get; set; }
    public string Remarks { get; set; }
    public bool IsPosted { get; set; }
    public AttendanceChannel OfficeInChannel { get; set; }
    public AttendanceChannel OfficeOutChannel { get; set; }
    public decimal TotalWorkingHours { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool IsPresent { get; set; }
    public string StaffName { get; set; }
    public short LeaveType { get; set; }
    public AttendanceStatusType Status { get; set; }
}
