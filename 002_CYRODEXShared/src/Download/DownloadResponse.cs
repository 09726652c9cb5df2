/*
 * Returns a file as string Content together with its ContentType and FileName.
 */
namespace CYRODEX.Shared.Download;

public class DownloadResponse
{
    public string Content { get; set; }
    public string ContentType { get; set; }
    public string FileName { get; set; }
}
