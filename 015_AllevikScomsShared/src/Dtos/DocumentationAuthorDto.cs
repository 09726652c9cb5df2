namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// Class DocumentationAuthorDto.
/// </summary>
public class DocumentationAuthorDto
{
    /// <summary>
    /// Gets or sets the author name.
    /// </summary>
    /// <value>The author name.</value>
    public string AuthorName { get; set; }
    /// <summary>
    /// Gets or sets the author image.
    /// </summary>
    /// <value>The author image.</value>
    public string AuthorImage { get; set; }
}
