/*
 * A tree node with a title, key and Guid id. Its Children list of the same type starts empty and
 * can nest to any depth.
 */
namespace Allevik.Scoms.Shared.Dtos
{
    public class TreeViewDataSourceDto
    {
        public string Title { get; set; }
        public string Key { get; set; }
        public Guid Id { get; set; }
        public List<TreeViewDataSourceDto> Children { get; set; } = new List<TreeViewDataSourceDto>();
    }
}
