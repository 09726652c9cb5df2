/*
 * Wraps the authorization API's Applications endpoints for a hierarchy of applications, main
 * menus, submenus and actions, where each lower level is addressed by its parent's id in the query
 * string. Write calls (create, update, delete) never check the HTTP status: they read the body as
 * text and parse it as a Response, so the caller learns the outcome from that object. Read calls
 * use GetFromJsonAsync inside a catch-all, so a null result stands for any failure. The HttpClient
 * is shared by every call, and its token header is set once, in the constructor.
 */
using Blazored.LocalStorage;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Services.Auth;

public class ApplicationClient : IApplicationClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService? localStorageService;
    /// <summary>
    /// localStorageService defaults to null, so the class can be built without local storage;
    /// HttpClientHelper receives whatever was passed, null included, before any request is sent.
    /// </summary>
    public ApplicationClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, this.localStorageService);
    }

    public async Task<Response> CreateApplicationAsync(ApplicationDto application)
    {
        // The status code is ignored here, and the body is parsed as a Response whatever the
        // status. PropertyNameCaseInsensitive lets camelCase JSON keys such as "message" fill
        // PascalCase properties.
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Applications/createapplication", application).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<Response> UpdateApplicationAsync(ApplicationDto application)
    {
        var response = await httpClient.PutAsJsonAsync("authorization/api/1/Applications/updateapplication", application)
                     .ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<Response?> DeleteApplicationAsync(Guid applicationId)
    {
        // The Guid is written in its default "D" form (32 hex digits in groups of 8-4-4-4-12),
        // which needs no URL escaping.
        var response = await httpClient.DeleteAsync($"authorization/api/1/Applications/deleteapplication?applicationId={applicationId}").ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<ApplicationDto?> GetApplicationAsync(Guid applicationId)
    {
        try
        {
            // GetFromJsonAsync throws on a non-success status and on malformed JSON, and the catch
            // turns both, along with network errors, into null. A caller therefore cannot tell
            // "not found" from "server unreachable".
            return await httpClient.GetFromJsonAsync<ApplicationDto>($"authorization/api/1/Applications/getapplication?applicationId={applicationId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<List<ApplicationDto>?> GetApplicationsAsync()
    {
        try
        {
            // An empty JSON array gives an empty list, while null means the request or parsing
            // failed, so callers should test for null before counting items.
            return await httpClient.GetFromJsonAsync<List<ApplicationDto>>("authorization/api/1/Applications/getapplications").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public async Task<Response> CreateMainMenuAsync(DtoForMainMenus mainMenu)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Applications/createmainmenu", mainMenu).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UpdateMainMenuAsync(DtoForMainMenus mainMenu)
    {
        var response = await httpClient.PutAsJsonAsync("authorization/api/1/Applications/updatemainmenu", mainMenu)
                        .ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<List<DtoForMainMenus>?> GetMainMenusAsync(Guid applicationId)
    {
        try
        {
            // Main menus are listed per application, so a wrong applicationId returns whatever the
            // server sends for it, not an error.
            return await httpClient.GetFromJsonAsync<List<DtoForMainMenus>>($"authorization/api/1/Applications/getmainmenus?applicationId={applicationId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<DtoForMainMenus?> GetMainMenuAsync(Guid applicationMenuId, Guid menuId)
    {
        try
        {
            // The applicationMenuId parameter is sent under the query key applicationId, and both
            // ids are needed to pick one menu.
            return await httpClient.GetFromJsonAsync<DtoForMainMenus>($"authorization/api/1/Applications/getmainmenu?applicationId={applicationMenuId}&menuId={menuId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<Response> DeleteMainMenuAsync(Guid applicationId, Guid menuId)
    {
        // Deleting a main menu needs both the owning application's id and the menu id.
        var response = await httpClient.DeleteAsync($"authorization/api/1/Applications/deletemainmenu?applicationId={applicationId}&menuId={menuId}").ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> CreateSubMenuAsync(DtoForSubMenus mainMenu)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Applications/createsubmenu", mainMenu).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UpdateSubMenuAsync(DtoForSubMenus mainMenu)
    {
        var response = await httpClient.PutAsJsonAsync("authorization/api/1/Applications/updatesubmenu", mainMenu)
                        .ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<List<DtoForSubMenus>?> GetSubMenusAsync(Guid mainId)
    {
        try
        {
            // Submenus are listed under their parent main menu, whose id is sent as mainId.
            return await httpClient.GetFromJsonAsync<List<DtoForSubMenus>>($"authorization/api/1/Applications/getsubmenus?mainId={mainId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<DtoForSubMenus?> GetSubMenuAsync(Guid subMenuId, Guid menuId)
    {
        try
        {
            // One submenu is picked by its own id together with the main menu id.
            return await httpClient.GetFromJsonAsync<DtoForSubMenus>($"authorization/api/1/Applications/getsubmenu?subMenuId={subMenuId}&menuId={menuId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<Response> DeleteSubMenuAsync(Guid subMenuId, Guid menuId)
    {
        var response = await httpClient.DeleteAsync($"authorization/api/1/Applications/deletesubmenu?subMenuId={subMenuId}&menuId={menuId}").ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> CreateActionAsync(DtoForActions actions)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Applications/createaction", actions).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UpdateActionAsync(DtoForActions actions)
    {
        var response = await httpClient.PutAsJsonAsync("authorization/api/1/Applications/updateaction", actions).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<List<DtoForActions>?> GetActionsAsync(Guid subMenuId)
    {
        try
        {
            // Actions sit one level below submenus and are listed by the parent submenu's id.
            return await httpClient.GetFromJsonAsync<List<DtoForActions>>($"authorization/api/1/Applications/getactions?subMenuId={subMenuId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<DtoForActions?> GetActionAsync(Guid actionId, Guid subMenuId)
    {
        try
        {
            // As with submenus, one action is addressed by its own id plus its parent's id.
            return await httpClient.GetFromJsonAsync<DtoForActions>($"authorization/api/1/Applications/getaction?actionId={actionId}&subMenuId={subMenuId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<Response> DeleteActionAsync(Guid actionId, Guid subMenuId)
    {
        // The delete goes out as a DELETE with both ids in the query string and no body, and the
        // reply is parsed as a Response whatever its status.
        var response = await httpClient.DeleteAsync($"authorization/api/1/Applications/deleteaction?actionId={actionId}&subMenuId={subMenuId}").ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<DtoForApplicationMenus?> GetApplicationTreeAsync(Guid applicationId)
    {
        try
        {
            // Reads the treeview endpoint for one application into a single
            // DtoForApplicationMenus. As with the other getters, every failure yields null.
            return await httpClient.GetFromJsonAsync<DtoForApplicationMenus>($"authorization/api/1/Applications/treeview?applicationId={applicationId}").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
