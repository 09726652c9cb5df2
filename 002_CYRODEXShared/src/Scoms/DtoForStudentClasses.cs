/*
 * Describes a class with its level, codes, typed grade type, threshold amount and active flags,
 * together with its sections and group type, so a view can show the class as a whole.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentClasses: ClientTenant
{
    public short ClassId { get; set; }
    public short LevelId { get; set; }
    public string? ClassName { get; set; }
    public bool IsUp { get; set; }
    public short ExamSystem { get; set; }
    public string? ClassCode { get; set; }
    public string? ClassNameDetail { get; set; }
    public ResultGradeType GradeType { get; set; }
    public short TypeId { get; set; }
    public decimal ThresholdAmount { get; set; }
    public bool IsSemsSystem { get; set; }
    public bool IsActive { get; set; }
    public bool IsClassTeacher { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance can be enumerated without a null check, though
    /// the setter still accepts null.
    /// </summary>
    public IEnumerable<DtoForStudentSection>? ClassSections { get; set; } = new List<DtoForStudentSection>();
    public DtoForGroupType? GroupType { get; set; }
    public string? Faculty { get; set; }
    public string? Program { get; set; }
}
