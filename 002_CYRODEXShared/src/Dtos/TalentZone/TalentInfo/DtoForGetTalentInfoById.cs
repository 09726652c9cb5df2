/*
 * Read model of one talent profile: names, contact details, country id, recent job title,
 * addresses, web links, an image reference and gender.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForGetTalentInfoById
    {

        public Guid TalentInfoId { get; set; }
        public string FirstName { get; set; } = null!;
        public string LastName { get; set; } = null!;
        public string? Dob { get; set; }

        public string? Email { get; set; }
        public string? MobileNo { get; set; }
        public int CountryId { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, unlike the other text fields.
        /// </summary>
        public string RecentJobTitle { get; set; } = string.Empty;
        public string? AddressI { get; set; }
        public string? AddressII { get; set; }
        public string? WebSite { get; set; }
        public string? Github { get; set; }
        public string? Twiter { get; set; }
        public string? Facebook { get; set; }
        /// <summary>
        /// Img is text, while DtoForGetProfilePicture carries image bytes.
        /// </summary>
        public string? Img { get; set; }
        [EnumDataType(typeof(GenderTypes))]
        public GenderTypes Gender { get; set; }


    }
}
