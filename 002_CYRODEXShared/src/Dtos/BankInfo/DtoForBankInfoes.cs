/*
 * Bank record for an organization, validated with DataAnnotations. It is declared in the
 * CYRODEX.Shared.Scoms namespace, so callers import that namespace rather than one under Dtos.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Scoms
{
    public class DtoForBankInfoes
    {
        public Guid BankId { get; set; }
        public Guid Orgnid { get; set; }
        [Required]
        public string BankName { get; set; }
        /// <summary>
        /// Required never fails on a non-nullable enum, because it is never null; an unset
        /// AccountType reads as the enum's zero value.
        /// </summary>
        [Required]
        public AccountTypes AccountType { get; set; }
        public string? AccountNo { get; set; }
        [Required]
        public string Branch { get; set; }
        [Required]
        public string? AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        /// <summary>
        /// StringLength lets null pass and caps a given ZipCode at 11 characters, and WardNo at 2;
        /// DataType(PostalCode) checks no format.
        /// </summary>
        [StringLength(11)]
        [DataType(DataType.PostalCode)]
        public string? ZipCode { get; set; }
        public int StateId { get; set; }
        public int DistrictId { get; set; }
        public int MunicipalityId { get; set; }
        [StringLength(2)]
        public string? WardNo { get; set; }
        /// <summary>
        /// IsActive starts true on every new instance.
        /// </summary>
        public bool IsActive { get; set; } = true;
    }
}
