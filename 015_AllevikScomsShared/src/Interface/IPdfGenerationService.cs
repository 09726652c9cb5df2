/*
 * Produces PDFs for vouchers, sales and performa invoices, entrance admit cards and intimations;
 * each method returns a Task with no result.
 */
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.Enum;
namespace Allevik.Scoms.Shared.Interface;

public interface IPdfGenerationService
{
    public Task GenerateVoucherPdfAsync(int masterId);
    /// <summary>
    /// requestTenantId defaults to empty; onCloseCallback is IPreviewer's delegate type, the same
    /// one OpenPreviewer accepts.
    /// </summary>
    public Task GenerateSalesInvoicePdfAsync(int masterId, string requestTenantId
       = "", IPreviewer.OnCloseCallback? onCloseCallback = null);
    public Task GeneratePerformaInvoicePdfAsync(int masterId, string requestTenantId
            = "", IPreviewer.OnCloseCallback? onCloseCallback = null);
    /// <summary>
    /// Exam date, times, center and year pass as plain strings for every form in the list.
    /// </summary>
    Task GenerateEntranceAdmitCardPdfAsync(List<DtoForStudentEntranceForm> studentEntranceForms,
            string examDate,
          string reportingTime,
          string examTime,
          string examCenter,
          string year);

    /// <summary>
    /// Takes a from and a to master id, an IntimationType, a class and an office, and an optional
    /// plain Action named onPdfDownload.
    /// </summary>
    Task GenerateIntimationPdfAsync(int fromMasterId,
                                  int toMasterId,
                                  IntimationType intimationType,
                                  int classId,
                                  short officeId,
                                  System.Action? onPdfDownload = null);

}
