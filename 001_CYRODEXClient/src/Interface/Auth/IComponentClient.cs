/*
 * Declares list, single read, add and update operations for components, with mutations returning
 * the shared Response; no delete is declared.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface IComponentClient
{
    Task<List<DtoForComponents>> GetComponentsAsync();
    Task<DtoForComponents> GetComponentAsync(Guid componentId);
    Task<Response> AddComponentAsync(DtoForComponents component);
    Task<Response> UpdateComponentAsync(DtoForComponents component);
}
