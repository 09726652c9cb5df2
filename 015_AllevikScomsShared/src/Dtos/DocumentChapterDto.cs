using Newtonsoft.Json;

namespace Allevik.Scoms.Shared.Dtos;

/// <summary>
/// Class DocumentChapterDto.
/// </summary>
public class DocumentChapterDto
{
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [JsonProperty("id")]
    public Guid Id { get; set; }
    /// <summary>
    /// Gets or sets the parent chapter identifier.
    /// </summary>
    /// <value>The parent chapter identifier.</value>
    public Guid ParentChapterId { get; set; }
    /// <summary>
    /// Gets or sets the tenant identifier.
    /// </summary>
    /// <value>The tenant identifier.</value>
    [JsonProperty("tenantId")]
    public string TenantId { get; set; }
    /// <summary>
    /// Gets or sets the name of the chapter.
    /// </summary>
    /// <value>The name of the chapter.</value>
    public string ChapterName { get; set; }

    /// <summary>
    /// Gets or sets the chapter.
    /// </summary>
    /// <value>The chapter.</value>
    public List<DocumentChapterDto> Chapter { get; set; }
    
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
    /// Gets or sets the order no.
    /// </summary>
    /// <value>The order no.</value>
    public int OrderNo { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether this instance is LMS.
    /// </summary>
    /// <value><c>true</c> if this instance is LMS; otherwise, <c>false</c>.</value>
    public bool IsLms { get; set; }
    /// <summary>
    /// Gets or sets the class identifier.
    /// </summary>
    /// <value>The class identifier.</value>
    public int ClassId { get; set; }
}
