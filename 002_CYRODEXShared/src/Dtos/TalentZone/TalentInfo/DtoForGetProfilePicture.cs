/*
 * Talent id with the profile image as raw bytes; JSON serializers send byte arrays as base64.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForGetProfilePicture
    {
        public Guid TalentInfoId { get; set; }

        public byte[]? ProfileImage { get; set; }
    }
}
