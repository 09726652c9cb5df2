namespace Allevik.Scoms.Shared.Interface
{
    /// <summary>
    /// Writes tabular data to Excel or PDF.
    /// </summary>
    public interface IExportService
    {
        /// <summary>
        /// totalRow is added as the final row when given; headerDetails are rows of text shown
        /// above the table.
        /// </summary>
        Task ExportToExcelAsync<T>(
            IEnumerable<string> columns,
            IEnumerable<T> data,
            string fileName,
            T totalRow = default,
            string? note = null,
            string[][]? headerDetails = null,
            string? title = null);

        /// <summary>
        /// Defaults to portrait orientation; landscape turns the page. title heads the PDF.
        /// </summary>
        Task ExportToPdfAsync<T>(
        IEnumerable<string> columns,
        IEnumerable<T> data,
        T totalRow = default,
        string? note = null,
        string[][]? headerDetails = null,
        bool isPotrait = true,
        string? title = null,
        bool landscape = false,
        bool showSignature = false);

        /// <summary>
        /// Overloads that take every option in a single DTO.
        /// </summary>
        Task ExportToExcelAsync<T>(ExportDto<T> excelExport);
        Task ExportToPdfAsync<T>(ExportDto<T> pdfExport);

        /// <summary>
        /// The report of template master masterId for one class and exam: the PDF's bytes and
        /// RequestResult.Success, or no bytes and no result when there is nothing to print.
        /// </summary>
        Task<(byte[] bytes, CYRODEX.Shared.Scoms.RequestResult? result)> ExportToPdfAsync(int masterId, short yearId, short officeId, short examTypeId, short classId, short sectionId);


    }
}
