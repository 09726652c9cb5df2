/*
 * Declares async calls to fetch one month by short id or to list all months.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IMonthClient
{
    Task<DtoForMonth> GetMonthAsync(short Id);
    Task<List<DtoForMonth>> GetMonthsAsync();
}
