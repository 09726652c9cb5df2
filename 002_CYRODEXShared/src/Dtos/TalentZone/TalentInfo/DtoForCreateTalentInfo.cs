/*
 * Input for registering a talent profile. Names, birth date, email, mobile number and gender carry
 * length limits and required rules, and a password is optional.
 */
using CYRODEX.Shared.Enum;
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForCreateTalentInfo
    {
        public Guid TalentInfoId { get; set; }

        [MaxLength(100)]
        [Required]
        public string FirstName { get; set; } = null!;

        [MaxLength(100)]
        [Required]
        public string LastName { get; set; } = null!;

        /// <summary>
        /// Up to 10 characters; DataType.Date adds no format check.
        /// </summary>
        [Required, MaxLength(10), DataType(DataType.Date)]
        public string? Dob { get; set; }

        [MaxLength(100), DataType(DataType.EmailAddress), Required]
        public string? Email { get; set; }

        [MaxLength(10), DataType(DataType.PhoneNumber), Required]
        public string MobileNo { get; set; } = null!;      

        [DataType(DataType.DateTime)]
        public DateTimeOffset CreatedDate { get; set; }

        [DataType(DataType.DateTime)]
        public DateTimeOffset LastUpdateDate { get; set; }

        /// <summary>
        /// Nullable with Required, so a missing gender fails, and EnumDataType also rejects numbers
        /// outside GenderTypes.
        /// </summary>
        [Required]
        [EnumDataType(typeof(GenderTypes))]
        public GenderTypes? Gender { get; set; }

        public string? Password { get; set; }
    }
}
