/*
 * Pairs one cell's text with its column description and a flag saying whether that text is a
 * formula.
 */
namespace CYRODEX.Shared.ExcelService;

public class CellData
{
    public ColumnData Column { get; set; }
    public string Data { get; set; }
    public bool IsFormula { get; set; }
}
