/*
 * One address of an employee, with state, district and municipality ids plus their names, and an
 * IsCurrent flag.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForEmployeesAddress
    {
        public Guid EAddressId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid OrgnId { get; set; }
        [Required(ErrorMessage = "AddressLine1 is required")]
        public string AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        /// <summary>
        /// Required rejects a null or blank City even though the property type is nullable.
        /// </summary>
        [Required(ErrorMessage = "City is required")]
        public string? City { get; set; }
        /// <summary>
        /// ZipCode may be null; if given, it must be at most 11 characters, and
        /// DataType(PostalCode) adds no format check.
        /// </summary>
        [StringLength(11)]
        [DataType(DataType.PostalCode)]
        public string? ZipCode { get; set; }
        public int StateId { get; set; }
        public int DistrictId { get; set; }
        public int MunicipalityId { get; set; }
        public int WardNo { get; set; }
        public bool IsCurrent { get; set; }
        /// <summary>
        /// Both stamps default to the UTC time of construction unless overwritten.
        /// </summary>
        public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedDate { get; set; } = DateTime.UtcNow;

        public string? StateName { get; set; }
        public string? DistrictName { get; set; }
        public string? GPNPName {  get; set; }
    }
}
