/*
 * Declares async calls to save a fiscal year, list fiscal years and fetch one by its short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IFiscalYearClient
{
    Task<Response> SubmitFiscalYear(DtoForFiscalYear fiscalYear);
    Task<List<DtoForFiscalYear>> FiscalYearsAsync();
    Task<DtoForFiscalYear> FiscalYearAsync(short Id);
}
