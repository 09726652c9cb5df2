/*
 * Describes one result-publish action: the year, office, class, section and exam type, the
 * publishing staff, and the masters and students it covers.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForResultPublish
{
    public short YearId { get; set; }
    public short OfficeId { get; set; }
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public short ExamTypeId { get; set; } 
    public string TenantId { get; set; }
    public int StaffId { get; set; }
    public string StaffName { get; set; }
    public string PublishedDate { get; set; }
    public List<int> MasterIds { get; set; } = new();
    public List<int> StudentIds { get; set; } = new();
    /// <summary>
    /// Starts true unless the caller sets it to false.
    /// </summary>
    public bool IsPublished { get; set; } = true;
}
