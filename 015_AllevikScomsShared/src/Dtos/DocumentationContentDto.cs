using System;
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// Class DocumentationContentDto.
/// </summary>
public class DocumentationContentDto
{
    /// <summary>
    /// Gets or sets the ref identifier.
    /// </summary>
    /// <value>The ref identifier.</value>
    public Guid RefId { get; set; }
    /// <summary>
    /// Gets or sets the content.
    /// </summary>
    /// <value>The content.</value>
    public string Content { get; set; }
    /// <summary>
    /// Gets the authors.
    /// </summary>
    /// <value>The authors.</value>
    public List<DocumentationAuthorDto> Authors { get; set; } = [];
    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    public string Title { get; set; }
    /// <summary>
    /// Gets or sets the last updated date time.
    /// </summary>
    /// <value>The last updated date time.</value>
    public DateTime LastUpdatedDateTime { get; set; }
}
