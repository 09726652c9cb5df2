/*
 * Gathers an employee's personal, contact, address, position and teaching details into one flat
 * object, holding both ids and their display text.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForEmployeeDashboard
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public int StaffId { get; set; }
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public int ClassID { get; set; }
    /// <summary>
    /// CreatedDateTime, Dob and JoinDate are text, so sorting or comparing them needs parsing
    /// first.
    /// </summary>
    public string CreatedDateTime { get; set; }
    public int ParentId { get; set; }
    public string MobileNo { get; set; }
    public int BusStopId { get; set; }
    public string Column { get; set; }
    public string Message { get; set; }
    public string PhoneNumber { get; set; }
    public int StatusId { get; set; }
    public string Status { get; set; }
    public string PositionName { get; set; }
    public string Photo { get; set; }
    public string Code { get; set; }
    public string Dob { get; set; }
    public string BloodGroup { get; set; }
    public string CitizenshipNo { get; set; }
    public string Vdc { get; set; }
    public string WardNo { get; set; }
    public string Email { get; set; }
    public int SubjectId { get; set; }
    public int GroupId { get; set; }
    public int DayId { get; set; }
    /// <summary>
    /// TeacherAssignments is one string rather than a list, so several assignments have to be
    /// packed into that text and unpacked from it.
    /// </summary>
    public string TeacherAssignments { get; set; }
    public int Id { get; set; }
    public string Heading { get; set; }
    public string ZoneName { get; set; }
    public string DistrictName { get; set; }
    /// <summary>
    /// EnrollNo is an int here, as it is in StaffMainDto.
    /// </summary>
    public int EnrollNo { get; set; }
    public string JoinDate { get; set; }
    public string PanNo { get; set; }
    /// <summary>
    /// An unset Gender holds 0, whichever GenderTypes member, if any, has that value.
    /// </summary>
    public CYRODEX.Shared.Enum.GenderTypes Gender { get; set; }
}
