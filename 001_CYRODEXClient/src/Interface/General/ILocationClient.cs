/*
 * Declares one async call that lists location configurations.
 */
using CYRODEX.Shared.Dtos.Configurations;

namespace CYRODEX.Client.Interface.General
{
    public interface ILocationClient
    {
        Task<List<DtoForLocationConfiguration>> GetLocationsAsync();
    }
}
