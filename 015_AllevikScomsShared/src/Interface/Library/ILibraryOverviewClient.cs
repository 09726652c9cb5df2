/*
 * Contract for library dashboard figures: one overall overview, plus ranked lists of books,
 * categories, sectors, sub-sectors and members.
 */
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface ILibraryOverviewClient
{
    Task<DtoForLibraryOverview?> GetLibraryOverviewAsync();

    /// <summary>
    /// Each ranking takes top as the number of entries asked for, and a fromDate to toDate window
    /// passed as strings.
    /// </summary>
    Task<IEnumerable<DtoForTrendingBooks>?> GetTopTrendingBooksAsync(int top, string fromDate, string toDate);
    Task<IEnumerable<DtoForTrendingBookCategories>?> GetTopTrendingBookCategoriesAsync(int top, string fromDate, string toDate);
    Task<IEnumerable<DtoForTrendingSectors>?> GetTopTrendingSectorsAsync(int top, string fromDate, string toDate);
    Task<IEnumerable<DtoForTrendingSubSectors>?> GetTopTrendingSubSectorsAsync(int top, string fromDate, string toDate);
    Task<IEnumerable<DtoForTopMembers>?> GetTopMembersAsync(int top, string fromDate, string toDate);
}
