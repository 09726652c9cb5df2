/*
 * Registers an admin user from a DTO and returns the shared Response type.
 */
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IAdminUserClient
    {
        Task<Response> RegisterAdminUserAsync(AdminUserRegisterDto adminUserRegisterDto);
    }
}
