/*
 * One work experience entry of a talent: organization, designation, and start and end dates.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForGetTalentWiseExperience
    {
        public Guid TalentExperienceId { get; set; }
        public Guid TalentInfoId { get; set; }

        /// <summary>
        /// StringLength caps the organization name at 250 characters and the designation at 75.
        /// </summary>
        [StringLength(250)]
        public string? OrganizationName { get; set; }

        [StringLength(75)]
        public string? Designation { get; set; }

        [StringLength(10)]
        [DataType(DataType.Date)]
        public DateTime StartDate { get; set; }
        [DataType(DataType.Date), StringLength(10)]
        public DateTime EndDate { get; set; }
    }
}
