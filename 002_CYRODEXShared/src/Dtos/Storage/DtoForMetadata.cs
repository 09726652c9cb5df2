namespace CYRODEX.Shared.Dtos.Storage;

/// <summary>
/// Note kept with a stored file.
/// </summary>
public class DtoForMetadata
{
    public string Value { get; set; }
}
