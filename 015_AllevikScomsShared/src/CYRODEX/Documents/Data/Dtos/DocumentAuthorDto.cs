using System;

namespace CYRODEX.Documents.Data.Dtos
{
    /// <summary>
    /// Class AuthorDto.
    /// </summary>
    public class DocumentAuthorDto
    {
        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        /// <value>The user ID.</value>
        public string UserId { get; set; }
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName { get; set; }
        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string LastName { get; set; }
        /// <summary>
        /// Gets or sets the last updated date time.
        /// </summary>
        /// <value>The last updated date time.</value>
        public DateTime LastUpdatedDateTime { get; set; }
    }
}
