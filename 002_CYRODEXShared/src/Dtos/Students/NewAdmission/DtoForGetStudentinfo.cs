/*
 * Full read model of one new admission application: the applicant, academic choices, parents,
 * address and form status. Several values come both as ids and as display text, such as
 * FOccupationId and FOccupation or StatesID and StateName.
 */
using CYRODEX.Shared.Enum;
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForGetStudentinfo
    {
        public Guid NewAdmissionId { get; set; }
        public Guid OrgnaizationInfoID { get; set; }

        public string ApplicationNo { get; set; } = null!;
        public string FirstName { get; set; } = null!;
        public string LastName { get; set; } = null!;
        /// <summary>
        /// Date of birth is kept as text, and no format is checked here.
        /// </summary>
        public string DOB { get; set; } = null!;
        public GenderTypes Gender { get; set; }

        /// <summary>
        /// Nullable enum: EnumDataType rejects a number outside Religions but lets null through.
        /// </summary>
        [EnumDataType(typeof(Religions))]
        public Religions? Religion { get; set; }
        [EnumDataType(typeof(StudentCasts))]
        public StudentCasts? StudentCast { get; set; }
        /// <summary>
        /// Text here, while DtoForGetStudentAcademicInfo holds AdmSougtFor and ClassPassed as ints.
        /// </summary>
        public string? AdmSougtFor { get; set; }
        public string? ClassPassed { get; set; }
        public string? PreviousSchool { get; set; }
        public string? BusStop { get; set; }
        public string? FFirstName { get; set; }
        public string? FLastName { get; set; }
        public int FOccupationId { get; set; }
        public string? MFirstName { get; set; }
        public string? MLastName { get; set; }
        public int MOccupationId { get; set; }
        public string? HPhoneNo { get; set; }
        public string? MobileNo { get; set; }
        public string? OPhoneNo { get; set; }
        public int StatesID { get; set; }
        public int DistrictId { get; set; }
        public int MunicipalityId { get; set; }
        public string? WardNo { get; set; }
        public string? Tole { get; set; }
        /// <summary>
        /// Numeric form status, alongside the Status text further down.
        /// </summary>
        public int AdmissionFormStatusId { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the offset that the application time was recorded with.
        /// </summary>
        public DateTimeOffset AppliedDate { get; set; }
        public string? Email { get; set; }
        public string? Status { get; set; }
        public string? FOccupation { get; set; }
        public string? MOccupation { get; set; }
        public string? StateName { get; set; }
        public string? DistrictName { get; set; }
        public string? MunicipalityName { get; set; }
    }
}
