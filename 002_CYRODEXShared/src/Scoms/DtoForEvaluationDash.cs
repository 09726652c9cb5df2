/*
 * Dashboard row summarising one student's evaluation: result, marks, GPA, ranks, attendance days,
 * dues, and issue and publish flags.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForEvaluationDash
{
    public int MasterId { get; set; }
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public bool IsIssued { get; set; }
    public bool IsPublished { get; set; }
    public int ParentId { get; set; }
    public string ParentName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string MobileNo { get; set; }
    public string RollNo { get; set; }
    public string Result { get; set; }
    public decimal TotalMarks { get; set; }
    public decimal Percentage { get; set; }
    public decimal AGpa { get; set; }
    /// <summary>
    /// The only nullable amount, so a missing due stays distinct from a zero due; ThresholdAmount
    /// always holds a number, 0 by default.
    /// </summary>
    public decimal? DueAmount { get; set; }
    public decimal ThresholdAmount { get; set; }
    public int FailNo { get; set; }
    /// <summary>
    /// Class rank and section rank are separate ints, each 0 until set.
    /// </summary>
    public int RankClass { get; set; }
    public int RankSec { get; set; }
    public int SchoolDays { get; set; }
    public int PresentDays { get; set; }
}
