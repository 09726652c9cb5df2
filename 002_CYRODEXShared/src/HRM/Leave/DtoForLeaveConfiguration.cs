/*
 * Sets how many leave days one leave type grants for an office and year, and which employees
 * qualify by department, position, gender and length of employment.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveConfiguration
{
    public int Year { get; set; }
    public bool IsActive { get; set; }
    public int AyearId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int Id { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime UpdatedOn { get; set; }
    public int TypeId { get; set; }
    public int LeaveDays { get; set; }
    public Applicable Applicable { get; set; }
    public string Department { get; set; }
    public short DepartmentId { get; set; }
    /// <summary>
    /// Duration, Gender and PositionId are nullable, so they can be left null, unlike DepartmentId,
    /// which is a plain short that defaults to 0.
    /// </summary>
    public EmploymentDuration? Duration { get; set; }
    public GenderTypes? Gender { get; set; }
    /// <summary>
    /// MinEmployment and MaxEmployment are plain ints, and no ordering between them is enforced
    /// here.
    /// </summary>
    public int MaxEmployment { get; set; }
    public int MinEmployment { get; set; }
    public string Position { get; set; }
    public short? PositionId { get; set; }
    public string TypeName { get; set; }
}
