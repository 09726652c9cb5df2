/*
 * Carries organization details and current user details, plus Nepali and English dates and BS and
 * AD years. Every property is a nullable string, so any of them may be absent.
 */
namespace Allevik.Scoms.Shared.Dtos
{
    public class OrganizationInfoDto
    {
        public string? NepaliDate { get; set; }
        public string? EnglishDate { get; set; }
        public string? BsYear { get; set; }
        public string? AdYear { get; set; }
        public string? OfficeName { get; set; }
        public string? OfficeAddress { get; set; }
        public string? OfficePhoneNo { get; set; }
        public string? OfficeLogoUrl { get; set; }
        public string? OfficePanNo { get; set; }
        public string? CurrentUserName { get; set; }
        public string? CurrentUserDesignation { get; set; }
    }
}
