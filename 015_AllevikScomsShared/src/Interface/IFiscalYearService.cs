/*
 * Fetches the current fiscal year as a FiscalYearResponse.
 */
using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IFiscalYearService
    {
        Task<FiscalYearResponse> GetCurrentFiscalYear();
    }
}
