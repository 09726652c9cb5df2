/*
 * A stored file's URL, name and content type, with optional Metadata that may be null.
 */
namespace CYRODEX.Shared.Dtos.Storage;

public class DtoForFilesWithMetadata
{
    public string Url { get; set; }
    public DtoForMetadata? Metadata { get; set; }
    public string ContentType { get; set; }
    public string Name { get; set; }
}
