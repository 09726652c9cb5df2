/*
 * One employment period for an employee, covering placement by department, designation and
 * manager, pay settings, job and shift settings, and milestone dates. Most fields carry Required
 * with custom messages. DepartmentName and DesignationName carry readable labels for the two ids.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForEmployeeEmploymentHistory
    {
        public Guid EHId { get; set; }
        [Required]
        public Guid EmployeeId { get; set; }
        [Required]
        public Guid OrgnId { get; set; }
        public DateTime JoinDate { get; set; } = DateTime.UtcNow;
        public Guid ManagerId { get; set; }
        /// <summary>
        /// RequiredAttribute only rejects null, so on these non-nullable Guid, enum, float, bool
        /// and int members it always passes; an omitted value reads as Guid.Empty or zero and is
        /// accepted.
        /// </summary>
        [Required(ErrorMessage = "Department is required!")]
        public Guid DepartmentId { get; set; }
        [Required(ErrorMessage = "Designation is required!")]
        public Guid DesignationId { get; set; }
        public int Grade { get; set; }
        public float GradeRate { get; set; }
        [Required(ErrorMessage = "Payment Rate Type is required!")]
        public PaymentRateTypes PaymentRateType { get; set; }
        [Required(ErrorMessage = "Pay Type is required")]
        public PayTypes PayType { get; set; }
        [Required(ErrorMessage = "Currency Type is required")]
        public CurrencyTypes CurrencyType { get; set; }
        [Required(ErrorMessage = "Base rate is required")]
        public float BaseRate { get; set; }
        [Required(ErrorMessage = "Job Type is required")]
        public JobTypes JobTypes { get; set; }
        [Required(ErrorMessage = "Job Status is required")]
        public JobStatus Status { get; set; }
        public bool IsManager { get; set; }
        [Required]
        public bool IsCurrent { get; set; }
        [Required(ErrorMessage = "Shift Type is required")]
        public ShiftType ShiftType { get; set; }
        [Required(ErrorMessage = "Daily Work Hours is required")]
        public int DailyWorkHours { get; set; }
        /// <summary>
        /// These three dates are non-nullable, so an unset one reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime PermanentDate { get; set; }
        public DateTime RetireDate { get; set; }
        public DateTime DropoutDate { get; set; }
        /// <summary>
        /// Created and modified stamps default to the UTC time at which the object is constructed.
        /// </summary>
        public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        // Additional Fields
        public string DepartmentName { get; set; } 
        public string DesignationName {  get; set; }    
    }
}
