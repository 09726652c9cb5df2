/*
 * Password-change request, validated with DataAnnotations before the values are used.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForChangePassword
    {
        [Required]
        [DataType(DataType.Password)]
        public string CurrentPassword { get; set; }
        [Required]
        [DataType(DataType.Password)]
        public string NewPassword { get; set; }
        /// <summary>
        /// Compare fails unless ConfirmPassword equals NewPassword exactly; DataType(Password) only
        /// marks the fields as passwords for UI rendering and checks no format.
        /// </summary>
        [Required]
        [DataType(DataType.Password)]
        [Compare("NewPassword", ErrorMessage = "The passwords does not match.")]
        public string ConfirmPassword { get; set; }
        [Required]
        public string UserName {  get; set; }
        public Guid EmployeeId { get; set; }
        public Guid OrgnId { get; set; }
    }
}
