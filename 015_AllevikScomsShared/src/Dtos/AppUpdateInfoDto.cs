namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// One entry of the "What's New?" list in the footer.
    /// </summary>
    public class AppUpdateInfoDto
    {
        public string? Date { get; set; }
        public string? Version { get; set; }
        public string? Description { get; set; }
    }
}
