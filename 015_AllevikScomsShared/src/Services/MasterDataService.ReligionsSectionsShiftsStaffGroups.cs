/*
 * Provides four lookup lists (religions, student sections, shifts and staff groups) through a
 * read-through cache in browser local storage. Each method first reads a fixed storage key. Only
 * when that key holds nothing, or an empty list, does it call the matching remote client held by
 * the service and write the result back under the same key. Nothing here removes or refreshes a
 * key once it has a non-empty list, so later calls keep returning the stored copy.
 */
using System;
using System.Collections.Generic;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using System.Linq;
using System.Threading.Tasks;
using Allevik.Scoms.Shared.Interface;
using CYRODEX.Shared.Scoms;

namespace Allevik.Scoms.Shared.Services
{
    public partial class MasterDataService : IMasterDataService
    {
        /// <summary>
        /// Returns religions from the "religions" key, or from _religionClient on a cache miss.
        /// </summary>
        public async Task<List<DtoForReligion>?> ReligionsAsync(IOccupationClient occupationClient, IAddressClient addressClient, ILevelsClient levelsClient, IStudentClassClient classClient, IMonthClient monthClient, IStudentSectionClient sectionClient, IYearClient yearClient, IFiscalYearClient fiscalYearClient, IOfficeClient officeClient, IUserOfficeClient userOfficeClient, IHouseClient houseClient, IReligionClient religionClient, IRelationClient relationClient, IStudentCastClient castClient, INationalityClient nationalityClient, IFreeTypeClient freeTypeClient, IHobbiesClient hobbiesClient, IGroupTypeClient groupTypeClient, IGroupClient groupClient, IDesignationClient designationClient, IShiftClient shiftClient, IDepartmentClient departmentClient, ILocalStorageService localStorageService)
        {
            // ConfigureAwait(false) lets the rest of the method resume without returning to the
            // caller's synchronization context.
            List<DtoForReligion>? religions = await this._localStorageService.GetItemAsync<List<DtoForReligion>>("religions").ConfigureAwait(continueOnCapturedContext: false);
            // An empty list counts as a miss just like a missing key. So if the server returns an
            // empty list, the method calls the server again on every call instead of caching the
            // emptiness.
            if (religions == null || !religions.Any<DtoForReligion>())
            {
                religions = await this._religionClient.GetReligionsAsync().ConfigureAwait(continueOnCapturedContext: false);
                // The fetched list is written back before returning, so the next call is served
                // from storage.
                await this._localStorageService.SetItemAsync("religions", religions).ConfigureAwait(continueOnCapturedContext: false);
            }
            return religions;
        }

        /// <summary>
        /// Returns only active student sections, cached under "studentSections". The data comes
        /// from _sectionClient when the key is missing or empty.
        /// </summary>
        public async Task<List<DtoForStudentSection>?> StudentSectionsAsync(IOccupationClient occupationClient, IAddressClient addressClient, ILevelsClient levelsClient, IStudentClassClient classClient, IMonthClient monthClient, IStudentSectionClient sectionClient, IYearClient yearClient, IFiscalYearClient fiscalYearClient, IOfficeClient officeClient, IUserOfficeClient userOfficeClient, IHouseClient houseClient, IReligionClient religionClient, IRelationClient relationClient, IStudentCastClient castClient, INationalityClient nationalityClient, IFreeTypeClient freeTypeClient, IHobbiesClient hobbiesClient, IGroupTypeClient groupTypeClient, IGroupClient groupClient, IDesignationClient designationClient, IShiftClient shiftClient, IDepartmentClient departmentClient, ILocalStorageService localStorageService)
        {
            List<DtoForStudentSection>? studentSections = await this._localStorageService.GetItemAsync<List<DtoForStudentSection>>("studentSections").ConfigureAwait(continueOnCapturedContext: false);
            // The stored list is returned as-is; the IsActive filter below runs only on freshly
            // fetched data.
            if (studentSections == null || !studentSections.Any<DtoForStudentSection>())
            {
                studentSections = await this._sectionClient.StudentSectionsAsync().ConfigureAwait(continueOnCapturedContext: false);
                // Inactive sections are dropped before caching, so they never reach storage. For
                // example, with 5 fetched sections of which 2 are inactive, 3 are stored and
                // returned. If every section is inactive, an empty list is stored, and the next
                // call fetches again.
                studentSections = studentSections.Where<DtoForStudentSection>(x => x.IsActive).ToList<DtoForStudentSection>();
                await this._localStorageService.SetItemAsync("studentSections", studentSections).ConfigureAwait(continueOnCapturedContext: false);
            }
            return studentSections;
        }

        /// <summary>
        /// Returns shifts cached under "shifts", fetched through _shiftClient.GetShftsAsync on a
        /// miss.
        /// </summary>
        public async Task<List<DtoForShift>?> ShiftsAsync(IOccupationClient occupationClient, IAddressClient addressClient, ILevelsClient levelsClient, IStudentClassClient classClient, IMonthClient monthClient, IStudentSectionClient sectionClient, IYearClient yearClient, IFiscalYearClient fiscalYearClient, IOfficeClient officeClient, IUserOfficeClient userOfficeClient, IHouseClient houseClient, IReligionClient religionClient, IRelationClient relationClient, IStudentCastClient castClient, INationalityClient nationalityClient, IFreeTypeClient freeTypeClient, IHobbiesClient hobbiesClient, IGroupTypeClient groupTypeClient, IGroupClient groupClient, IDesignationClient designationClient, IShiftClient shiftClient, IDepartmentClient departmentClient, ILocalStorageService localStorageService)
        {
            List<DtoForShift>? shifts = await this._localStorageService.GetItemAsync<List<DtoForShift>>("shifts").ConfigureAwait(continueOnCapturedContext: false);
            if (shifts == null || !shifts.Any<DtoForShift>())
            {
                // Unlike sections, shifts are cached unfiltered, exactly as the client returns
                // them.
                shifts = await this._shiftClient.GetShftsAsync().ConfigureAwait(continueOnCapturedContext: false);
                await this._localStorageService.SetItemAsync("shifts", shifts).ConfigureAwait(continueOnCapturedContext: false);
            }
            return shifts;
        }

        /// <summary>
        /// Returns staff groups cached under "staffGroups", loaded from _groupClient.GroupsAsync on
        /// a miss.
        /// </summary>
        public async Task<List<DtoForScomsStaffGroup>?> StaffGroupAsync(IOccupationClient occupationClient, IAddressClient addressClient, ILevelsClient levelsClient, IStudentClassClient classClient, IMonthClient monthClient, IStudentSectionClient sectionClient, IYearClient yearClient, IFiscalYearClient fiscalYearClient, IOfficeClient officeClient, IUserOfficeClient userOfficeClient, IHouseClient houseClient, IReligionClient religionClient, IRelationClient relationClient, IStudentCastClient castClient, INationalityClient nationalityClient, IFreeTypeClient freeTypeClient, IHobbiesClient hobbiesClient, IGroupTypeClient groupTypeClient, IGroupClient groupClient, IDesignationClient designationClient, IShiftClient shiftClient, IDepartmentClient departmentClient, ILocalStorageService localStorageService)
        {
            List<DtoForScomsStaffGroup>? staffGroups = await this._localStorageService.GetItemAsync<List<DtoForScomsStaffGroup>>("staffGroups").ConfigureAwait(continueOnCapturedContext: false);
            // The same miss rule applies as above: a null or empty stored list triggers a fetch.
            if (staffGroups == null || !staffGroups.Any<DtoForScomsStaffGroup>())
            {
                staffGroups = await this._groupClient.GroupsAsync().ConfigureAwait(continueOnCapturedContext: false);
                await this._localStorageService.SetItemAsync("staffGroups", staffGroups).ConfigureAwait(continueOnCapturedContext: false);
            }
            // Callers receive either the stored list or the freshly fetched one, depending on
            // whether the fetch branch ran.
            return staffGroups;
        }
    }
}
