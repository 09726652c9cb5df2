/*
 * Checks the Excel import. A helper builds small single-sheet workbooks in memory, and the tests
 * read them back through ExcelFileManager in two ways: as typed student records mapped by column
 * position, and as generic sheet data with headers, rows and a status. The header row yields no
 * record, and numeric text is normalised. A wrong content type or an empty stream is reported
 * through the status message rather than thrown.
 */
using CYRODEX.Shared.ExcelService;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;

namespace Allevik.Scoms.Tests;

public class ExcelFileManagerTests
{
    /// <summary>
    /// The standard .xlsx content type; ReadSheetData is expected to turn away any other type, as
    /// with text/csv below.
    /// </summary>
    private const string XlsxType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    /// <summary>
    /// Builds a workbook whose one sheet, Students, holds each array as a row, row r landing at
    /// Excel row r+1. The column letter is 'A'+c, so only up to 26 columns can be addressed; 24 are
    /// used here.
    /// </summary>
    private static MemoryStream Workbook(params string[][] rows)
    {
        var stream = new MemoryStream();
        using (var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
        {
            var workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            var sheetData = new SheetData();
            for (int r = 0; r < rows.Length; r++)
            {
                var row = new Row { RowIndex = (uint)(r + 1) };
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // A null entry leaves the cell out entirely, so the reader sees a gap, as with
                    // the unset student columns.
                    if (rows[r][c] is null) continue;
                    // Text that parses as a double gets no data type, the way Excel stores
                    // numbers; e.g. "9.8412E+09" becomes a numeric cell, not a string.
                    bool number = double.TryParse(rows[r][c], out _);
                    row.Append(new Cell
                    {
                        CellReference = $"{(char)('A' + c)}{r + 1}",
                        DataType = number ? null : CellValues.String,
                        CellValue = new CellValue(rows[r][c]),
                    });
                }
                sheetData.Append(row);
            }
            worksheetPart.Worksheet = new Worksheet(sheetData);
            workbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Students" }));
        }
        // The using block has already closed the package and flushed it to the stream; rewinding
        // lets the reader start at the first byte.
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void ReadExcelFileMapsColumnsByPositionAndCleansNumbers()
    {
        // Excel turns a typed date into a serial; the import reads its parts back as a Nepali date.
        string dobSerial = ((new DateTime(2065, 5, 12) - new DateTime(1900, 1, 1)).TotalDays + 2).ToString();
        // 24 headers give the student row every column position the import maps.
        var header = Enumerable.Range(0, 24).Select(i => $"H{i}").ToArray();
        var student = new string[24];
        student[0] = "Ram"; student[1] = "Thapa"; student[2] = "12.0"; student[3] = "One";
        // Column 8 holds the date serial, 14 a phone number in exponent form and 19 a year with a
        // trailing .0, the shapes Excel gives numeric cells.
        student[8] = dobSerial; student[14] = "9.8412E+09"; student[19] = "2080.0";
        // A row with a single cell is expected to produce no record.
        var blank = new[] { "only one cell" };

        // Header, student and one-cell rows go in; only the student comes out as a record.
        var result = new ExcelFileManager().ReadExcelFile(Workbook(header, student, blank));

        var row = Assert.Single(result);
        // Columns 0 to 3 map to first name, last name, roll number and class; "12.0" is read as
        // the number 12.
        Assert.Equal(("Ram", "Thapa", 12, "One"), (row.FirstName, row.LastName, row.RollNo, row.ClassName));
        Assert.Equal("2065/05/12", row.Dob);
        // 9.8412E+09 is written out in full digits, 9841200000, not kept in exponent form.
        Assert.Equal("9841200000", row.FatherContactNo);
        Assert.Equal("2080", row.Year);
        // A column left empty gives null.
        Assert.Null(row.SectionName);
    }

    [Fact]
    public void ReadSheetDataMarksStarredHeadersRequiredAndReportsBadInput()
    {
        // A trailing * in a header marks its column required, and each row's cells keep a link to
        // the column they sit under.
        var sheet = Assert.Single(new ExcelFileManager().ReadSheetData(XlsxType, Workbook(new[] { "Name*", "Phone" }, new[] { "Sita", "98" })));
        Assert.True(sheet.Status.IsSuccess);
        Assert.Equal(new[] { true, false }, sheet.Headers.Select(h => h.IsRequired));
        var cells = Assert.Single(sheet.Rows).Cells;
        Assert.Equal(("Sita", "Name*"), (cells[0].Data, cells[0].Column.ColumnName));

        // A non-xlsx content type and an empty stream each come back as one sheet whose status
        // carries the message, not as an exception.
        Assert.Equal("Please upload valid excel file", new ExcelFileManager().ReadSheetData("text/csv", Workbook(new[] { "A" })).Single().Status.Message);
        Assert.Equal("File is empty", new ExcelFileManager().ReadSheetData(XlsxType, new MemoryStream()).Single().Status.Message);
    }
}
