/*
 * Gathers a parent's full profile: father and mother names, occupations and mobile numbers, email,
 * and an address split into zone, district, VdcName, WardNo and Tole, along with the profiles of
 * their students.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForParentProfile
{
    /// <summary>
    /// Null until assigned, and each entry is a DtoForStudentsProfile.
    /// </summary>
    public List<DtoForStudentsProfile> StudentsProfile { get; set; }
    public int ParentId { get; set; }
    public string PFirstName { get; set; }
    public string PLastName { get; set; }
    public string ZoneName { get; set; }
    public string DistrictName { get; set; }
    public string VdcName { get; set; }
    public short WardNo { get; set; }
    public string Tole { get; set; }
    public string MobileNo { get; set; }
    public string MMobileNo { get; set; }
    public string Email { get; set; }
    public string MFirstName { get; set; }
    public string MLastName { get; set; }
    public string FOccupation { get; set; }
    public string MOccupation { get; set; }
}
