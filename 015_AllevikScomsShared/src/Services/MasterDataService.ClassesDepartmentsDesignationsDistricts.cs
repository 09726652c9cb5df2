/*
 * Four lookup lists (student classes, departments, designations and districts) are read from
 * browser local storage under fixed keys. Each list is fetched from its API client only when the
 * stored list is missing or empty. The fetched list is then written back under the same key, so
 * later calls are answered from storage. Only classes are filtered, to active entries, before
 * being stored.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Scoms;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services;

public partial class MasterDataService : IMasterDataService
{

    public async Task<List<DtoForStudentClasses>> GetClassFromCacheAsync()
    {
        var list = await _localStorageService.GetItemAsync<List<DtoForStudentClasses>>("studentClasses").ConfigureAwait(false);
        // An empty stored list counts as a miss, so a list that comes back empty from the server
        // is fetched again on every call.
        if (list == null || !list.Any())
        {
            list = await _classClient.GetClassesAsync().ConfigureAwait(false);
            // The filter runs before saving, so inactive classes are never stored in the cache or
            // returned.
            list = list.Where(x => x.IsActive).ToList();
            await _localStorageService.SetItemAsync("studentClasses", list).ConfigureAwait(false);
        }
        return list;
    }

    public async Task<List<DtoForStaffDepartment>> GetDepartmentFromCacheAsync()
    {

        var list = await _localStorageService.GetItemAsync<List<DtoForStaffDepartment>>("departments").ConfigureAwait(false);
        if (list == null || !list.Any())
        {
            list = await _departmentClient.DepartmentsAsync().ConfigureAwait(false);
            await _localStorageService.SetItemAsync("departments", list).ConfigureAwait(false);
        }
        return list;

    }

    public async Task<List<DtoForStaffDesignation>> GetDesignationFromCacheAsync()
    {

        var list = await _localStorageService.GetItemAsync<List<DtoForStaffDesignation>>("designations").ConfigureAwait(false);
        if (list == null || !list.Any())
        {
            list = await _designationClient.DesignationsAsync().ConfigureAwait(false);
            await _localStorageService.SetItemAsync("designations", list).ConfigureAwait(false);
        }
        return list;

    }

    public async Task<List<DtoForGetAllDistricts>> GetDistricrtFromCacheAsync()
    {

        var list = await _localStorageService.GetItemAsync<List<DtoForGetAllDistricts>>("districts").ConfigureAwait(false);
        // This is the same cache rule written as an early return, so an empty stored list still
        // leads to a fetch.
        if (list != null && list.Any())
            return list;

        list = await _addressClient.GetAllDistrictsAsync().ConfigureAwait(false);
        await _localStorageService.SetItemAsync("districts", list).ConfigureAwait(false);
        return list;
    }
}
