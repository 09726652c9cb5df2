/*
 * Extends DtoForStudentDetail with what a dashboard shows for a student: names, parents' contacts,
 * address, dates of birth, the day's attendance, faculty and program, and school and office
 * details. Several members reuse names from DtoForStudentDetail and so hide the inherited ones.
 * Code that holds the object as DtoForStudentDetail reads the base members, while code that holds
 * it as this type reads these.
 */
using CYRODEX.Shared.Enum;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentInfoDisplayInDashboard : DtoForStudentDetail
{
    public int ParentId { get; set; }
    public string? RegistrationNo { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? GroupType { get; set; }
    public string? ShiftName { get; set; }
    public string Gender { get; set; }
    public string? HouseName { get; set; }
    public string? CasteName { get; set; }
    public short AcGroup { get; set; }
    public short FileNo { get; set; }
    public bool IsPresent { get; set; }
    public string? InTime { get; set; }
    public string? OutTime { get; set; }
    /// <summary>
    /// ProfilePicture, Email, CountryId and ClassChangeStatus repeat base member names in this way,
    /// so each is stored separately from its inherited counterpart.
    /// </summary>
    public string? ProfilePicture { get; set; }
    public string? FatherFirstName { get; set; }
    public string? FatherLastName { get; set; }
    public string? FatherMobileNo { get; set; }
    public string? MotherFirstName { get; set; }
    public string? MotherLastName { get; set; }
    public string? MotherMobileNo { get; set; }
    public string? ParentEmail { get; set; }
    public string? StudentEmail { get; set; }
    public string? Address { get; set; }
    public string? Dob { get; set; }
    public string? BloodGroup { get; set; }
    public string? DobAd { get; set; }
    public string? StudentMobileNo { get; set; }
    public string? StudentCast { get; set; }
    /// <summary>
    /// Hides the inherited string Status with an AttendanceStatus value, so the two can differ on
    /// one object.
    /// </summary>
    public AttendanceStatus Status { get; set; }
    public string? UniqueIdentity { get; set; }
    public StudentClassChangeStatus ClassChangeStatus { get; set; }
    public string? Faculty { get; set; }
    public string? Program { get; set; }
    public string PrimaryContactNum { get; set; }
    public int GuardianNo { get; set; }
    public string Email { get; set; }
    public string ProfilePictureSign { get; set; }
    public string Name { get; set; }
    public string GroupName { get; set; }
    public string FatherName { get; set; }
    public string OfficeCode { get; set; }
    public string SchoolName { get; set; }
    public int UserYear { get; set; }
    public string ValidTill { get; set; }
    public int Id { get; set; }
    public int CountryId { get; set; }
}
