/*
 * Row for a transport list: a student's from and to stops, class, section and roll, father and
 * contact numbers, photo, birth date, address, blood group, group and a unique identity.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForTransportationStudents
{
    public string FromBusStopName { get; set; }
    public string ToBusStopName { get; set; }
    public string FatherName { get; set; }
    public string ClassName { get; set; }
    public string FatherMobileNo { get; set; }
    public string StudentMobileNo { get; set; }
    public string Photo { get; set; }
    public string StudentName { get; set; }
    public short RollNo { get; set; }
    public string SectionName { get; set; }
    public int StudentId { get; set; }
    public string Dob { get; set; }
    public string Address { get; set; }
    public string BloodGroup { get; set; }
    public string GroupName { get; set; }
    public string UniqueIdentity { get; set; }
    /// <summary>
    /// A string, not a bool, so its value is whatever text the source supplies.
    /// </summary>
    public string IsActive { get; set; }
}
