/*
 * Declares two readers that take a spreadsheet stream and return lists of parsed rows.
 */
namespace CYRODEX.Shared.ExcelService;

public interface IExcelFileManager
{
    List<DoForStudentImport> ReadExcelFile(Stream filepath);
    List<ExcelSheetData> ReadSheetData(string contentType, Stream file);
}
