/*
 * Describes a UI component by name, type, path and icon, plus audit fields. UpdatedBy and
 * UpdatedDate are nullable, so null can mean no update is recorded.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForComponents
    {
        public Guid ComponentId { get; set; }
        public string ComponentName { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
        public string Icon { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid? UpdatedBy { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
