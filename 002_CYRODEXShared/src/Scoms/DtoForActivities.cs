/*
 * Records one activity entry about a student for an office and year: heading, description, who
 * submitted it, audit fields, and a flag to disable the parent view.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForActivities
{
    public DateTime CreatedDateTime { get; set; }
    public bool DisableParentView { get; set; }
    public string Heading { get; set; }
    public string SubmittedBy { get; set; }
    public int ActivityID { get; set; }
    public int StudentID { get; set; }
    public string Descriptions { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public string WUpdatedBy { get; set; }
    public DateTime UpdatedDateTime { get; set; }
    public string WCreatedBy { get; set; }
    /// <summary>
    /// CreatedBy is a string here, unlike the int CreatedBy in most other DTOs.
    /// </summary>
    public string CreatedBy { get; set; }
}
