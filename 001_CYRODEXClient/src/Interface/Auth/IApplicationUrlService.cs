/*
 * Exposes one parameterless async read that returns all application URL DTOs as a list.
 */
using CYRODEX.Shared.Dtos.Auth;

namespace CYRODEX.Client.Interface.Auth;

public interface IApplicationUrlService
{
    Task<List<DtoForApplicationUrl>> GetApplicationUrlsAsync();
}
