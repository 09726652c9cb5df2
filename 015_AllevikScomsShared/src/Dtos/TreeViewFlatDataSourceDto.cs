/*
 * One row of a tree stored flat: each node names its parent through ParentId instead of holding
 * children. HasChild, OrderNo and ShowInNavMenu carry layout hints, and the other fields describe
 * display, components, permissions and button actions.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Shared.Dtos
{
    public class TreeViewFlatDataSourceDto
    {
        public Guid ParentId { get; set; }
        public Guid Id { get; set; }
        public string? Title { get; set; }
        public string? Icon { get; set; }
        public string? Url { get; set; }
        public string? Key { get; set; }
        public string? DisplayName { get; set; }
        /// <summary>
        /// HasChild is stored rather than derived, so it must be kept in step with the rows whose
        /// ParentId points at this Id.
        /// </summary>
        public bool HasChild { get; set; }
        public PublishMode PublishMode { get; set; }
        public int OrderNo { get; set; }
        public bool ShowInNavMenu { get; set; }
        public string? ToolTips { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Both lists are typed as nullable but start empty, so only an explicit null assignment
        /// makes them null.
        /// </summary>
        public List<DtoForComponents>? Components { get; set; } = new();
        public List<PermissionType>? OperationPermissions { get; set; } = new();
        public string? Function { get; set; }
        public string? Method { get; set; }
        public string? ButtonClass { get; set; }
        public string? Color { get; set; }
        public string? ConstantKey { get; set; }
    }
}
