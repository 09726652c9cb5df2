/*
 * Shared menu fields inherited by main menus and actions: display and navigation data, publish
 * state, audit stamps, allowed operations and linked components. All three lists start empty, so
 * callers can add items without a null check.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForMenuDetails
    {
        public string Title { get; set; }

        public string DisplayName { get; set; }

        public bool HasChild { get; set; }

        public PublishMode PublishMode { get; set; }

        public int OrderNo { get; set; }

        public bool ShowInNavMenu { get; set; }

        public string Icon { get; set; }

        public string Url { get; set; }

        public string ToolTips { get; set; }

        public bool IsActive { get; set; }

        public string Descriptions { get; set; }

        public string Colors { get; set; }

        public string Key { get; set; }

        public Guid CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// UpdatedBy and UpdatedDate are non-nullable, so an item that has never been updated reads
        /// Guid.Empty and DateTime.MinValue unless these are set.
        /// </summary>
        public Guid UpdatedBy { get; set; }

        public DateTime UpdatedDate { get; set; }

        public List<PermissionType> OperationPermissions { get; set; } = new List<PermissionType>();

        /// <summary>
        /// ComponentIds holds ids as strings, while DtoForComponents uses a Guid ComponentId;
        /// nothing here keeps the two lists in step.
        /// </summary>
        public List<string> ComponentIds { get; set; } = new List<string>();

        public List<DtoForComponents> Components{ get; set; } = new List<DtoForComponents>();
    }
}
