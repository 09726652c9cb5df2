namespace CYRODEX.Shared.General;

public class TemplateDetailDto
{
    public short Type { get; set; }
    public string Caption { get; set; }
    public string Caption1 { get; set; }
    public short FontSize { get; set; }
    public string FontColor { get; set; }
    public string LeftAlign { get; set; }
    public string TopAlign { get; set; }
    public string Width { get; set; }
    public string Height { get; set; }
    public string TextAlign { get; set; }
    public string TextStyle { get; set; }
    public bool IsActive { get; set; }
    public string ImageUrl { get; set; }
    public int DetailId { get; set; }
    public string TenantId { get; set; }
    public int MasterId { get; set; }
    public string TextFormat { get; set; }
    public string DisplayName { get; set; }
}
