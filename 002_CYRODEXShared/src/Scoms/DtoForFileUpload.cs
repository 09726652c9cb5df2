/*
 * Carries one uploaded file, with its name, extension, size, content type and raw bytes, what the
 * upload is for, and the tenant, office and year it belongs to, with who wrote it and when.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForFileUpload
{
    public int Id { get; set; }
    public string FileName { get; set; }
    public string FileExtension { get; set; }
    /// <summary>
    /// The size is kept as text rather than a number.
    /// </summary>
    public string FileSize { get; set; }
    public string FileContentType { get; set; }
    /// <summary>
    /// The file's bytes travel inside the object itself, so the whole content is held in memory
    /// with it.
    /// </summary>
    public byte[] FileContent { get; set; }
    public FileRequestFor RequestFor { get; set; }
    public string Value { get; set; }
    public FileSubRequestType SubRequestType { get; set; }
    public string Description { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int UpdatedBy { get; set; }
    public string TenantId { get; set; }
    public bool ShowStudentProfile { get; set; }
    public int CreatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
}
