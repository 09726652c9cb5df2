/*
 * Links an employee to a bank account within an organization, along with the bank's name, account
 * type and branch.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForEmployeeBankInfoes
    {
        public Guid EBId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid OrgnId { get; set; }
        [Required(ErrorMessage = "Account No. is required!")]
        public string BankAccountNo { get; set; }
        [MaxLength(10)]
        public string RoutingNumber { get; set; }
        /// <summary>
        /// Required cannot fail on a non-nullable Guid or bool, so an unselected bank arrives as
        /// Guid.Empty and passes.
        /// </summary>
        [Required(ErrorMessage = "Please select a Bank!")]
        public Guid BankId { get; set; }
        [Required]
        public bool IsCurrent { get; set; }
        public string BankName { get; set; }
        public AccountTypes AccountType {  get; set; }
        public string Branch { get; set; }
        /// <summary>
        /// Both stamps default to the UTC time of construction; a caller or deserializer that sets
        /// them overwrites that value.
        /// </summary>
        public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedDate { get; set; } = DateTime.UtcNow;
    }
}
