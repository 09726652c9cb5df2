/*
 * Pairs a talent id with one uploaded form file bound from a multipart request.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForFileName
    {
        public Guid TalentInfoId { get; set; }

        public IFormFile? FileUpload { get; set; } = null!;
    }
}
