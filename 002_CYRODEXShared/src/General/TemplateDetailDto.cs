/*
 * Describes one element placed on a printed template: its caption text or image, font, position,
 * size, alignment and style, tied to a master by MasterId.
 */
namespace CYRODEX.Shared.General;

public class TemplateDetailDto
{
    public short Type { get; set; }
    public string Caption { get; set; }
    public string Caption1 { get; set; }
    public short FontSize { get; set; }
    public string FontColor { get; set; }
    /// <summary>
    /// Position uses decimal offsets, while Width and Height are short, so sizes are whole numbers
    /// up to 32767.
    /// </summary>
    public decimal LeftAlign { get; set; }
    public decimal TopAlign { get; set; }
    public short Width { get; set; }
    public short Height { get; set; }
    public string TextAlign { get; set; }
    public string TextStyle { get; set; }
    public bool IsActive { get; set; }
    public string ImageUrl { get; set; }
    public int DetailId { get; set; }
    public string TenantId { get; set; }
    public int MasterId { get; set; }
    public CYRODEX.Shared.Enum.TextFormat TextFormat { get; set; }
    public string DisplayName { get; set; }
}
