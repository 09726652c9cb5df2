/*
 * One student entrance form: names, gender, dates, location, class and institution references,
 * form and registration numbers, an admission flag and dues carried from a previous institution.
 */
namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class DtoForStudentEntranceForm
{
    /// <summary>
    /// Dob and AdmDate are plain strings, so nothing here parses or checks their format.
    /// </summary>
    public string Dob { get; set; }
    public string ContactNo { get; set; }
    public string VdcName { get; set; }
    public short VdcId { get; set; }
    public int OfficeId { get; set; }
    public short AYearId { get; set; }
    public string TenantId { get; set; }
    /// <summary>
    /// InstitutionId is a short like DtoForInstitution.IId; the nested Institution object and
    /// InstitutionName are separate properties that nothing here keeps in step with it.
    /// </summary>
    public short InstitutionId { get; set; }
    public CYRODEX.Shared.Scoms.StudentEntrance.DtoForInstitution Institution { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string FFirstName { get; set; }
    public string FLastName { get; set; }
    public CYRODEX.Shared.Enum.GenderTypes Gender { get; set; }
    public int ClassId { get; set; }
    public short ZoneId { get; set; }
    public short DistrictId { get; set; }
    public string Address { get; set; }
    public int RegistrationNumber { get; set; }
    public int Id { get; set; }
    public int StudentId { get; set; }
    public int FormNo { get; set; }
    public string AdmDate { get; set; }
    public string ClassName { get; set; }
    public string InstitutionName { get; set; }
    public bool IsAdmitted { get; set; }
    public string ZoneName { get; set; }
    public string DistrictName { get; set; }
    public decimal DuesFromPreviousInstitution { get; set; }
}
