/*
 * Describes one class record: its ids, name, code and detail name, an exam system number, and a
 * grade type held as free text, derived from ClientTenant.
 */
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentClass: ClientTenant
{
    public short ClassID { get; set; }
    public short LevelID { get; set; }
    public string? ClassName { get; set; }
    public bool IsUp { get; set; }
    public short ExamSystem { get; set; }
    public string? ClassCode { get; set; }
    public string? GradeType { get; set; }
    public string? ClassNameDetail { get; set; }
}
