/*
 * Carries one subject's mark entry for a class, section and exam type: full and pass marks for
 * theory and practical, extra and optional flags, and the per-student marks list, which starts
 * empty.
 */
using System.ComponentModel.DataAnnotations;
using CYRODEX.Shared.Tenant;
using Newtonsoft.Json;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentMarkEntry : ClientTenant
{
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int SubjectId { get; set; }
    public int ExamTypeId { get; set; }
    public float TheoryFm { get; set; }
    public float PracticalFm { get; set; }
    public float TheoryPm { get; set; }
    public float PracticalPm { get; set; }
    public bool IsExtra { get; set; } = false;
    public bool IsOptional { get; set; }
    public List<DtoForStudentsMark> StudentsMarks { get; set; } = new();
}
