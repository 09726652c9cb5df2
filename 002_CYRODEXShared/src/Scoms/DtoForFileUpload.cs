using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForFileUpload
{
    public string FileName { get; set; }
    public string FileExtension { get; set; }
    public string FileSize { get; set; }
    public string FileContentType { get; set; }
    public string FileContent { get; set; }
    public FileRequestFor RequestFor { get; set; }
    public Guid Value { get; set; }
    public FileSubRequestType SubRequestType { get; set; }
    public string Description { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public short UpdatedBy { get; set; }
    public string TenantId { get; set; }
    public bool ShowStudentProfile { get; set; }
    public short CreatedBy { get; set; }
}
