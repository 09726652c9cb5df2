/*
 * Student profile for one organization with its nested enrollment records and parent record, so
 * one object can carry a whole student. Personal, medical and background fields are mostly enums
 * and decimals, and dates are text.
 */
using CYRODEX.Shared.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForStudentInfoes
    {
        public Guid StudentId { get; set; }
        public Guid OrgnId { get; set; }
        public int OStudentID { get; set; }
        [Required]
        public string FirstName { get; set; } = null!;

        [Required]
        public string LastName { get; set; } = null!;

        /// <summary>
        /// Declared nullable, yet Required rejects null, empty and whitespace values.
        /// </summary>
        [Required]
        public string? Dob { get; set; }

        public string? RegDate { get; set; }
        public string? RegistrationNo { get; set; }
        /// <summary>
        /// A non-nullable enum is never null, so Required passes for any value, including 0.
        /// </summary>
        [Required]
        public GenderTypes Gender { get; set; }

        public Guid AdmYearId { get; set; }

        public Nationality Nationality { get; set; }
        public Religions Religion { get; set; }

        public BloodGroupTypes BloodGroup { get; set; }

        public StudentCasts StudentCast { get; set; }
        public short ReferenceId { get; set; }

        public string? PhotoUrl { get; set; }
        public DisableTypes DisableType { get; set; }

        public short StudentNo { get; set; }
        public decimal Height { get; set; }


        public decimal Weight { get; set; }
        public string? PhoneNo { get; set; }

        public string? Comments { get; set; }
        public Hobbies Hobby { get; set; }
        public string? CitizenShipNo { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }

        /// <summary>
        /// Both nested members are nullable, so a student can be sent without details or parents.
        /// </summary>
        public List<DtoForStudentDetails>? StudentDetails { get; set; }
        public DtoForParents? Parents { get; set; }
    }
}
