namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// A tenant's own colours, kept as JSON in its ColorConfigs text and read into the palette.
    /// </summary>
    public class ColorConfigDto
    {
        public string? Primary { get; set; }
        public string? Secondary { get; set; }
    }
}
