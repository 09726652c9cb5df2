/*
 * Declares async calls to create an application menu and to fetch the menu for a ProductList
 * value.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Menu;

namespace CYRODEX.Client.Interface.General
{
    public interface IMenusClient
    {
        Task<Response> CreateMenuAsync(DtoForMenu applicationMenu);
        Task<DtoForMenu> GetApplicationMenuAsync(ProductList product);
    }
}
