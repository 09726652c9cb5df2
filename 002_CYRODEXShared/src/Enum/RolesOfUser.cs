/*
 * User roles, each one up to TransactionReverse labelled by matching Display and Description text,
 * so either attribute reader gets the same name.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Values skip 4, 6 and 17 to 29, so code must not assume the roles are contiguous or loop over
    /// a numeric range.
    /// </summary>
    public enum RolesOfUser
    {
        /// <summary>
        /// Zero, the default value, names no role; SuperAdmin starts at 1.
        /// </summary>
        [Display(Name = "Super Admin")]
        [Description("Super Admin")]
        SuperAdmin = 1,
        [Display(Name = "Orgn Admin")]
        [Description("Orgn Admin")]
        OrgnAdmin = 2,
        [Display(Name = "General User")]
        [Description("General User")]
        GeneralUser = 3,
        [Display(Name = "Parent")]
        [Description("Parent")]
        Parent = 5,
        [Display(Name = "General Employee")]
        [Description("General Employee")]
        GeneralEmployee = 7,
        [Display(Name = "Teacher")]
        [Description("Teacher")]
        Teacher = 8,
        [Display(Name = "Principal")]
        [Description("Principal")]
        Principal = 9,
        [Display(Name = "Vice Principal")]
        [Description("Vice Principal")]
        VicePrincipal = 10,
        [Display(Name = "School Admin")]
        [Description("School Admin")]
        SchoolAdmin = 11,
        [Display(Name = "Account")]
        [Description("Account")]
        Account = 12,
        [Display(Name = "HR")]
        [Description("HR")]
        HR = 13,
        [Display(Name = "Finance")]
        [Description("Finance")]
        Finance = 14,
        /// <summary>
        /// IT here is 15; JobGroups also has an IT member, valued 2, so values must not be cast
        /// between the two enums.
        /// </summary>
        [Display(Name = "IT")]
        [Description("IT")]
        IT = 15,
        [Display(Name = "Marketing")]
        [Description("Marketing")]
        Marketing = 16,
        [Display(Name = "Transportation")]
        [Description("Transportation")]
        Transportation = 30,
        [Display(Name = "Driver")]
        [Description("Driver")]
        Driver = 31,
        [Display(Name = "Transaction Reverse")]
        [Description("Transaction Reverse")]
        TransactionReverse = 32,
        /// <summary>
        /// Admin (33) onward carry neither attribute, so attribute-based label lookups find nothing
        /// for them.
        /// </summary>
        Admin = 33,
        Employee = 34,
        ExamController = 35,
        IQACQAincharge = 36,
        Select = 37
    }
}
