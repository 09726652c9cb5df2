/*
 * Reads uploaded .xlsx workbooks with the Open XML SDK in two ways. ReadExcelFile maps rows of the
 * first worksheet, after the header, to DoForStudentImport records by fixed column position,
 * cleaning numbers that Excel stores as doubles and turning the birth-date cell into a NepaliDate
 * string. ReadSheetData reads every sheet generically, pairing each cell with the header at the
 * same position, which relies on GetExcelCellEnumerator padding skipped columns. Errors are caught
 * and returned as partial results or a status message.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using NepDate;
using System.Text.RegularExpressions;

namespace CYRODEX.Shared.ExcelService
{
    public class ExcelFileManager : IExcelFileManager
    {
        /// <summary>
        /// Returns null when there is no worksheet part or no SheetData; otherwise it returns the
        /// records read so far, since any exception ends the read and returns what was collected.
        /// Only the first worksheet part is read, and Skip(1) drops the header row.
        /// </summary>
        public List<DoForStudentImport> ReadExcelFile(Stream stream)
        {
            var response = new List<DoForStudentImport>();
            try
            {
                SpreadsheetDocument document = SpreadsheetDocument.Open(stream, false);
                var workbookPart = document.WorkbookPart;
                var worksheetPart = workbookPart.WorksheetParts.FirstOrDefault();
                if (worksheetPart == null) { return null; }

                var sheetData = worksheetPart.Worksheet.Elements<SheetData>().FirstOrDefault();
                if (sheetData == null) { return null; }
                var sheetName = workbookPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>().FirstOrDefault().Name;
                response.ForEach(x => x.TenantId = sheetName);
                foreach (var row in sheetData.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>().Skip(1))
                {
                    var cells = row.Elements<DocumentFormat.OpenXml.Spreadsheet.Cell>().ToArray();
                    // Rows with zero or one stored cell are skipped, so a row with only one filled
                    // cell is never imported.
                    if (cells.Length <= 1)
                    {
                        continue;
                    }
                    // Keys are zero-based column indexes, so cells that Excel omits have no key
                    // and read as null; a duplicate column would make ToDictionary throw into the
                    // outer catch.
                    Dictionary<int, Cell> cellsByColumn = cells.ToDictionary(cell => (int)GetColumnIndex(cell.CellReference), cell => cell);
                    // Index 8 is column I; a numeric birth date is an Excel serial number and is
                    // converted before the record is built.
                    var dobString = GetCellValue(document, cellsByColumn.ContainsKey(8) ? cellsByColumn[8] : null);
                    if (!string.IsNullOrWhiteSpace(dobString))
                    {
                        dobString = StringConvertToNepaliDate(dobString);
                    }
                    try
                    {
                        // Columns A to X (indexes 0 to 23) map to the properties in order, so
                        // inserting a template column shifts every later field.
                        response.Add(new DoForStudentImport()
                        {
                            FirstName = GetCellValue(document, cellsByColumn.ContainsKey(0) ? cellsByColumn[0] : null),
                            LastName = GetCellValue(document, cellsByColumn.ContainsKey(1) ? cellsByColumn[1] : null),
                            RollNo = FormatRollNo(GetCellValue(document, cellsByColumn.ContainsKey(2) ? cellsByColumn[2] : null)),
                            ClassName = GetCellValue(document, cellsByColumn.ContainsKey(3) ? cellsByColumn[3] : null),
                            SectionName = GetCellValue(document, cellsByColumn.ContainsKey(4) ? cellsByColumn[4] : null),
                            ShiftName = GetCellValue(document, cellsByColumn.ContainsKey(5) ? cellsByColumn[5] : null),
                            GroupType = GetCellValue(document, cellsByColumn.ContainsKey(6) ? cellsByColumn[6] : null),
                            BusStop = GetCellValue(document, cellsByColumn.ContainsKey(7) ? cellsByColumn[7] : null),
                            Dob = dobString,
                            Gender = GetCellValue(document, cellsByColumn.ContainsKey(9) ? cellsByColumn[9] : null),
                            FatherFirstName = GetCellValue(document, cellsByColumn.ContainsKey(10) ? cellsByColumn[10] : null),
                            FatherLastName = GetCellValue(document, cellsByColumn.ContainsKey(11) ? cellsByColumn[11] : null),
                            MotherFirstName = GetCellValue(document, cellsByColumn.ContainsKey(12) ? cellsByColumn[12] : null),
                            MotherLastName = GetCellValue(document, cellsByColumn.ContainsKey(13) ? cellsByColumn[13] : null),
                            FatherContactNo = FormatPhoneNumber(GetCellValue(document, cellsByColumn.ContainsKey(14) ? cellsByColumn[14] : null)),
                            MotherContactNo = FormatPhoneNumber(GetCellValue(document, cellsByColumn.ContainsKey(15) ? cellsByColumn[15] : null)),
                            TelephoneNo = FormatPhoneNumber(GetCellValue(document, cellsByColumn.ContainsKey(16) ? cellsByColumn[16] : null)),
                            DuesAmount = GetCellValue(document, cellsByColumn.ContainsKey(17) ? cellsByColumn[17] : null),
                            AdvancePay = GetCellValue(document, cellsByColumn.ContainsKey(18) ? cellsByColumn[18] : null),
                            Year = FormatYear(GetCellValue(document, cellsByColumn.ContainsKey(19) ? cellsByColumn[19] : null)),
                            Office = GetCellValue(document, cellsByColumn.ContainsKey(20) ? cellsByColumn[20] : null),
                            Zone = GetCellValue(document, cellsByColumn.ContainsKey(21) ? cellsByColumn[21] : null),
                            District = GetCellValue(document, cellsByColumn.ContainsKey(22) ? cellsByColumn[22] : null),
                            Vdc = GetCellValue(document, cellsByColumn.ContainsKey(23) ? cellsByColumn[23] : null),
                        });
                    }
                    catch (Exception ex)
                    {
                        // One failing record stops the import and returns only the earlier rows.
                        return response;
                    }
                }
            }
            catch (Exception e)
            {
                return response;
            }

            return response;

        }
        /// <summary>
        /// Validation failures and read errors come back as an entry whose Status.Message is set,
        /// so IsSuccess is false; a sheet is added only when it has at least one data row below the
        /// header.
        /// </summary>
        public List<ExcelSheetData> ReadSheetData(string contentType, Stream file)
        {
            var sheets = new List<ExcelSheetData>();
            var sheetData = new ExcelSheetData();
            if (file.Length <= 0)
            {
                sheetData.Status.Message = "File is empty";
                sheets.Add(sheetData);
                return sheets;
            }
            // This is an exact, case-sensitive match on the .xlsx MIME type.
            if (contentType != "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                sheetData.Status.Message = "Please upload valid excel file";
                sheets.Add(sheetData);
                return sheets;
            }

            try
            {
                SpreadsheetDocument document = SpreadsheetDocument.Open(file, false);
                WorkbookPart workbookPart = document.WorkbookPart;
                var allSheetList = workbookPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>();

                if (allSheetList != null && allSheetList.Any())
                {
                    foreach (var sheet in allSheetList)
                    {
                        sheetData = new ExcelSheetData
                        {
                            SheetName = sheet.Name
                        };

                        // A Sheet points by relationship id to its part; if that part is not a
                        // WorksheetPart, such as a chartsheet, the cast throws and the catch
                        // reports it.
                        var workSheet = ((WorksheetPart)workbookPart.GetPartById(sheet.Id)).Worksheet;
                        sheetData.ColumnsConfigurations = workSheet.Descendants<Columns>().FirstOrDefault();
                        var rowsList = workSheet.Elements<SheetData>().FirstOrDefault().Elements<DocumentFormat.OpenXml.Spreadsheet.Row>().ToList();
                        if (rowsList.Count > 0)
                        {
                            // Header index N lines up with column N because the enumerator fills
                            // in missing cells.
                            var headerRow = GetExcelCellEnumerator(rowsList[0]);
                            while (headerRow.MoveNext())
                            {
                                var headerExcelCellData = ReadExcelCell(headerRow.Current, workbookPart).Trim();
                                bool isRequired = false;
                                // A header such as "Name*" gives IsRequired true; the asterisk
                                // stays in ColumnName.
                                if (headerExcelCellData.EndsWith("*", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isRequired = true;
                                }
                                sheetData.Headers.Add(new ColumnData { ColumnName = headerExcelCellData, IsRequired = isRequired });
                            }
                        }
                        if (rowsList.Count > 1)
                        {
                            // Data starts at index 1; RowNumber i + 1 (2 for the first data row)
                            // matches the sheet row only while no row elements are absent from the
                            // file.
                            for (int i = 1; i < rowsList.Count; i++)
                            {
                                //read excel row cell
                                RowData rowData = new RowData
                                {
                                    RowNumber = i + 1,
                                    Cells = new List<CellData>()
                                };
                                var cellList = GetExcelCellEnumerator(rowsList[i]);
                                var headerNewIndex = 0;
                                while (cellList.MoveNext())
                                {
                                    var excelCell = cellList.Current;
                                    var excelCellData = ReadExcelCell(excelCell, workbookPart).Trim();
                                    ColumnData columnHeader = new ColumnData();
                                    // Cells past the last header get a blank ColumnData, so their
                                    // data is still kept.
                                    if (sheetData.Headers.Count <= headerNewIndex)
                                    {
                                        columnHeader = new ColumnData();
                                    }
                                    else
                                    {
                                        columnHeader = sheetData.Headers[headerNewIndex];
                                    }
                                    headerNewIndex += 1;

                                    // IsFormula is true only for a formula without a cached
                                    // result; Data then holds the cell's inner text, which is the
                                    // formula.
                                    rowData.Cells.Add(new CellData
                                    {
                                        Column = columnHeader,
                                        Data = excelCellData,
                                        IsFormula =
                                         (excelCell)?.CellValue == null && excelCell?.CellFormula != null
                                    });
                                }
                                sheetData.Rows.Add(rowData);

                            }
                            sheets.Add(sheetData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // sheetData is either the sheet being read when the error hit or the initial empty
                // one; sheets finished earlier stay in the list.
                sheetData.Status.Message = $"Having issue while reading the data from excel file: {ex.Message}";
                sheets.Add(sheetData);
                return sheets;
            }
            return sheets;
        }

        /// <summary>
        /// The text is parsed as a double and truncated: "12" and "12.7" give 12, while empty or
        /// non-numeric text gives 0.
        /// </summary>
        private static int FormatRollNo(string rollNoValue)
        {
            int value = 0;
            if (double.TryParse(rollNoValue, out double number))
            {
                value = (int)number;
            }
            return value;
        }

        /// <summary>
        /// fixing a bug where phone number was being set in scientific notation in the format "+00",this function corrects it
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        private static string FormatPhoneNumber(string phoneNumber)
        {
            // Non-numeric text, null included, is returned unchanged; "9.84E+09" parses to a
            // double and F0 prints it as "9840000000", rounding away any fraction.
            if (!double.TryParse(phoneNumber, out double number))
            {
                return phoneNumber;
            }

            return number.ToString("F0");
        }

        private static string FormatYear(string year)
        {
            // Numeric text is truncated to an int, so "12.9" gives "12"; unparsable text, null
            // included, passes through.
            if (!double.TryParse(year, out double number))
            {
                return year;
            }

            return ((int)number).ToString();
        }

        private static string StringConvertToNepaliDate(string dob)
        {
            // Convert to nepali date
            try
            {
                // The value is an Excel serial day count; subtracting 2 matches Excel, which
                // numbers the base date 1 and also counts one day that does not exist.
                if (double.TryParse(dob, out double number))
                {
                    var baseDate = new DateTime(1900, 1, 1);
                    var date = baseDate.AddDays(number - 2);
                    dob = date.ToString("yyyy/MM/dd");
                }

                // Ten characters are required, with the year at 0-3, the month at 5-6 and the day
                // at 8-9; separators are not checked, and any other shape gives an empty string.
                if (dob.Length != 10 ||
                    !int.TryParse(dob.AsSpan(0, 4), out int year) ||
                    !int.TryParse(dob.AsSpan(5, 2), out int month) ||
                    !int.TryParse(dob.AsSpan(8, 2), out int day)
                   )
                {
                    return string.Empty;
                }
                // A value that the NepaliDate constructor rejects throws, and the catch returns an
                // empty string.
                NepaliDate nepali = new NepaliDate(year, month, day);
                return nepali.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        private static string GetCellValue(SpreadsheetDocument document, DocumentFormat.OpenXml.Spreadsheet.Cell cell)
        {
            // The table may be absent; it is read only for SharedString cells.
            SharedStringTablePart stringTablePart = document.WorkbookPart.SharedStringTablePart;
            string value = cell?.CellValue?.InnerText;

            if (cell?.DataType != null)
            {
                if (cell?.DataType?.Value == CellValues.SharedString)
                {
                    // The stored value is an index, e.g. "3" selects the fourth table entry; any
                    // other type returns the raw text, and a null cell returns null.
                    return stringTablePart.SharedStringTable.ChildElements[int.Parse(value)].InnerText;
                }
            }
            return value;
        }
        private static uint GetColumnIndex(string cellReference)
        {
            // Letters are read as base 26 with A = 1: "AB12" gives 1 × 26 + 2 = 28, and minus 1
            // that is the zero-based index 27.
            string columnPart = new string(cellReference.Where(char.IsLetter).ToArray());
            uint columnIndex = 0;
            foreach (char c in columnPart)
            {
                columnIndex = (columnIndex * 26) + (uint)(c - 'A' + 1);
            }
            return columnIndex - 1;
        }
        private static string GetColumnName(string cellReference)
        {
            // Create a regular expression to match the column name portion of the cell name.
            Regex regex = new Regex("[A-Za-z]+");
            // "AB12" gives "AB".
            Match match = regex.Match(cellReference);

            return match.Value;
        }
        private static int ConvertColumnNameToNumber(string columnName)
        {
            // A failed check throws ArgumentException, which ReadSheetData reports as a status
            // message.
            Regex alpha = new Regex("^[A-Z+$]");

            // If the column name is not in the correct format, throw an exception.
            if (!alpha.IsMatch(columnName))
            {
                throw new ArgumentException();
            }

            // Convert the column name to a number.
            char[] chars = columnName.ToCharArray();

            // Reversed so that index i is the 26^i place: "AB" becomes "BA", and 2 × 1 + 1 × 26 =
            // 28, a one-based number.
            Array.Reverse(chars);

            int num = 0;

            for (int i = 0; i < chars.Length; i++)
            {
                int letterValue = chars[i] - 'A' + 1; // A is not zero but one

                num += letterValue * (int)Math.Pow(26, i);
            }

            return num;
        }
        /// <summary>
        /// Yields cells in column order with placeholders for gaps, so position equals column: A1
        /// and C1 yield A1, an empty cell, then C1. Gaps after the last stored cell are not padded.
        /// </summary>
        private static IEnumerator<Cell> GetExcelCellEnumerator(Row row)
        {
            int currentCount = 0;
            foreach (Cell cell in row.Descendants<Cell>())
            {
                string columnName = GetColumnName(cell.CellReference);

                // The column number is one-based, so one less is the count of cells that come
                // before the cell.
                int currentColumnIndex = ConvertColumnNameToNumber(columnName) - 1;

                for (; currentCount < currentColumnIndex; currentCount++)
                {
                    // Placeholders have an empty value and no type, so ReadExcelCell reads them as
                    // "".
                    yield return new Cell()
                    {
                        DataType = null,
                        CellValue = new CellValue(string.Empty),
                    };
                }
                yield return cell;
                currentCount++;
            }
        }
        private static string ReadExcelCell(Cell cell, WorkbookPart workbookPart)
        {
            var cellValue = cell.CellValue;
            // Without a CellValue the inner text is used, which covers inline strings and the
            // formula text of uncalculated formulas.
            var text = (cellValue == null) ? cell.InnerText : cellValue.Text;
            if ((cell.DataType != null) && (cell.DataType == CellValues.SharedString))
            {
                text = workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(Convert.ToInt32(cell.CellValue.Text)).InnerText;
            }

            // Null becomes empty, so callers can Trim and test EndsWith without null checks.
            return (text ?? string.Empty).Trim();
        }
    }
}
