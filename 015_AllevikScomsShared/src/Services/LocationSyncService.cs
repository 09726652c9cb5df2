/*
 * Buffers bus location readings in browser local storage and later sends them to the bus tracker
 * backend in one batch. Each reading gets its own key, and a sync gathers all "location_" keys,
 * submits their readings, and deletes the keys only after a successful response.
 */
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Dtos.BusTracker;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.BusTracker;

namespace Allevik.Scoms.Shared.Services;

public class LocationSyncService(
    ILocalStorageService localStorageService,
    IBusTrackerService busTrackerService) : ILocationSyncService
{
    public async Task SetLocalLocationAsync(BusLocationsTrackingDto busLocation)
    {
        var timestamp = DateTime.UtcNow.Ticks;
        // Appending UTC ticks to the key keeps repeated readings for the same bus from overwriting
        // each other.
        await localStorageService.SetItemAsync($"location_{busLocation.BusTrackingId}_{timestamp}", busLocation).ConfigureAwait(false);
    }

    public async Task SyncStoredLocationsAsync()
    {
        // Retrieve all keys that start with "location_"
        var keys = await localStorageService.KeysAsync().ConfigureAwait(false);
        var locationKeys = keys.Where(k => k.StartsWith("location_")).ToList();
        
        // Gather stored locations using the BusLocationsTrackingDto type
        var allLocations = new List<BusLocationsTrackingDto>();
        if(locationKeys is not null && locationKeys.Any())
        {
            foreach (var key in locationKeys)
            {
                var location = await localStorageService.GetItemAsync<BusLocationsTrackingDto>(key).ConfigureAwait(false);
                if (location is not null)
                {
                    allLocations.Add(location);
                }
            }
            if (allLocations is not null && allLocations.Any())
            {
                // Submit locations to the backend service
                var submissionResponse = await busTrackerService.SubmitLocationsAsync(allLocations).ConfigureAwait(false);
                // On failure nothing is removed, so the same readings are resent on the next sync.
                if (submissionResponse.IsSuccess)
                {
                    // Remove the synchronized locations from local storage
                    foreach (var key in locationKeys)
                    {
                        // Only keys from the earlier snapshot are removed, so readings stored
                        // during submission wait for the next sync.
                        await localStorageService.RemoveItemAsync(key).ConfigureAwait(false);
                    }
                }
            }
        }
    }
}
