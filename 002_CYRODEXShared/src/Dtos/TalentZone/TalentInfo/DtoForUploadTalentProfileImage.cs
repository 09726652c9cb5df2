/*
 * Talent id with a profile image file bound from a multipart upload.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForUploadTalentProfileImage
    {
        public Guid TalentInfoId { get; set; }

        public IFormFile ProfileImage { get; set; }
    }
}
