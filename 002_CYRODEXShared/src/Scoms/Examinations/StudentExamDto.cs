/*
 * Student exam row that holds details both as a list of string-keyed dictionaries in DetailData
 * and as one string in Data.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class StudentExamDto
{
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string RollNo { get; set; }
    public string ExamType { get; set; }
    /// <summary>
    /// Unlike EvaluationDto, where DetailData is a single string, here it is a list of
    /// dictionaries.
    /// </summary>
    public List<Dictionary<string, string>> DetailData { get; set; }
    public string Data { get; set; }
}
