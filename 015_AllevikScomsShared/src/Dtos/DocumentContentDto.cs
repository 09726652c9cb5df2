using Newtonsoft.Json;
using CYRODEX.Documents.Data.Dtos;
using System;
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// Class DocumentContentDto.
/// </summary>
public class DocumentContentDto
{
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [JsonProperty("id")]
    public Guid Id { get; set; }
    /// <summary>
    /// Gets or sets the tenant identifier.
    /// </summary>
    /// <value>The tenant identifier.</value>
    [JsonProperty("tenantId")]
    public string TenantId { get; set; }
    /// <summary>
    /// Gets or sets the chapter identifier.
    /// </summary>
    /// <value>The chapter identifier.</value>
    [JsonProperty("chapterId")]
    public Guid ChapterId { get; set; }
    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    public string Title { get; set; }
    /// <summary>
    /// Gets or sets the content.
    /// </summary>
    /// <value>The content.</value>
    public string Content { get; set; }
    /// <summary>
    /// Gets or sets the content owner.
    /// </summary>
    /// <value>The content owner.</value>
    public string ContentOwner { get; set; }
    /// <summary>
    /// Gets or sets the authors.
    /// </summary>
    /// <value>The authors.</value>
    public List<DocumentAuthorDto> Authors { get; set; }
    /// <summary>
    /// Gets or sets the created by user identifier.
    /// </summary>
    /// <value>The created by user identifier.</value>
    public string CreatedByUserId { get; set; }
    /// <summary>
    /// Gets or sets the created date.
    /// </summary>
    /// <value>The created date.</value>
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// Gets or sets the modified by user identifier.
    /// </summary>
    /// <value>The modified by user identifier.</value>
    public string ModifiedByUserId { get; set; }
    /// <summary>
    /// Gets or sets the modified date.
    /// </summary>
    /// <value>The modified date.</value>
    public DateTime ModifiedDate { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether this instance is LMS.
    /// </summary>
    /// <value><c>true</c> if this instance is LMS; otherwise, <c>false</c>.</value>
    public bool IsLms { get; set; }

    /// <summary>
    /// Gets or sets the author.
    /// </summary>
    /// <value>The author.</value>
    public string Author { get; set; }

    /// <summary>
    /// Gets or sets the file URL.
    /// </summary>
    /// <value>The file URL.</value>
    public string FileUrl { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is publish.
    /// </summary>
    /// <value><c>true</c> if this instance is publish; otherwise, <c>false</c>.</value>
    public bool IsPublish { get; set; }
}
