/*
 * Declares the async client contract for a four-level hierarchy of applications, main menus, sub
 * menus and actions, plus one navigation read. Every level has create, update, delete, a single
 * read and a list read. Mutations return the shared Response type, while reads return DTOs
 * directly. Each list is keyed by its parent: the application for main menus, the main id for sub
 * menus, and the sub menu for actions. Single reads and deletes below the application level take
 * the item id together with a parent id.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface IApplicationClient
{
    #region Application

    Task<Response> CreateApplicationAsync(ApplicationDto application);
    Task<Response> UpdateApplicationAsync(ApplicationDto application);
    Task<Response> DeleteApplicationAsync(Guid applicationId);
    Task<ApplicationDto> GetApplicationAsync(Guid applicationId);
    Task<List<ApplicationDto>> GetApplicationsAsync();

    #endregion

    #region MainMenu

    Task<Response> CreateMainMenuAsync(DtoForMainMenus mainMenu);
    Task<Response> UpdateMainMenuAsync(DtoForMainMenus mainMenu);
    Task<List<DtoForMainMenus>> GetMainMenusAsync(Guid applicationId);
    /// <summary>
    /// The first argument here is applicationMenuId, while the matching delete takes applicationId
    /// with menuId, so callers should check which id each member expects.
    /// </summary>
    Task<DtoForMainMenus> GetMainMenuAsync(Guid applicationMenuId, Guid menuId);
    Task<Response> DeleteMainMenuAsync(Guid applicationId, Guid menuId);

    #endregion

    #region SubMenu

    Task<Response> CreateSubMenuAsync(DtoForSubMenus mainMenu);
    Task<Response> UpdateSubMenuAsync(DtoForSubMenus mainMenu);
    Task<List<DtoForSubMenus>> GetSubMenusAsync(Guid mainId);
    Task<DtoForSubMenus> GetSubMenuAsync(Guid subMenuId, Guid menuId);
    Task<Response> DeleteSubMenuAsync(Guid subMenuId, Guid menuId);

    #endregion

    #region Action

    Task<Response> CreateActionAsync(DtoForActions actions);
    Task<Response> UpdateActionAsync(DtoForActions actions);
    Task<List<DtoForActions>> GetActionsAsync(Guid subMenuId);
    Task<DtoForActions> GetActionAsync(Guid actionId, Guid subMenuId);
    Task<Response> DeleteActionAsync(Guid actionId, Guid subMenuId);

    #endregion

    #region Navigation

    /// <summary>
    /// Returns one DtoForApplicationMenus covering the whole application, unlike the per-level list
    /// reads above.
    /// </summary>
    Task<DtoForApplicationMenus> GetApplicationTreeAsync(Guid applicationId);

    #endregion
}
