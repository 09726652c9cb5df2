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
    public string LeaveDays { get; set; }
    public string Applicable { get; set; }
    public string Department { get; set; }
    public string Duration { get; set; }
    public string Gender { get; set; }
    public string MaxEmployment { get; set; }
    public string MinEmployment { get; set; }
    public string Position { get; set; }
    public string TypeName { get; set; }
}
