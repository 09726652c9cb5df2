using Blazored.LocalStorage;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// Service for managing and synchronizing master data, including academic years, fiscal years, user offices,
    /// provinces, and districts, using local storage and API clients.
    /// </summary>
    /// <remarks>MasterDataService acts as an abstraction layer between local storage and remote API endpoints for
    /// key administrative data such as academic years, user office assignments and provinces.
    /// It retrieves data from local storage when available, and loads it from the server when it is missing.
    /// All methods are asynchronous.</remarks>
    public partial class MasterDataService : IMasterDataService
    {
        /// <summary>
        /// Asynchronously retrieves a list of all states, either from local storage or by querying the address client service.
        /// </summary>
        /// <remarks>If the local storage does not contain the provinces data, this method queries the
        /// address client service and updates local storage with the latest data. Repeated calls may use the cached
        /// value from local storage until it is refreshed.</remarks>
        /// <returns>A list of <see cref="DtoForGetAllStates"/> objects representing the states.</returns>
        public async Task<List<DtoForGetAllStates>> GetAllStatesAsync()
        {
            List<DtoForGetAllStates>? addresses = await _localStorageService.GetItemAsync<List<DtoForGetAllStates>>("provinces").ConfigureAwait(false);

            // An empty stored list is treated the same as a missing one, so an empty result forces
            // a server call on every request.
            if (addresses is null || !addresses.Any())
            {
                addresses = await _addressClient.GetAllStatesAsync().ConfigureAwait(false);

                // Whatever the server returns is stored as is, including an empty list; the next
                // call will then query the server again.
                await _localStorageService.SetItemAsync("provinces", addresses).ConfigureAwait(false);
            }

            return addresses;
        }


        /// <summary>
        /// Returns the offices for the signed-in staff member, from local storage or else from the
        /// server.
        /// </summary>
        public async Task<List<DtoForUserOffice>> GetUserOfficesAsync()
        {
            List<DtoForUserOffice>? userOffices = await _localStorageService.GetItemAsync<List<DtoForUserOffice>>("userOffices").ConfigureAwait(false);

            // Read before the cache check, so this lookup runs even when the stored offices are
            // used.
            var orgn = await _localStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

            if (userOffices is null || !userOffices.Any())
            {
                // The staff id is cast to short; a missing organisation, employee or staff id
                // yields an empty list without querying the server.
                var staffId = orgn?.EmployeeInfo?.StaffId;
                if (staffId is null)
                {
                    return new List<DtoForUserOffice>();
                }

                userOffices = await _userOfficeClient.GetUserOfficesAsync((short)staffId).ConfigureAwait(false);

                await _localStorageService.SetItemAsync("userOffices", userOffices).ConfigureAwait(false);
            }

            return userOffices;
        }

        /// <summary>
        /// Same cache-or-load pattern as the states, stored under the "years" key.
        /// </summary>
        public async Task<List<DtoForYear>> GetYearsAsync()
        {
            List<DtoForYear>? years = await _localStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
            if (years is null || !years.Any())
            {
                years = await _yearClient.YearsAsync().ConfigureAwait(false);

                await _localStorageService.SetItemAsync("years", years).ConfigureAwait(false);
            }

            return years;
        }

        public Task<List<string>> GetBloodGroupDescriptionsAsync() =>
            Task.FromResult(System.Enum.GetValues<CYRODEX.Shared.Enum.BloodGroupTypes>().Select(group => CYRODEX.Shared.Enum.EnumHelper.GetDescription(group)).ToList());

        public Task<DtoForRollNo> GetRollNo(short classId, short nepaliYear) => _classClient.GetRollNoAsync(classId, nepaliYear);
    }
}
