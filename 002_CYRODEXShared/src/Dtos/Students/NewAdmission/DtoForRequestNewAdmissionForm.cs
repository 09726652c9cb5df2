/*
 * Carries one new-admission application from a client form: student details, the F- and M-prefixed
 * name and occupation fields, phone numbers, address ids and email. Data annotations drive
 * validation. Required and the length caps reject bad text, EnumDataType rejects undefined enum
 * values, and Display names fill the {0} placeholder in each ErrorMessage.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Students.NewAdmission;

public class DtoForRequestNewAdmissionForm
{
    public Guid NewAdmissionId { get; set; }
    /// <summary>
    /// Required only rejects null, and a Guid is never null, so Guid.Empty still passes.
    /// </summary>
    [Required]
    public Guid OrgnaizationInfoID { get;set; }
    public string ApplicationNo { get; set; } = string.Empty;

    [MaxLength(50)]
    [Required(ErrorMessage ="{0} is must be required"),Display(Name ="First Name")]
    public string FirstName { get; set; } = string.Empty; 
    [MaxLength(50),Required(ErrorMessage ="{0} is must be required"),Display(Name ="Last Name")]
    public string LastName { get; set; } = string.Empty;
    /// <summary>
    /// With no Display name, {0} becomes DOB. DataType.Date is only a formatting hint, so just the
    /// 10-character cap applies, which fits yyyy-MM-dd.
    /// </summary>
    [StringLength(10),DataType(DataType.Date),Required(ErrorMessage ="{0} field must be required")]
    public string DOB {  get; set; } = string.Empty ;
    /// <summary>
    /// EnumDataType rejects numbers that are not defined GenderTypes members. Required cannot fail
    /// on a non-nullable enum.
    /// </summary>
    [EnumDataType(typeof(GenderTypes),ErrorMessage = "{0} must be required"),Required]
    public GenderTypes Gender { get; set; } 
    [EnumDataType(typeof(Religions))]
    public Religions? Religion { get; set; }

    /// <summary>
    /// This is non-nullable, so an unset value is 0, which passes only if 0 is a defined
    /// StudentCasts member.
    /// </summary>
    [EnumDataType(typeof(StudentCasts))]
    public StudentCasts StudentCast { get; set; } 
    public int AdmSougtFor { get; set; }
    public int ClassPassed {  get; set; }
    [MaxLength(150),Required(ErrorMessage = "{0} field must be requires"),Display(Name ="Previous School")]
    public string PreviousSchool { get; set; } = string.Empty ;
    [MaxLength(50)]
    public string BusStop { get; set; } = string.Empty ;

    [MaxLength(50)]
    public string FFirstName { get; set; } = string.Empty;
    [MaxLength(50)]
    public string FLastName { get; set; } = string.Empty;
    public int? FOccupationId { get; set; }
    [MaxLength(50)]
    public string MFirstName { get; set; } = string.Empty;
    [MaxLength(50)]
    public string MLastName { get; set; } = string.Empty;
    [Display(Name = "Occupation")]
    public int MOccupationId { get; set; }

    /// <summary>
    /// DataType.PhoneNumber does not check the format, so only the 10-character cap is enforced.
    /// </summary>
    [MaxLength(10),DataType(DataType.PhoneNumber)]
    public string HPhoneNo { get; set; } = string.Empty;
    [MaxLength(10),DataType(DataType.PhoneNumber),Required(ErrorMessage = "{0} field must be required"),Display(Name = "Mobile No")]
    public string MobileNo { get; set; } = string.Empty;
    [MaxLength(10),DataType(DataType.PhoneNumber)]
    public string OPhoneNo { get; set; } = string.Empty;

    /// <summary>
    /// An int is never null, so Required passes even at 0; the same holds for DistrictId.
    /// </summary>
    [Required(ErrorMessage = "{0} field must be required"),Display(Name = "State")]
    public int StatesID { get; set; }
    [Required(ErrorMessage = "{0} field Must be Required"),Display(Name = "District")]
    public int DistrictId { get; set; }
    public int MunicipalityId { get; set; }
    [MaxLength(4)]
    public string WardNo { get; set; } = string.Empty;
    [Display(Name = "Village/Tole"),MaxLength(100)]
    public string Tole { get; set; } = string.Empty;

    public int AdmissionFormStatusId { get; set; }
    public DateTimeOffset AppliedDate { get; set; }

    /// <summary>
    /// DataType.EmailAddress does not validate the address format, while Required still rejects
    /// empty input.
    /// </summary>
    [DataType(DataType.EmailAddress),Required(ErrorMessage ="{0} field must be required")]
    public string Email { get; set; } = string.Empty ;
    /// <summary>
    /// New instances start at Feedbacks.Unknown, stored as its int value.
    /// </summary>
    public  int Feedback { get; set; } = (int)Feedbacks.Unknown ;

    public string OrgnName { get; set; } = string.Empty ;
}
