/*
 * Lists one stored student document for display, with UpdatedBy held as a string rather than an
 * id, and with a flag and a GeneratedDocId for generated documents.
 */
namespace CYRODEX.Shared.Scoms;
public class DtoForStudentDocuments
{
    public int Sno { get; set; }
    public int StudentId { get; set; }
    public string? SaveDate { get; set; }
    public string? Description { get; set; }
    public string? DocUrl { get; set; }
    public string? UpdatedBy { get; set; }
    public DateTime UpdatedDateTime
    {
        get; set;
    }
    public bool ShowStudentProfile { get; set; }
    public bool IsGeneratedDoc { get; set; } = false;
    public int GeneratedDocId { get; set; }
}
