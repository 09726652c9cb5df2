/*
 * Carries a full staff record: personal, family, address, bank, employment and office details,
 * display text for the linked ids, and the offices the person is assigned to.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.HRM;

public class StaffMainDto
{
    public string Photo { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string MobileNo { get; set; }
    public string VdcName { get; set; }
    public int VdcId { get; set; }
    public string JoinDate { get; set; }
    public string PermanentDate { get; set; }
    /// <summary>
    /// OfficeId is short while SelOffice is int, so a value above 32767 fits only in SelOffice.
    /// </summary>
    public short OfficeId { get; set; }
    public int StatusId { get; set; }
    public string WardNo { get; set; }
    public EmploymentType EmploymentType { get; set; }
    public string Dob { get; set; }
    public string FFirstName { get; set; }
    public string FLastName { get; set; }
    public string CitizenshipNo { get; set; }
    public string Tole { get; set; }
    public string Phone1 { get; set; }
    public string PanNo { get; set; }
    public string Email { get; set; }
    public string BankAc { get; set; }
    public MaritalStatusType MaritalStatus { get; set; }
    public GenderTypes Gender { get; set; }
    public short CastId { get; set; }
    public string NationalIdNo { get; set; }
    public string BloodGroup { get; set; }
    public int CDistrictId { get; set; }
    public int ZoneId { get; set; }
    public int DistrictId { get; set; }
    public int DepartmentId { get; set; }
    public int PositionId { get; set; }
    public int BankId { get; set; }
    public int SelOffice { get; set; }
    /// <summary>
    /// ManagerId is short, unlike the int StaffId, so a manager's staff id must fit in 32767 to be
    /// stored here.
    /// </summary>
    public short ManagerId { get; set; }
    public int EnrollNo { get; set; }
    public int Grade { get; set; }
    public int GroupId { get; set; }
    public string RetireDate { get; set; }
    public int YearId { get; set; }
    public string TenantId { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int StaffId { get; set; }
    public string Code { get; set; }
    public string PositionName { get; set; }
    public string DepartmentName { get; set; }
    public string ZoneName { get; set; }
    public string DistrictName { get; set; }
    /// <summary>
    /// AssignedOffice holds short office ids and is null until assigned, so check it before
    /// enumerating.
    /// </summary>
    public List<short> AssignedOffice { get; set; }
    /// <summary>
    /// The ? on this reference type only takes effect where nullable reference types are enabled;
    /// otherwise it is an ordinary nullable reference.
    /// </summary>
    public CYRODEX.Shared.Scoms.DtoForScomsUserOffice? LastLoginOffice { get; set; }
    public string DisplayName { get; set; }
    public string ProfilePicture { get; set; }
}
