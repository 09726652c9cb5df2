/*
 * Talent id with a resume file bound from a multipart upload.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForUploadTalentResume
    {
        public Guid TalentInfoId { get; set; }

        public IFormFile Resume { get; set; }
    }
}
