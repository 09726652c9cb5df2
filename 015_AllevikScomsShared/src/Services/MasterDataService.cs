/*
 * Supplies the client's lookup lists by calling one injected API client per list and returning its
 * result, usually reduced to entries whose IsActive is true. Fiscal years and student casts go
 * through browser local storage first (Blazored.LocalStorage): a non-empty stored list is returned
 * as is, otherwise the server is called and its result is stored. Every method is independent, so
 * the only state shared between calls is what sits under those two storage keys. Offices and user
 * offices come back as new empty lists without any client call.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services
{
    public partial class MasterDataService : IMasterDataService
    {
        /// <summary>
        /// The constructor assigns each of these fields once and nothing reassigns them, so each
        /// client is held for the lifetime of this service.
        /// </summary>
        private ILocalStorageService _localStorageService;
        private IAddressClient _addressClient;
        private IOccupationClient _occupationClient;
        private ILevelsClient _levelsClient;
        private IStudentClassClient _classClient;
        private IStudentSectionClient _sectionClient;
        private IShiftClient _shiftClient;
        private IGroupTypeClient _groupTypeClient;
        private IGroupClient _groupClient;
        private IDepartmentClient _departmentClient;
        private IDesignationClient _designationClient;
        private IYearClient _yearClient;
        private IHouseClient _houseClient;
        private IReligionClient _religionClient;
        private IRelationClient _relationClient;
        private IStudentCastClient _castClient;
        private INationalityClient _nationalityClient;
        private IFreeTypeClient _freeTypeClient;
        private IHobbiesClient _hobbiesClient;
        private IMonthClient _monthClient;
        private IOfficeClient _officeClient;
        private IUserOfficeClient _userOfficeClient;
        private IFiscalYearClient _fiscalYearClient;
        /// <summary>
        /// Parameters are listed in a different order from the fields; a dependency injection
        /// container resolves them by type, but code that constructs this class by hand must follow
        /// this parameter list.
        /// </summary>
        public MasterDataService(IOccupationClient occupationClient,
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
            // No argument is checked, so a null client is stored as is and surfaces only when the
            // method that uses it is called.
            _localStorageService = localStorageService;
            _addressClient = addressClient;
            _occupationClient = occupationClient;
            _levelsClient = levelsClient;
            _classClient = classClient;
            _sectionClient = sectionClient;
            _shiftClient = shiftClient;
            _groupTypeClient = groupTypeClient;
            _groupClient = groupClient;
            _departmentClient = departmentClient;
            _designationClient = designationClient;
            _yearClient = yearClient;
            _houseClient = houseClient;
            _religionClient = religionClient;
            _relationClient = relationClient;
            _castClient = castClient;
            _nationalityClient = nationalityClient;
            _freeTypeClient = freeTypeClient;
            _hobbiesClient = hobbiesClient;
            _monthClient = monthClient;
            _officeClient = officeClient;
            _userOfficeClient = userOfficeClient;
            _fiscalYearClient = fiscalYearClient;
        }

        /// <summary>
        /// Cache-aside read: the stored list is tried first, and the server is reached only when
        /// nothing usable is stored.
        /// </summary>
        public async Task<List<DtoForFiscalYear>> GetFiscalYearsAsync()
        {
            // The local storage key "fiscalYears" is shared with anything else reading or clearing
            // this cache; renaming it leaves old entries behind and forces a refetch.
            var years = await _localStorageService.GetItemAsync<List<DtoForFiscalYear>>("fiscalYears").ConfigureAwait(false);
            // An empty stored list counts as missing. If the server itself returns an empty list,
            // that empty list is stored, and every later call fetches again.
            if (years is null || !years.Any())
            {
                var response = await _fiscalYearClient.FiscalYearsAsync().ConfigureAwait(false);
                years = response;
                // The fetched list is stored before being returned, so the next call on this
                // browser reads it from storage.
                await _localStorageService.SetItemAsync("fiscalYears", years).ConfigureAwait(false);
            }
            // Cached fiscal years are never refreshed here, so entries added on the server stay
            // invisible until the "fiscalYears" key is removed. No IsActive filter is applied,
            // unlike most other lists.
            return years;
        }

        /// <summary>
        /// Returns a fresh empty list on each call; _officeClient is not called here.
        /// </summary>
        public async Task<List<DtoForOfficeDetail>> GetOffices()
        {
            return new List<DtoForOfficeDetail>();

        }
        /// <summary>
        /// Likewise returns a fresh empty list; _userOfficeClient is not called.
        /// </summary>
        public async Task<List<DtoForUserOffice>> GetUserOffices()
        {
            return new List<DtoForUserOffice>();
        }

        public async Task<List<DtoForGetAllStates>> GetStatesAsync()
        {
            // Address lists are returned as the server sends them, with no active filter.
            return await _addressClient.GetAllStatesAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Returns every district, not narrowed to any state.
        /// </summary>
        public async Task<List<DtoForGetAllDistricts>> GetDistrictsAsync()
        {
            return await _addressClient.GetAllDistrictsAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Returns every municipality, not narrowed to any district.
        /// </summary>
        public async Task<List<DtoForGetAllMunicipalities>> GetMunicipalitiesAsync()
        {
            return await _addressClient.GetAllMunicipalitiesAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// "IsActive is true" keeps an entry only when the value is exactly true. False, and null
        /// if the property is nullable, are dropped. For example, flags true, false and true give a
        /// two-item list.
        /// </summary>
        public async Task<List<DtoForOccupation>> GetOccupationsAsync()
        {
            var response = await _occupationClient.GetOccupationsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Same active-only filter as occupations. Where keeps the server's order, so callers see
        /// levels in the order they were sent.
        /// </summary>
        public async Task<List<DtoForLevels>> GetLevelsAsync()
        {
            var response = await _levelsClient.GetLevelsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active classes only. An inactive class drops out of these lists even if saved records
        /// still refer to it.
        /// </summary>
        public async Task<List<DtoForStudentClasses>> GetClassesAsync()
        {
            var response = await _classClient.GetClassesAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active sections, obtained from StudentSectionsAsync on the section client.
        /// </summary>
        public async Task<List<DtoForStudentSection>> GetSectionsAsync()
        {
            var response = await _sectionClient.StudentSectionsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active shifts, obtained from GetShftsAsync on the shift client.
        /// </summary>
        public async Task<List<DtoForShift>> GetShiftsAsync()
        {
            var response = await _shiftClient.GetShftsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active group types, obtained from GetGroupsAsync on the group type client.
        /// </summary>
        public async Task<List<DtoForGroupType>> GetGroupTypesAsync()
        {
            var response = await _groupTypeClient.GetGroupsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active staff groups, obtained from GroupsAsync on the group client.
        /// </summary>
        public async Task<List<DtoForScomsStaffGroup>> GetStaffGroupsAsync()
        {
            var response = await _groupClient.GroupsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active staff departments from the department client.
        /// </summary>
        public async Task<List<DtoForStaffDepartment>> GetDepartmentsAsync()
        {
            var response = await _departmentClient.DepartmentsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        public async Task<List<DtoForStaffDesignation>> GetDesignationsAsync()
        {
            var response = await _designationClient.DesignationsAsync().ConfigureAwait(false);
            // Here IsActive is a string, compared to "true" ignoring case. "True" and "TRUE" pass;
            // "1", "yes", " true" and null do not, since string.Equals returns false when one side
            // is null.
            return response.Where(c => string.Equals(c.IsActive, "true", StringComparison.OrdinalIgnoreCase)).ToList();
        }
        /// <summary>
        /// Active houses from the house client.
        /// </summary>
        public async Task<List<DtoForHouse>> GetHousesAsync()
        {
            var response = await _houseClient.GetHousesAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active religions from the religion client.
        /// </summary>
        public async Task<List<DtoForReligion>> GetReligionsAsync()
        {
            var response = await _religionClient.GetReligionsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active relations from the relation client.
        /// </summary>
        public async Task<List<DtoForRelation>> GetRelationsAsync()
        {
            var response = await _relationClient.GetRelationsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Same cache-aside flow as fiscal years, under the key "studentCasts". No IsActive filter
        /// is applied, and a stored non-empty list is never refreshed, so inactive or newly added
        /// casts show only once that key is cleared.
        /// </summary>
        public async Task<List<DtoForStudentCast>> GetCastesAsync()
        {
            var castes = await _localStorageService.GetItemAsync<List<DtoForStudentCast>>("studentCasts").ConfigureAwait(false);
            // An empty stored list, like a missing one, triggers a server call.
            if (castes is null || !castes.Any())
            {
                castes = await _castClient.GetStudentCastsAsync().ConfigureAwait(false);
                await _localStorageService.SetItemAsync("studentCasts", castes).ConfigureAwait(false);
            }
            return castes;
        }
        /// <summary>
        /// Active nationalities; nothing is cached, so each call reaches the server.
        /// </summary>
        public async Task<List<DtoForNationality>> GetNationalitiesAsync()
        {
            var response = await _nationalityClient.NationalitiesAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active free types, obtained from GetAllFreeTypes on the free type client.
        /// </summary>
        public async Task<List<DtoForFreeTypes>> GetFreeTypesAsync()
        {
            var response = await _freeTypeClient.GetAllFreeTypes().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active hobbies from the hobbies client.
        /// </summary>
        public async Task<List<DtoForHobbies>> GetHobbiesAsync()
        {
            var response = await _hobbiesClient.GetAllHobbiesAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
        /// <summary>
        /// Active months only. The filter keeps the server's order, so any calendar or fiscal
        /// ordering must already be present in the response.
        /// </summary>
        public async Task<List<DtoForMonth>> GetMonthsAsync()
        {
            var response = await _monthClient.GetMonthsAsync().ConfigureAwait(false);
            return response.Where(c => c.IsActive is true).ToList();
        }
    }
}
