/*
 * Finds the configured fiscal year, matching its id to ScomsConfig.FiscalYearId, and returns it
 * with its start and end dates. NepDate computes both dates from the year number before the slash
 * in FBsYear.
 */
using NepDate;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using System.Linq;

namespace Allevik.Scoms.Shared.Services;

public class FiscalYearService(IMasterDataService masterDataService) : IFiscalYearService
{


    readonly IMasterDataService masterDataService = masterDataService;


    public async Task<FiscalYearResponse> GetCurrentFiscalYear()
    {

        var fiscalYears = await masterDataService.GetFiscalYearsAsync().ConfigureAwait(false);

        var currentFiscalYear = fiscalYears.FirstOrDefault(x => x.FYearId == ScomsConfig.FiscalYearId);

        // For an FBsYear of "2080/81", the split yields "2080", which is converted to 2080 for
        // both date lookups.
        var fYear = currentFiscalYear?.FBsYear.Split("/");
        var fiscalYearStart = fYear?[0];

        var startDate = NepaliDate.GetFiscalYearStartDate(Convert.ToInt32(fiscalYearStart)).ToString();
        var endDate = NepaliDate.GetFiscalYearEndDate(Convert.ToInt32(fiscalYearStart)).ToString();

        return new FiscalYearResponse
        {
            FiscalYearStartDate = startDate,
            FiscalYearEndDate = endDate,
            FiscalYear = currentFiscalYear
        };

    }
}
