/*
 * Links a student to a parent and carries the student's type, level, class, bus stop, staff id and
 * names, with father, mother and general contact numbers and a PrimaryContact enum value.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForParentWithStudent
{
    public int StudentId { get; set; }
    public int ParentId { get; set; }
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public int ClassID { get; set; }
    /// <summary>
    /// Kept as a string, so the date format is whatever the sender supplies.
    /// </summary>
    public string CreatedDateTime { get; set; }
    public int StaffId { get; set; }
    public string MobileNo { get; set; }
    public int BusStopId { get; set; }
    /// <summary>
    /// Column and Message are plain strings that nothing in this class ties to the other fields.
    /// </summary>
    public string Column { get; set; }
    public string Message { get; set; }
    public string PhoneNumber { get; set; }
    public CYRODEX.Shared.Enum.PrimaryContact PrimaryContact { get; set; }
    public string MotherMobileNo { get; set; }
    public string FatherMobileNo { get; set; }
    public string StudentName { get; set; }
    public string RollNo { get; set; }
    public string FatherName { get; set; }
    public string MotherName { get; set; }
}
