/*
 * Carries one staff member's full profile: names, address ids, contacts, department and position,
 * dates as text, salary figures, bank and tax data, and display names for position and address.
 * Validation attributes mark required and length-limited fields, and two enum fields are left out
 * of JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStaffInfo : ClientTenant
{
    public int StaffId { get; set; }
    public string Code { get; set; }
    /// <summary>
    /// Required also rejects empty strings, so FirstName, LastName, FFirstName and Dob must hold
    /// text.
    /// </summary>
    [Required]
    public string FirstName { get; set; }
    [Required]
    public string LastName { get; set; }
    [Required]
    public string FFirstName { get; set; }
    public string FLastName { get; set; }
    [Required]
    public string Dob { get; set; }
    /// <summary>
    /// JsonIgnore Always drops Gender in both directions with System.Text.Json, so a JSON client
    /// neither sees nor sets it, and it stays at the enum default after deserialization.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
    public GenderTypes Gender { get; set; }
    public int ZoneId { get; set; }
    public int DistrictId { get; set; }
    public int VdcId { get; set; }
    public string WardNo { get; set; }
    public string Tole { get; set; }
    public string Phone1 { get; set; }
    public string Phone2 { get; set; }
    public string MobileNo { get; set; }
    public string Email { get; set; }
    public int DepartmentId { get; set; }
    public int PositionId { get; set; }
    public int StatusId { get; set; }
    public int GroupId { get; set; }
    public int Grade { get; set; }
    public string JoinDate { get; set; }
    public string RetireDate { get; set; }
    public string PermanentDate { get; set; }
    public string CitizenshipNo { get; set; }
    public int CDistrictId { get; set; }
    public int AssetsId { get; set; }
    public int LiabilityId { get; set; }
    public string Photo { get; set; }
    public string BankAc { get; set; }
    public int BankId { get; set; }
    public string UpdateDate { get; set; }
    /// <summary>
    /// Left out of JSON like Gender, so it keeps its default value after deserialization.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
    public MaritalStatusType MaritalStatus { get; set; }
    public string UserName { get; set; }
    public int AYearId { get; set; }
    public int FYearId { get; set; }
    public int AccessId { get; set; }
    /// <summary>
    /// Float here, while DtoForSalarySetup holds GradeRate and BasicSalary as decimal, so copying
    /// between them converts types.
    /// </summary>
    public float GradeRate { get; set; }
    public float BasicSalary { get; set; }
    public string DropOutDate { get; set; }
    public string PanNo { get; set; }
    public string BloodGroup { get; set; }
    public int SOfficeId { get; set; }
    /// <summary>
    /// Each Tax field holds at most one character: "Y" passes, "Yes" fails MaxLength(1), and null
    /// passes.
    /// </summary>
    [MaxLength(1)]
    public string Tax1 { get; set; }
    [MaxLength(1)]
    public string Tax10 { get; set; }
    [MaxLength(1)]
    public string Tax15 { get; set; }
    [MaxLength(1)]
    public string Tax20 { get; set; }
    [MaxLength(1)]
    public string Tax25 { get; set; }
    [MaxLength(1)]
    public string Tax30 { get; set; }
    [MaxLength(1)]
    public string Tax35 { get; set; }
    [MaxLength(1)]
    public string Tax36 { get; set; }
    public int EnrollNo { get; set; }
    public string ExpiryDate { get; set; }
    
    public short OAssetsId { get; set; }

    public int SelOffice { get; set; }

    public bool IsUp { get; set; }

    public string Sign { get; set; }
    
    public string PositionName { get; set; }
    public string VdcName { get; set; }
    public string DistrictName { get; set; }
    public string ZoneName { get; set; }
}
