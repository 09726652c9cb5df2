/*
 * One student's evaluation row with class, section, roll and exam type, where DetailData packs the
 * details into a single string.
 */
namespace CYRODEX.Shared.Scoms;

public class EvaluationDto
{
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string RollNo { get; set; }
    public string ExamType { get; set; }
    public string DetailData { get; set; }
}
