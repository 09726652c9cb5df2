/*
 * Serves four lookup lists (nationalities, occupations, offices and relations) through a
 * read-through cache in browser local storage. Each method looks up its own fixed storage key and
 * returns the stored list when it holds at least one item. Otherwise it fetches the list from the
 * matching client field of the class, writes it back under the same key and returns it. The calls
 * share only the local storage service and have no required order.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Services;

public partial class MasterDataService : IMasterDataService
{
    #region NationalityList
    /// <summary>
    /// Reads and refreshes through the class's `_localStorageService` and `_nationalityClient`
    /// fields. A non-empty cached list is returned unchanged, and nothing in this method removes or
    /// expires the "nationalities" entry.
    /// </summary>
    public async Task<List<DtoForNationality>> GetNationalitiesListAsync(
        IOccupationClient occupationClient,
        IAddressClient addressClient,
        ILevelsClient levelsClient,
        IStudentClassClient classClient,
        IMonthClient monthClient,
        IStudentSectionClient sectionClient,
        IYearClient yearClient,
        IFiscalYearClient fiscalYearClient,
        IOfficeClient officeClient,
        IUserOfficeClient userOfficeClient,
        IHouseClient houseClient,
        IReligionClient religionClient,
        IRelationClient relationClient,
        IStudentCastClient castClient,
        INationalityClient nationalityClient,
        IFreeTypeClient freeTypeClient,
        IHobbiesClient hobbiesClient,
        IGroupTypeClient groupTypeClient,
        IGroupClient groupClient,
        IDesignationClient designationClient,
        IShiftClient shiftClient,
        IDepartmentClient departmentClient,
        Blazored.LocalStorage.ILocalStorageService localStorageService)
    {
        // The key must match the one written below. If the two differ, every call misses the cache
        // and goes back to the server.
        var nationalities = await _localStorageService.GetItemAsync<List<DtoForNationality>>("nationalities").ConfigureAwait(false);
        // An empty list counts the same as a missing entry. For example, if the server returns
        // zero nationalities, that empty list is stored, and the next call fetches again.
        if (nationalities == null || !nationalities.Any())
        {
            // If this call throws, the exception propagates before anything is stored, so the old
            // cache entry is left as it was.
            nationalities = await _nationalityClient.NationalitiesAsync().ConfigureAwait(false);
            // The store happens before the return, so a concurrent caller may still miss the cache
            // and fetch the list a second time.
            await _localStorageService.SetItemAsync("nationalities", nationalities).ConfigureAwait(false);
        }
        return nationalities;
    }
    #endregion


    #region OccupationList
    /// <summary>
    /// Works the same way as the nationality lookup, using the "occupations" key and the
    /// `_occupationClient` field.
    /// </summary>
    public async Task<List<DtoForOccupation>> GetOccupationsListAsync(
    IOccupationClient occupationClient,
    IAddressClient addressClient,
    ILevelsClient levelsClient,
    IStudentClassClient classClient,
    IMonthClient monthClient,
    IStudentSectionClient sectionClient,
    IYearClient yearClient,
    IFiscalYearClient fiscalYearClient,
    IOfficeClient officeClient,
    IUserOfficeClient userOfficeClient,
    IHouseClient houseClient,
    IReligionClient religionClient,
    IRelationClient relationClient,
    IStudentCastClient castClient,
    INationalityClient nationalityClient,
    IFreeTypeClient freeTypeClient,
    IHobbiesClient hobbiesClient,
    IGroupTypeClient groupTypeClient,
    IGroupClient groupClient,
    IDesignationClient designationClient,
    IShiftClient shiftClient,
    IDepartmentClient departmentClient,
    Blazored.LocalStorage.ILocalStorageService localStorageService)
    {
        // ConfigureAwait(false) lets each continuation run without the captured synchronization
        // context. This holds for every await in this file.
        var occupations = await _localStorageService.GetItemAsync<List<DtoForOccupation>>("occupations").ConfigureAwait(false);
        // A null or empty cached list triggers a fresh fetch on every call until a non-empty list
        // has been stored.
        if (occupations == null || !occupations.Any())
        {
            occupations = await _occupationClient.GetOccupationsAsync().ConfigureAwait(false);
            await _localStorageService.SetItemAsync("occupations", occupations).ConfigureAwait(false);
        }
        return occupations;
    }
    #endregion


    #region OfficeList
    /// <summary>
    /// Caches office details under the "offices" key and fetches misses from the `_officeClient`
    /// field.
    /// </summary>
    public async Task<List<DtoForOfficeDetail>> GetOfficesListAsync(
        IOccupationClient occupationClient,
        IAddressClient addressClient,
        ILevelsClient levelsClient,
        IStudentClassClient classClient,
        IMonthClient monthClient,
        IStudentSectionClient sectionClient,
        IYearClient yearClient,
        IFiscalYearClient fiscalYearClient,
        IOfficeClient officeClient,
        IUserOfficeClient userOfficeClient,
        IHouseClient houseClient,
        IReligionClient religionClient,
        IRelationClient relationClient,
        IStudentCastClient castClient,
        INationalityClient nationalityClient,
        IFreeTypeClient freeTypeClient,
        IHobbiesClient hobbiesClient,
        IGroupTypeClient groupTypeClient,
        IGroupClient groupClient,
        IDesignationClient designationClient,
        IShiftClient shiftClient,
        IDepartmentClient departmentClient,
        ILocalStorageService localStorageService)
    {
        // The element type is the detailed office DTO. Any other code that reads the "offices" key
        // must deserialize it as this same type.
        var offices = await _localStorageService.GetItemAsync<List<DtoForOfficeDetail>>("offices").ConfigureAwait(false);
        if (offices == null || !offices.Any())
        {
            // The stored list is whatever this call returns for the string argument it is given.
            // Other filters are not cached separately under this key.
            offices = await _officeClient.GetOfficesAsync("").ConfigureAwait(false);
            await _localStorageService.SetItemAsync("offices", offices).ConfigureAwait(false);
        }
        return offices;
    }
    #endregion


    #region RelationList
    /// <summary>
    /// Caches relations under the "relations" key and fetches misses from the `_relationClient`
    /// field.
    /// </summary>
    public async Task<List<DtoForRelation>> GetRelationsListAsync(
        IOccupationClient occupationClient,
        IAddressClient addressClient,
        ILevelsClient levelsClient,
        IStudentClassClient classClient,
        IMonthClient monthClient,
        IStudentSectionClient sectionClient,
        IYearClient yearClient,
        IFiscalYearClient fiscalYearClient,
        IOfficeClient officeClient,
        IUserOfficeClient userOfficeClient,
        IHouseClient houseClient,
        IReligionClient religionClient,
        IRelationClient relationClient,
        IStudentCastClient castClient,
        INationalityClient nationalityClient,
        IFreeTypeClient freeTypeClient,
        IHobbiesClient hobbiesClient,
        IGroupTypeClient groupTypeClient,
        IGroupClient groupClient,
        IDesignationClient designationClient,
        IShiftClient shiftClient,
        IDepartmentClient departmentClient,
        ILocalStorageService localStorageService)
    {
        // Each of the four methods reads from and writes to its own key, so refreshing one list
        // leaves the others unchanged.
        var relations = await _localStorageService.GetItemAsync<List<DtoForRelation>>("relations").ConfigureAwait(false);
        if (relations == null || !relations.Any())
        {
            relations = await _relationClient.GetRelationsAsync().ConfigureAwait(false);
            // Writing here replaces any empty list stored under "relations" with the fetched
            // result.
            await _localStorageService.SetItemAsync("relations", relations).ConfigureAwait(false);
        }
        return relations;
    }
    #endregion
}
