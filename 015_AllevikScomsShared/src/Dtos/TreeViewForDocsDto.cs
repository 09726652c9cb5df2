/*
 * A document tree node that names itself and its parent. Children has no initializer, so it starts
 * null.
 */
namespace Allevik.Scoms.Shared.Dtos
{
    public class TreeViewForDocsDto
    {
        public Guid Id { get; set; }
        public string ParentName { get; set; }
        public string Name { get; set; }
        public List<TreeViewForDocsDto> Children { get; set; }
    }
}
