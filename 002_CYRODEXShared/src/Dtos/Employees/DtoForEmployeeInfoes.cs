/*
 * Full employee profile: identity and personal data checked by DataAnnotations, contact numbers,
 * several integer lookups, and lists of addresses, bank links and employment histories. FullName
 * follows FirstName and LastName until a non-blank value is assigned to it.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForEmployeeInfoes
    {
        /// <summary>
        /// FullName is built while FirstName and LastName are still unset, so it starts as a single
        /// space. While it stays blank, it is read from the current FirstName and LastName.
        /// </summary>
        public DtoForEmployeeInfoes()
        {
            FullName = FirstName + " " + LastName;
        }
        public Guid EmployeeId { get; set; }
        public Guid OrgnId { get; set; }
        public int StaffID { get; set; }
        public string? Code { get; set; }
        [Required(ErrorMessage = "First Name is required!")]
        [StringLength(150)]
        public string FirstName { get; set; }
        [Required(ErrorMessage = "Last Name is required!")]
        [StringLength(150)]
        public string LastName { get; set; }
        [StringLength(100)]
        public string? FFirstName { get; set; }
        [StringLength(100)]
        public string? FLastName { get; set; }
        [Required(ErrorMessage = "DOB is required!")]
        [DataType(DataType.Date)]
        public string? DOB { get; set; }
        /// <summary>
        /// EnumDataType rejects a value that is not a defined GenderTypes member, such as an
        /// integer cast outside the enum; Required alone could not, since an enum is never null.
        /// </summary>
        [Required(ErrorMessage = "Gender is required!")]
        [EnumDataType(typeof(GenderTypes))]
        public GenderTypes Gender { get; set; }
        [EnumDataType(typeof(MaritalStatusType))]
        public MaritalStatusType MaritalStatus { get; set; }
        public BloodGroupTypes BloodGroup { get; set; }
        [StringLength(20)]
        public string? CitizenshipNo { get; set; }
        [StringLength(15)]
        public string? SSN { get; set; }
        public string? PanNo { get; set; }
        [StringLength(15)]
        [DataType(DataType.PhoneNumber)]
        public string? PhoneNo { get; set; }
        [StringLength(15)]
        [DataType(DataType.PhoneNumber)]
        public string? MobileNoI { get; set; }
        [StringLength(15)]
        [DataType(DataType.PhoneNumber)]
        public string? MobileNoII { get; set; }
        /// <summary>
        /// Required rejects a null or blank Email; DataType(EmailAddress) only labels the field and
        /// does not check the address format.
        /// </summary>
        [Required(ErrorMessage = "Email is required")]
        [DataType(DataType.EmailAddress)]
        [StringLength(300)]
        public string? Email { get; set; }
        public int OfficeId { get; set; }
        public int CDistrictID { get; set; }
        public int AssetsID { get; set; }
        public int LiabilityID { get; set; }
        public int BsYearID { get; set; }
        public int AdYearId {  get; set; }
        public bool IsUp { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        private string? fullName;
        public string FullName
        {
            // With FirstName "Jane", LastName "Doe" and no FullName set, this returns "Jane Doe";
            // after FullName = "J. Doe" it returns that even if the names change, and with both
            // names null it returns a single space.
            get => string.IsNullOrWhiteSpace(fullName) ? FirstName + " " + LastName : fullName;
            set => fullName = value;
        }
        /// <summary>
        /// These three lists are not initialized and stay null until assigned.
        /// </summary>
        public List<DtoForEmployeesAddress> EmployeesAddresses { get; set; }
        public List<DtoForEmployeeBankInfoes> EmployeeBankInfoes { get; set; }
        public List<DtoForEmployeeEmploymentHistory> EmploymentHistories { get; set; }
    }
}
