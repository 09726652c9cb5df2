/*
 * Stores bus locations locally through SetLocalLocationAsync; SyncStoredLocationsAsync then syncs
 * what was stored and takes no arguments.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Dtos.BusTracker;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Interface;

public interface ILocationSyncService
{
    Task SetLocalLocationAsync(BusLocationsTrackingDto busLocation);
    Task SyncStoredLocationsAsync();
}
