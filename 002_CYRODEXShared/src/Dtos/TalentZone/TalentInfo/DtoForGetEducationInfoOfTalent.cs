/*
 * One education entry of a talent, linked by TalentInfoId, with faculty, subject, university and
 * non-nullable start and end dates.
 */
using System;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForGetEducationInfoOfTalent
    {
        public Guid TalentEducationId { get; set; }
        public Guid TalentInfoId { get; set; }
        public string? Faculty { get; set; }
        public string? Subject { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string? University { get; set; }

    }
}
