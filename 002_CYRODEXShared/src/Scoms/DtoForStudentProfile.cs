/*
 * Holds a student's profile for display or editing: personal details, father's and mother's names,
 * occupations and phone numbers, and two address blocks. The fields with a T prefix repeat the
 * zone, district, Vdc, tole and ward fields as a second address. The profile also lists academic
 * history per year as DtoForStudentAcademicHistory rows.
 */
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;
using static System.Runtime.InteropServices.JavaScript.JSType;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentProfile: ClientTenant
{
    public int StudentID { get; set; }
    public int ParentId { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Gender { get; set; }
    public string? Dob { get; set; }
    public string? PhotoUrl { get; set; }
    public string? Photo { get; set; }
    public string? AdmissionDate { get; set; }
    public string? Nationality { get; set; }
    public string? Religon { get; set; }
    public string? FFirstName { get; set; }
    public string? FLastName { get; set; }
    public string? FOccupation { get; set; }
    public string? Email { get; set; }
    public string? MobileNo { get; set; }    
    public string? PhoneR { get; set; }    
    public string? PhoneO { get; set; }
    public string? MFirstName { get; set; }
    public string? MLastName { get; set; }
    public string? MOccupation { get; set; }
    public string? MMobileNo { get; set; }
    public string? ZoneName { get; set; }
    public string? DistrictName { get; set; }
    public string? VdcName { get; set; }
    public string? Tole { get; set; }
    public int WardNo { get; set; }
    public string? TZoneName { get; set; }
    public string? TDistrictName { get; set; }
    public string? TVdcName { get; set; }
    public string? TTole { get; set; }
    public int TWardNo { get; set; }
    /// <summary>
    /// MaxLength(1) limits IsActive to one character when the object is checked with
    /// DataAnnotations validation; assignment itself is not checked.
    /// </summary>
    [MaxLength(1)]
    public string IsActive { get; set; }
    public short AyearId { get; set; }
    public string? UniqueIdentity { get; set; }
    /// <summary>
    /// Nullable and not initialised, so it is null until a caller fills it.
    /// </summary>
    public List<DtoForStudentAcademicHistory>? AcademicHistories { get; set; }
    public string AcademicNo { get; set; }
    public string MiddleName { get; set; }
    public string Section { get; set; }
}

/// <summary>
/// Holds one year of a student's enrolment inside the profile: ids and names for class and section,
/// roll number, bus stop, level, group, shift, and the threshold amount for that year.
/// </summary>
public class DtoForStudentAcademicHistory 
{
    public int DetailID { get; set; }
    public short OfficeId { get; set; }
    public int StudentID { get; set; }
    public string? Year { get; set; }
    public short AYearId { get; set; }
    public string? ClassName { get; set; }
    public string? SectionName { get; set; }
    public short RollNo { get; set; }
    public string? BusStopName { get; set; }
    public short ClassID { get; set; }
    public short SectionId { get; set; }
    public short LevelId { get; set; }
    public short GroupId { get; set; }
    public short ShiftId { get; set; }
    public decimal ThresholdAmount { get; set; }
    public string IsActive { get; set; }
}
