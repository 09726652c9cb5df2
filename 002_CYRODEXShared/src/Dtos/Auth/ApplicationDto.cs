/*
 * Carries one application's record: identity, link and display data, its PublishMode, ordering,
 * and who created or last changed it. ModifiedBy and ModifiedDate are nullable, so null can mean
 * no change has been recorded.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class ApplicationDto
    {
        public Guid ApplicationId { get; set; }

        public string ApplicationName { get; set; }

        public string Url { get; set; }

        public string DisplayName { get; set; }

        public PublishMode PublishMode { get; set; }

        public string Icon { get; set; }

        public int OrderNo { get; set; }

        public string Owner { get; set; }

        public string Descriptions { get; set; }

        public string Colors { get; set; }

        public string Key { get; set; }

        public Guid CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid? ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
