/*
 * Declares one asynchronous search that takes a search string plus year and office ids and returns
 * a list of results.
 */
using CYRODEX.Shared.Scoms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.Search
{
    public interface ISearchClient
    {
        Task<List<SearchResult>> GlobalSearchAsync(string searchValue, int yearId, int officeId);
    }
}
