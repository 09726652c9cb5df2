/*
 * Groups three nullable color strings: app bar, primary and secondary.
 */
namespace Allevik.Scoms.Shared;

public class ColorPalette
{
    public string? AppBarColor { get; set; }
    public string? Primary { get; set; }
    public string? Secondary { get; set; }
}
