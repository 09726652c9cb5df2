namespace Allevik.Scoms.Shared.Interface;

/// <summary>
/// One grid export for IExportService: the rows, the columns (field name to caption) and the
/// lines printed around the table.
/// </summary>
public class ExportDto<T>
{
    public Dictionary<string, string?>? HeaderDetails { get; set; }
    public Dictionary<string, string> Columns { get; set; } = new();
    public List<T> Data { get; set; } = new();
    public Dictionary<string, string>? TotalRow { get; set; }
    public string? Note { get; set; }
    public string? FileName { get; set; }
    public bool IsPortrait { get; set; } = true;
}
