/*
 * Models a parsed workbook sheet: headers, numbered rows of cells and a status whose message
 * doubles as the error flag.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace CYRODEX.Shared.ExcelService
{
    public class ExcelSheetData
    {
        /// <summary>
        /// Creating the collections here lets readers add headers and rows at once; RowData's
        /// constructor leaves Cells null, so callers assign it.
        /// </summary>
        public ExcelSheetData()
        {
            Status = new();
            Headers = new List<ColumnData>();
            Rows = new List<RowData>();
        }
        public Status Status { get; set; }
        public Columns ColumnsConfigurations { get; set; }
        public List<ColumnData> Headers { get; set; }
        public List<RowData> Rows { get; set; }
        public string SheetName { get; set; }
        public bool FreezeHeadersRow { get; set; } = false;
    }
    public class RowData
    {
        public RowData() { }
        public int RowNumber { get; set; }
        public List<CellData> Cells { get; set; }

    }

    public class Status
    {
        public string Message { get; set; }

        /// <summary>
        /// Null, empty or whitespace text counts as success, and any other text counts as failure.
        /// </summary>
        public bool IsSuccess => string.IsNullOrWhiteSpace(Message);
    }

}
