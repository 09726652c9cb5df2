/*
 * Holds staff details for an ID card: identity, designation, picture, blood group, citizenship
 * number, birth date, address, mobile number, email, and QrCode and BarCode strings. Every field
 * except StaffId is a string.
 */
namespace Allevik.Scoms.Shared.Dtos;

public class StaffIdCardDto
{
    public int StaffId { get; set; }
    public string StaffCode { get; set; }
    public string StaffName { get; set; }
    public string Designation { get; set; }
    public string ProfilePicture { get; set; }
    public string BloodGroup { get; set; }
    public string CitizenshipNo { get; set; }
    public string Dob { get; set; }
    public string Address { get; set; }
    public string MobileNo { get; set; }
    public string QrCode { get; set; }
    public string BarCode { get; set; }
    public string Email { get; set; }
}
