namespace CYRODEX.Shared.Dtos.Storage;

public class DtoForFilesWithMetadata
{
    public string LastOrDefault { get; set; }
    public string Url { get; set; }
    public string Metadata { get; set; }
    public string OpenReadStream { get; set; }
    public string ContentType { get; set; }
    public string Name { get; set; }
}
