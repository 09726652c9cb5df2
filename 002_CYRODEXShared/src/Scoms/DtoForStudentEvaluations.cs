/*
 * Carries one student's exam result summary for a class and section. It holds total marks,
 * percentage, class and section ranks, Gpa, Result text, FailNo and NgCount, Sdays and Pdays,
 * issue and publish state, remarks and request status. Numeric fields start at 0 explicitly, and
 * EvaludationDetails starts as an empty list.
 */
using CYRODEX.Shared.Enum;
using System.Collections.Generic;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentEvaluations
{
    public int Id { get; set; }
    public int StudentId { get; set; }
    public short ClassId { get; set; }
    public float TotalMarks { get; set; } = 0;
    public float Percentage { get; set; } = 0;
    public short RankClass { get; set; } = 0;
    public short RankSec { get; set; } = 0;
    public float Gpa { get; set; } = 0;
    public string? Result { get; set; }
    public short FailNo { get; set; } = 0;
    public short Sdays { get; set; } = 0;
    public short Pdays { get; set; } = 0;
    public string? IssuedDate { get; set; }
    public bool IsIssued { get; set; } = false;
    public short AyearId { get; set; }
    public short OfficeId { get; set; }
    public short NgCount { get; set; } = 0;
    public bool IsPublished { get; set; }
    public short SectionId { get; set; }
    public string? GRemarks { get; set; }
    public string? MRemarks { get; set; }
    public string? ExaminationName { get; set; }
    public string? ResultDate { get; set; }
    public RequestStatus RequestStatus { get; set; }
    /// <summary>
    /// Typed as List&lt;object&gt;, so readers must cast each entry themselves.
    /// </summary>
    public List<object> EvaludationDetails { get; set; } = new();
}
