/*
 * Asks for a file by giving its FileId, FileUrl and FileName, along with FileRequestFor and
 * FileSubRequestType values that classify the request.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Download;

public class DownloadRequest
{
    public FileRequestFor RequestFor { get; set; }
    public string FileId { get; set; }
    public string FileUrl { get; set; }
    public string FileName { get; set; }
    public FileSubRequestType SubRequestType { get; set; }
}
