namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// The notice shown on the home page, read from the "AlertComponent" configuration section.
    /// </summary>
    public class AlertComponentDto
    {
        public string? Title { get; set; }
        public string? Message { get; set; }
        public int CollapseTime { get; set; }
        public string? Icon { get; set; }
        public string? BackgroundColor { get; set; }
        public string? Color { get; set; }
        public bool Enable { get; set; }
    }
}
