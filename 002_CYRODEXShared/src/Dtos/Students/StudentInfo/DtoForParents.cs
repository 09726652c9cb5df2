/*
 * Parent record tied to one student and one organization. It holds several name groups, contact
 * numbers, occupations and two address blocks, one plain and one whose fields carry a T prefix.
 * Zone, district and municipality ids are shorts here, while the admission read models use ints.
 */
using CYRODEX.Shared.Enum;
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForParents
    {

        public Guid ParentId { get; set; }
        public Guid OrgnId { get; set; }
        public Guid StudentId { get; set; }
        public string? PFirstName { get; set; }
        public string? PLastName { get; set; }
        /// <summary>
        /// The same Occupations enum types both Occupation and MOccupation.
        /// </summary>
        public Occupations Occupation { get; set; }
        public Religions Religion { get; set; }
        public Nationality Nationality { get; set; }
        public short ZoneId { get; set; }
        public short DistrictId { get; set; }
        public short MunicipalityId { get; set; }
        public string? AddressLineI { get; set; }
        public string? AddressLineII { get; set; }
        public string? City { get; set; }
        /// <summary>
        /// WardNo is a short here, but TWardNo below is an int.
        /// </summary>
        public short WardNo { get; set; }
        public string? PhoneO { get; set; }
        public string? PhoneR { get; set; }
        /// <summary>
        /// DataType.EmailAddress only marks the field for rendering and adds no format check.
        /// </summary>
        [DataType(DataType.EmailAddress)]
        public string? Email { get; set; }
        public string? MobileNo { get; set; }
        public string? MFirstName { get; set; }
        public string? MLastName { get; set; }
        public string? MMobileNo { get; set; }
        public Occupations MOccupation { get; set; }
        public string? GfFirstName { get; set; }
        public string? GfLastName { get; set; }
        public string? GmFirstName { get; set; }
        public string? GmLastName { get; set; }
        public short TZoneId { get; set; }
        public short TDistrictId { get; set; }
        public short TMunicipalityId { get; set; }
        public string? TAddressLineI { get; set; }
        public string? TAddressLineII { get; set; }
        public string? TCity { get; set; }
        public int TWardNo { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
    }
}
