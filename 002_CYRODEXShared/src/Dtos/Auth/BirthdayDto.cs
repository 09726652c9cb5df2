/*
 * A student row for birthday listings: id, name, class, section and RollNo, with Dob and DobAd as
 * separate date strings, a profile picture and an IssuedDate.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class BirthdayDto
{
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public short RollNo { get; set; }
    public string Dob { get; set; }
    public string DobAd { get; set; }
    public string ProfilePicture { get; set; }
    public string IssuedDate { get; set; }
}
