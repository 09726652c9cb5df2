/*
 * Action button kinds; only the two export members carry a Description with readable text.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum ActionButtonType
    {
        Custom,
        Add,
        Refresh,
        [Description("Export to PDF")]
        ExportToPdf,
        [Description("Export to Excel")]
        ExportToExcel
    }
}
