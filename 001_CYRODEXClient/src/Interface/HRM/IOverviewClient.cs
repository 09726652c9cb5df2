/*
 * Declares a single asynchronous read that returns a list of general dashboard entries.
 */
using CYRODEX.Shared.Scoms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.HRM
{
    public interface IOverviewClient
    {
        Task<List<ScomsDashboardGeneralResponse>> GetOverviewReportAsync();
    }
}
