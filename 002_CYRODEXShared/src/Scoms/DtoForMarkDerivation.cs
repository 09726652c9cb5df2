/*
 * Links ExamTypeId to DExamTypeId using ThPc and PrPc values, together with a level, an academic
 * year and the classes covered.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMarkDerivation
{
    public int ExamTypeId { get; set; }
    public string ExamType { get; set; }
    public int DExamTypeId { get; set; }
    /// <summary>
    /// Floats, so values such as 0.1 are stored approximately.
    /// </summary>
    public float ThPc { get; set; }
    public float PrPc { get; set; }
    public bool IsActive { get; set; }
    public int LevelId { get; set; }
    public int AyearId { get; set; }
    public int Id { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    /// <summary>
    /// Null until a caller assigns the class ids.
    /// </summary>
    public List<short> ClassIds { get; set; }
}
