/*
 * Three Newtonsoft.Json shapes for documentation: chapters that nest subchapters in their own
 * Chapter list, content items tied to a chapter by ChapterId, and the authors who edited a content
 * item. JsonProperty gives Id, TenantId and ChapterId the JSON names id, tenantId and chapterId,
 * while the other properties are named by the serializer's settings.
 */
using Newtonsoft.Json;

namespace CYRODEX.Shared.Dtos.Documentation
{
    public class DocumentChapterDto
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }
        /// <summary>
        /// ParentChapterId is a non-nullable Guid, so a chapter with no parent set carries
        /// Guid.Empty.
        /// </summary>
        public Guid ParentChapterId { get; set; }
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        public string ChapterName { get; set; }
        /// <summary>
        /// Chapter is not initialized and stays null until a list is assigned, so readers walking
        /// the tree must check for null.
        /// </summary>
        public List<DocumentChapterDto> Chapter { get; set; }
        public string CreatedByUserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedByUserId { get; set; }
        public DateTime ModifiedDate { get; set; }
        public int OrderNo { get; set; }
        public bool IsLms { get; set; }
        public int ClassId { get; set; }
    }

    public class DocumentContentDto
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "tenantId")]
        public string TenantId { get; set; }
        [JsonProperty(PropertyName = "chapterId")]
        public Guid ChapterId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string ContentOwner { get; set; }
        /// <summary>
        /// Authors is likewise null until assigned, and the plain Author string beside it is set
        /// separately.
        /// </summary>
        public List<DocumentAuthorDto> Authors { get; set; }
        public string CreatedByUserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string ModifiedByUserId { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool IsLms { get; set; }
        public string Author { get; set; }
        public string FileUrl { get; set; }
        public bool IsPublish { get; set; }
    }

    public class DocumentAuthorDto
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime LastUpdatedDateTime { get; set; }
    }
}
