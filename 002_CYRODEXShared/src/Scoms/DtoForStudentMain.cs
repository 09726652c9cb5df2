/*
 * Holds a student's main record: personal details, registration and admission data, cast, religion
 * and nationality ids with their names, contact and address details, and a link to a parent. It
 * also nests the student's yearly detail rows, transport history and DsBr history, so one object
 * can carry the whole profile. Age is computed from Dob on each read rather than stored.
 */
using CYRODEX.Shared.StringHelper;
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentMain : ClientTenant
{
    public int StudentID { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string? Dob { get; set; }
    public string? DobAd { get; set; }
    public string? RegDate { get; set; }
    public string? RegistrationNo { get; set; }
    public string Gender { get; set; }
    public short AdmYearID { get; set; }
    public short Nationality { get; set; }
    public short ReligionID { get; set; }
    public string BloodGroup { get; set; }
    public short CastID { get; set; }
    public short ReferenceID { get; set; } = 0;
    public string? Photo { get; set; }
    public string? DisableType { get; set; }
    public short StudentNo { get; set; }
    public decimal Height { get; set; }
    public decimal Weight { get; set; }
    public string? PhoneNo { get; set; }
    public string? CitizenShipNo { get; set; }
    public string? Comments { get; set; }
    public string? ExpiryDate { get; set; }
    public string? EmisNo { get; set; }
    public short HobbyId { get; set; }
    public short AcGroup { get; set; }
    public short FileNo { get; set; }
    public string? ReligionName { get; set; }
    public int ParentId { get; set; }
    public string? NationalityName { get; set; }
    public string? CastName { get; set; }
    public string? EmailAddress { get; set; }
    public string? UniqueIdentity { get; set; }
    public string? RfId { get; set; }
    public int BatchId { get; set; }
    /// <summary>
    /// Unlike the two history lists below, StudentDetails has no initializer and stays null until
    /// it is assigned.
    /// </summary>
    public List<DtoForStudentDetail>? StudentDetails { get; set; }
    /// <summary>
    /// Has no setter and passes the current Dob text to AgeHelper.GetAgeAndMonth on every read, so
    /// it follows any change to Dob.
    /// </summary>
    public string Age { get { return AgeHelper.GetAgeAndMonth(Dob); } }
    public DtoForParent? Parent { get; set; }
    /// <summary>
    /// Both history lists start empty, so callers can add to them without creating the list first.
    /// </summary>
    public List<DtoForStudentTransportationHistory> TransportationHistories { get; set; } = new();
    public List<DtoForDsBrHistory> DsBrHistories { get; set; } = new();
    public string? AdmissionYear { get; set; }
    public int LastUpdatedBy { get; set; }
    public string Email { get; set; }
    public int NationalityCountryId { get; set; }
    public int PappId { get; set; }
    public int GappId { get; set; }
    public string Image { get; set; }
    public string MiddleName { get; set; }
    public short ScholarshipTypeId { get; set; }
    public int OnBoardingIdentityId { get; set; }
    public string Address { get; set; }
    public string HouseNumber { get; set; }
    public string SubLocation { get; set; }
    public string Location { get; set; }
}
