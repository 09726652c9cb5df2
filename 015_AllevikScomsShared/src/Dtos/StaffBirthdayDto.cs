/*
 * Holds one staff birthday entry with identity, designation, birth date in Dob and DobAd forms,
 * picture and issued date, all as strings apart from StaffId.
 */
namespace Allevik.Scoms.Shared.Dtos;

public class StaffBirthdayDto
{
    public int StaffId { get; set; }
    public string Code { get; set; }
    public string StaffName { get; set; }
    public string Designation { get; set; }
    public string Dob { get; set; }
    public string DobAd { get; set; }
    public string ProfilePicture { get; set; }
    public string IssuedDate { get; set; }
}
