/*
 * Carries the editable fields of an existing admission form, with defaults so that a fresh
 * instance starts as a pending application stamped with the current UTC time. Column attributes
 * give SQL types such as varchar(50) for entity mapping, but validation does not check them. Only
 * StringLength, EnumDataType and nullability shape input here. Most lookup ids are nullable,
 * unlike in the request form.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Utils;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForUpdateAdmissionForm
    {
        public Guid NewAdmissionId { get; set; }
        public Guid OrgnaizationInfoID { get; set; }

        [Column(TypeName = "varchar(50)")]
        public string FirstName { get; set; } = string.Empty;

        [Column(TypeName = "varchar(50)")]
        public string LastName { get; set; } = string.Empty;

        /// <summary>
        /// Only the 10-character cap is validated here, not the text form of the date.
        /// </summary>
        [StringLength(10)]
        public string DOB { get; set; } = string.Empty;

        /// <summary>
        /// This defaults to Unknown, a defined member, so an unbound instance still passes
        /// EnumDataType.
        /// </summary>
        [EnumDataType(typeof(GenderTypes))]
        public GenderTypes Gender { get; set; } = GenderTypes.Unknown;

        [EnumDataType(typeof(Religions))]
        public Religions? Religion { get; set; }

        /// <summary>
        /// This is nullable here, and EnumDataType lets null through.
        /// </summary>
        [EnumDataType(typeof(StudentCasts))]
        public StudentCasts? StudentCast { get; set; }

        /// <summary>
        /// This starts at the app-wide default nationality id but stays nullable, so it can be
        /// cleared.
        /// </summary>
        public int? NationalityID { get; set; } = AppDefaults.Nepal_Nationality_Id;

        public int AdmSougtFor { get; set; }
        public int ClassPassed { get; set; }

        [Column(TypeName = "varchar(150)")]
        public string PreviousSchool { get; set; } = string.Empty;

        [Column(TypeName = "varchar(30)")]
        public string BusStop { get; set; } = string.Empty;

        [Column(TypeName = "varchar(50)")]
        public string FFirstName { get; set; } = string.Empty;

        [Column(TypeName = "varchar(50)")]
        public string FLastName { get; set; } = string.Empty;

        public int? FOccupationId { get; set; }

        [Column(TypeName = "varchar(50)")]
        public string MFirstName { get; set; } = string.Empty;

        [Column(TypeName = "varchar(50)")]
        public string MLastName { get; set; } = string.Empty;

        [Display(Name = "Occupation")]
        public int? MOccupationId { get; set; }

        [Column(TypeName = "varchar(10)"), DataType(DataType.PhoneNumber)]
        public string HPhoneNo { get; set; } = string.Empty;

        [Column(TypeName = "varchar(10)"), DataType(DataType.PhoneNumber)]
        public string MobileNo { get; set; } = string.Empty;

        [Column(TypeName = "varchar(10)"), DataType(DataType.PhoneNumber)]
        public string OPhoneNo { get; set; } = string.Empty;

        /// <summary>
        /// Address ids are nullable here, so an update can leave them unset.
        /// </summary>
        public int? StatesID { get; set; }
        public int? DistrictId { get; set; }
        public int? MunicipalityId { get; set; }

        [Column(TypeName = "varchar(4)")]
        public string WardNo { get; set; } = string.Empty;

        [Display(Name = "Village/Tole"),Column(TypeName = "varchar(100)")]
        public string Tole { get; set; } = string.Empty;

        /// <summary>
        /// New instances start as Pending, stored as the enum's int value.
        /// </summary>
        public int? AdmissionFormStatusId { get; set; } = (int)AdmissionFormStatus.Pending;

        /// <summary>
        /// UtcNow is read as each instance is constructed, so an unassigned form carries its
        /// creation time.
        /// </summary>
        public DateTimeOffset AppliedDate { get; set; } = DateTimeOffset.UtcNow;

        /// <summary>
        /// DataType.EmailAddress is only a hint, so no format or presence check applies.
        /// </summary>
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; } = string.Empty;
    }
}
