/*
 * Read model of one new admission's academic fields.
 */
using System;


namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForGetStudentAcademicInfo
    {
        public Guid NewAdmissionId { get; set; }

        public string? AdmissionFor { get; set; } = null!;
        public string? PreviosClass { get; set; }
        public string? PreviousSchool { get; set; }
        /// <summary>
        /// An int here, while DtoForGetStudentinfo carries AdmSougtFor and ClassPassed as strings.
        /// </summary>
        public int AdmSougtFor { get; set; }
        public int ClassPassed { get; set; }
    }
}
