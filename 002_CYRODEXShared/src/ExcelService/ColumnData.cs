/*
 * Describes a column by its name and whether a value is required in it.
 */
namespace CYRODEX.Shared.ExcelService;

public class ColumnData
{
    public string ColumnName { get; set; }
    public bool IsRequired { get; set; }
}
