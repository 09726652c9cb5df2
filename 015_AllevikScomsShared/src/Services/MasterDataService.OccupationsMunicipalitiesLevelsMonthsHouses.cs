/*
 * Loads five lookup lists (occupations, municipalities, levels, months, houses) with a cache-aside
 * pattern over browser local storage. Each method reads its list under a fixed key and calls the
 * matching API client only when that list is missing or empty. It then writes the fetched list
 * back under the same key and returns it, so later calls are served from storage.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface;
using Blazored.LocalStorage;



namespace Allevik.Scoms.Shared.Services
{
    public partial class MasterDataService : IMasterDataService
    {
        /// <summary>
        /// The first call with nothing stored fetches from the client and stores the result, and
        /// the second call returns the stored list. A stored empty list counts as a miss, just like
        /// null.
        /// </summary>
        public async Task<List<DtoForOccupation>?> GetOccupationsFromIndexedDBAsync()
        {
            var data = await _localStorageService.GetItemAsync<List<DtoForOccupation>?>("occupations").ConfigureAwait(false);

            if (data == null || !data.Any())
            {
                // If the client throws, the exception propagates and nothing is written, so the
                // next call tries again.
                data = await _occupationClient.GetOccupationsAsync().ConfigureAwait(false);
                // A null or empty result is still written, so every later call refetches until the
                // client returns items.
                await _localStorageService.SetItemAsync("occupations", data).ConfigureAwait(false);
            }

            return data;
        }
        public async Task<List<DtoForGetAllMunicipalities>?> GetMunicipalitiesFromIndexedDBAsync()
        {
            var data = await _localStorageService.GetItemAsync<List<DtoForGetAllMunicipalities>?>("municipalities").ConfigureAwait(false);

            if (data == null || !data.Any())
            {
                data = await _addressClient.GetAllMunicipalitiesAsync().ConfigureAwait(false);
                // Each key belongs to one element type. Reusing a key across methods would make
                // GetItemAsync deserialize the stored data as the wrong DTO.
                await _localStorageService.SetItemAsync("municipalities", data).ConfigureAwait(false);
            }

            return data;
        }
        public async Task<List<DtoForLevels>?> GetLevelsFromIndexedDBAsync()
        {
            var data = await _localStorageService.GetItemAsync<List<DtoForLevels>?>("levels").ConfigureAwait(false);

            if (data == null || !data.Any())
            {
                data = await _levelsClient.GetLevelsAsync().ConfigureAwait(false);
                await _localStorageService.SetItemAsync("levels", data).ConfigureAwait(false);
            }

            return data;
        }
        public async Task<List<DtoForMonth>?> GetMonthsFromIndexedDBAsync()
        {
            var data = await _localStorageService.GetItemAsync<List<DtoForMonth>?>("months").ConfigureAwait(false);

            if (data == null || !data.Any())
            {
                data = await _monthClient.GetMonthsAsync().ConfigureAwait(false);
                await _localStorageService.SetItemAsync("months", data).ConfigureAwait(false);
            }

            return data;
        }
        public async Task<List<DtoForHouse>?> GetHousesFromIndexedDBAsync()
        {
            var data = await _localStorageService.GetItemAsync<List<DtoForHouse>?>("houses").ConfigureAwait(false);

            if (data == null || !data.Any())
            {
                data = await _houseClient.GetHousesAsync().ConfigureAwait(false);
                // The methods share no state except storage, so concurrent first calls may both
                // fetch and both write.
                await _localStorageService.SetItemAsync("houses", data).ConfigureAwait(false);
            }

            return data;
        }
    }
}
