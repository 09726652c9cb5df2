/*
 * Carries a student's personal record: names, birth date in two string forms, gender, caste,
 * religion, nationality, free and scholarship types, blood group, contact fields, image, and the
 * registration year and office.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentInfoes
{
    public int StudentId { get; set; }
    public int OnBoardingIdentityId { get; set; }
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// Dob and DobRoman are both strings, and nothing here parses them or keeps them in agreement.
    /// </summary>
    public string Dob { get; set; }
    public string DobRoman { get; set; }
    public string Gender { get; set; }
    public short CastId { get; set; }
    public int NationalityCountryId { get; set; }
    public short ReligionId { get; set; }
    public short FreeId { get; set; }
    public short ScholarshipTypeId { get; set; }
    public string BloodGroup { get; set; }
    public int PappId { get; set; }
    public int GappId { get; set; }
    public string Email { get; set; }
    public string PhoneNo { get; set; }
    /// <summary>
    /// A string rather than a byte array, so the picture itself is not held in this object.
    /// </summary>
    public string Image { get; set; }
    public short RegYear { get; set; }
    public short OfficeId { get; set; }
}
