/*
 * Pairs a fiscal year record with its start and end dates, which are carried as strings.
 */
using CYRODEX.Shared.Scoms;

namespace Allevik.Scoms.Shared.Dtos
{
    public class FiscalYearResponse
    {
        public DtoForFiscalYear FiscalYear { get; set; }
        public string FiscalYearStartDate { get; set; }
        public string FiscalYearEndDate { get; set; }
    }
}
