namespace CYRODEX.Shared.Download;

public class DownloadResponse
{
}
