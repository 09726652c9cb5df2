/*
 * Input for editing a talent's basic profile. Unlike the create input, the birth date is optional,
 * and gender, password and CreatedDate are absent.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class DtoForUpdateTalentInfo
    {
        public Guid TalentInfoId { get; set; }

        [MaxLength(100)]
        [Required]
        public string FirstName { get; set; } = null!;

        [MaxLength(100)]
        [Required]
        public string LastName { get; set; } = null!;

        [MaxLength(10), DataType(DataType.Date)]
        public string? Dob { get; set; }

        /// <summary>
        /// Declared nullable, but Required still rejects a null or blank email.
        /// </summary>
        [MaxLength(100), DataType(DataType.EmailAddress), Required]
        public string? Email { get; set; }

        [MaxLength(10), DataType(DataType.PhoneNumber), Required]
        public string MobileNo { get; set; } = null!;

        [DataType(DataType.DateTime)]
        public DateTimeOffset LastUpdateDate { get; set; }
    }
}
