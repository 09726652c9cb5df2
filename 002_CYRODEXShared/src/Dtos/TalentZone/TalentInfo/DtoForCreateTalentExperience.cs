/*
 * Carries one work-experience entry of a talent profile, keyed by its own Guid and the owning
 * TalentInfoId, with required, length-capped organization and designation text.
 */
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForCreateTalentExperience
    {
        public Guid TalentExperienceId { get; set; }
        public Guid TalentInfoId { get; set; }


        [Required]
        [MaxLength(250)]
        public string OrganizationName { get; set; }

        [Required]
        [MaxLength(75)]
        public string Designation { get; set; }

        [Required]
        [DataType(DataType.DateTime)]
        public DateTime StartDate { get; set; }

        [DataType(DataType.DateTime)]
        public DateTime EndDate { get; set; }
    }
}
