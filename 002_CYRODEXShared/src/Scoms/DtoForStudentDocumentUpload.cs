/*
 * Carries one student document for upload: its sequence number, description and document URL,
 * whether it shows on the student profile, and who created and last updated it and when; it
 * derives from ClientTenant.
 */
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;
namespace CYRODEX.Shared.Scoms;
public class DtoForStudentDocumentUpload : ClientTenant
{
    public int Sno { get; set; }
    public int StudentId { get; set; }
    public string? SaveDate { get; set; }
    public string? Description { get; set; }
    public string? DocUrl { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
    public bool ShowStudentProfile { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime UpdatedDateTime { get; set; }
}
