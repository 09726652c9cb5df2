/*
 * Carries one education entry of a talent profile, with data annotations that validators can
 * check: Faculty and Subject are required and length-capped, while the other strings have no
 * limits.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForCreateTalentEducations
    {
        public Guid TalentEducationId { get; set; }
        public Guid TalentInfoId { get; set; }

        [Required]
        [MaxLength(100)]
        public string Faculty { get; set; }

        [Required]
        [MaxLength(50)]
        public string Subject { get; set; }

        [Required]
        [DataType(DataType.Date)]
        public DateTime StartDate { get; set; }

        [DataType(DataType.Date)]
        public DateTime EndDate { get; set; }

        [DataType(DataType.DateTime)]
        public DateTimeOffset CreatedDate { get; set; }

        public DateTimeOffset? LastUpdate { get; set; }

        public bool TillNow { get; set; }

        public string University { get; set; }

        public string Img { get; set; }

        public GenderTypes GenderTypes { get; set; }
    }
}
