/*
 * Part of MasterDataService that serves four reference lists (fiscal years, free types, group
 * types and hobbies) from browser local storage, going to the server only when the stored copy is
 * missing or empty. Each method follows the same steps: read the list under its own storage key,
 * fall back to its client field when nothing usable comes back, write the fetched list back under
 * that key, and return it. The methods work through the class fields _localStorageService and the
 * matching client field, not through their parameters. They share no state apart from local
 * storage, and they can be called in any order.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services
{

    public partial class MasterDataService : IMasterDataService
    {
        

        /// <summary>
        /// Returns fiscal years, cached under "fiscalYears". For example, on a first call with
        /// nothing stored it fetches, say, three years, stores them and returns them. A later call
        /// reads those three from storage and makes no server call.
        /// </summary>
        public async Task<List<DtoForFiscalYear>> FiscalYears_get(IOccupationClient occupationClient, IAddressClient addressClient,
            ILevelsClient levelsClient,
            IStudentClassClient classClient,
            IMonthClient monthClient,
            IStudentSectionClient sectionClient,
            IYearClient yearClient, IFiscalYearClient fiscalYearClient,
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
            // A missing key gives null here, so the null check below covers a first visit or
            // cleared storage.
            List<DtoForFiscalYear>? fiscalYears = await _localStorageService.GetItemAsync<List<DtoForFiscalYear>>("fiscalYears").ConfigureAwait(false);
            // An empty stored list counts as a miss. If the server returns no years, the empty
            // list is stored, and every later call fetches again instead of trusting it.
            if (fiscalYears == null || !fiscalYears.Any())
            {
                // ConfigureAwait(false) fits here because nothing after the awaits touches UI
                // state.
                var response = await _fiscalYearClient.FiscalYearsAsync().ConfigureAwait(false);
                fiscalYears = response;
                // The stored list has no expiry in this code. Changes on the server show up only
                // after this key is removed from storage or emptied.
                await _localStorageService.SetItemAsync("fiscalYears", fiscalYears).ConfigureAwait(false);
            }
            // Returns whatever was read or fetched, so a null server response would reach the
            // caller as null.
            return fiscalYears;
        }
        /// <summary>
        /// Same cache-or-fetch steps as FiscalYears_get, keyed "freeTypes". Renaming the key leaves
        /// the old entry behind in storage and forces a fresh fetch.
        /// </summary>
        public async Task<List<DtoForFreeTypes>> FreeTypes_get(IOccupationClient occupationClient, IAddressClient addressClient,
            ILevelsClient levelsClient,
            IStudentClassClient classClient,
            IMonthClient monthClient,
            IStudentSectionClient sectionClient,
            IYearClient yearClient, IFiscalYearClient fiscalYearClient,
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
            List<DtoForFreeTypes>? freeTypes = await _localStorageService.GetItemAsync<List<DtoForFreeTypes>>("freeTypes").ConfigureAwait(false);
            // Null or empty both trigger a server call, so an empty list is never treated as a
            // valid cached answer.
            if (freeTypes == null || !freeTypes.Any())
            {
                // Only this branch hits the network, and the result then replaces the stored
                // value.
                var response = await _freeTypeClient.GetAllFreeTypes().ConfigureAwait(false);
                freeTypes = response;
                await _localStorageService.SetItemAsync("freeTypes", freeTypes).ConfigureAwait(false);
            }
            return freeTypes;
        }
        /// <summary>
        /// Same cache-or-fetch steps, keyed "groupTypes", with the list coming from
        /// _groupTypeClient.
        /// </summary>
        public async Task<List<DtoForGroupType>> GroupTypes_get(IOccupationClient occupationClient, IAddressClient addressClient,
            ILevelsClient levelsClient,
            IStudentClassClient classClient,
            IMonthClient monthClient,
            IStudentSectionClient sectionClient,
            IYearClient yearClient, IFiscalYearClient fiscalYearClient,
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
            List<DtoForGroupType>? groupTypes = await _localStorageService.GetItemAsync<List<DtoForGroupType>>("groupTypes").ConfigureAwait(false);
            // The key "groupTypes" must match exactly, since storage keys are plain strings.
            if (groupTypes == null || !groupTypes.Any())
            {
                // The fetched list is written back below before it is returned. Dropping that
                // write would send every call to the server.
                var response = await _groupTypeClient.GetGroupsAsync().ConfigureAwait(false);
                groupTypes = response;
                await _localStorageService.SetItemAsync("groupTypes", groupTypes).ConfigureAwait(false);
            }
            return groupTypes;
        }
        /// <summary>
        /// Same cache-or-fetch steps, keyed "hobbies", with the list coming from _hobbiesClient.
        /// </summary>
        public async Task<List<DtoForHobbies>> Hobbies_get(IOccupationClient occupationClient, IAddressClient addressClient,
            ILevelsClient levelsClient,
            IStudentClassClient classClient,
            IMonthClient monthClient,
            IStudentSectionClient sectionClient,
            IYearClient yearClient, IFiscalYearClient fiscalYearClient,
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
            List<DtoForHobbies>? hobbies = await _localStorageService.GetItemAsync<List<DtoForHobbies>>("hobbies").ConfigureAwait(false);
            // On a warm cache this check fails, and the method returns without any server call.
            if (hobbies == null || !hobbies.Any())
            {
                // If this call throws, nothing is written to storage and the exception passes to
                // the caller.
                var response = await _hobbiesClient.GetAllHobbiesAsync().ConfigureAwait(false);
                hobbies = response;
                await _localStorageService.SetItemAsync("hobbies", hobbies).ConfigureAwait(false);
            }
            // Callers get the stored or fetched list directly, so changes they make to it are not
            // saved back to storage.
            return hobbies;
        }

    }
}
