/*
 * Client for the authorization API, covering registration, login, passwords, roles, tenants,
 * permissions, PINs and token refresh. Most methods are thin posts or gets. LoginAsync,
 * OnBehalfOfUserLoginAsync and RefreshTokenAsync pass through StoreSessionAsync on success, and
 * LogoutAsync undoes it. The session lives in local storage as "orgnInfo" (the full auth response)
 * and "authToken" (its JWT); AuthStateProvider and RefreshTokenHandler read the same key. It is
 * mirrored onto this HttpClient's default header and pushed to AuthStateProvider. ReadAsync parses
 * bodies without checking the status code.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.Tenant;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth;

public class AuthService : IAuthService
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;
    private readonly AuthenticationStateProvider authenticationStateProvider;
    private readonly NavigationManager navigationManager;

    /// <summary>
    /// The storage service has no default value here, because the session methods read and write
    /// it.
    /// </summary>
    public AuthService(HttpClient httpClient, ILocalStorageService localStorageService,
        AuthenticationStateProvider authenticationStateProvider, NavigationManager navigationManager)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        this.authenticationStateProvider = authenticationStateProvider;
        this.navigationManager = navigationManager;
        // Copies any stored token onto the default header without awaiting, so a new instance may
        // send its first request before that completes.
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    #region Auth

    /// <summary>
    /// Methods that return HttpResponseMessage leave status checks and body reading to the caller.
    /// </summary>
    public async Task<HttpResponseMessage> UserRegisterAsync(DtoForUserRegister userRegister)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/userregister/register", userRegister).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> ForgotPasswordAsync(DtoForForgotPassword forgotPassword)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/forgotpassword", forgotPassword).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> ChangePasswordAsync(DtoForChangePassword changePassword)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/changepassword", changePassword).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> ResetPasswordAsync(DtoForResetPassword resetPassword)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/resetpassword", resetPassword).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> UserPasswordResetByAdminAsync(DtoForResetUserPasswordByAdmin passwordByAdmin)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/resetuserpasswordbyadmin", passwordByAdmin).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> TokenValidationAsync(DtoForTokenValidation tokenValidation)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/tokenvalidation", tokenValidation).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> AddUserRolesAsync(DtoForUserRoles userRoles)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/adduserroles", userRoles).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> RemoveUserRolesAsync(DtoForUserRoles userRoles)
    {
        return await httpClient.PostAsJsonAsync("authorization/api/1/Account/removeuserroles", userRoles).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> UpdateUserNameAsync(DtoForUpdateUserName updateUserName)
    {
        return await httpClient.PutAsJsonAsync("authorization/api/1/Account/updateusername", updateUserName).ConfigureAwait(false);
    }

    public async Task<DtosForOrgnAuthResponse> LoginAsync(DtoForUserLogin login)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/login", login).ConfigureAwait(false);
        // The body is parsed even on a failed status. IsAuthSuccessful decides whether a session
        // is stored, so a failed login leaves any previous session untouched.
        var result = await ReadAsync<DtosForOrgnAuthResponse>(response).ConfigureAwait(false);
        if (result?.IsAuthSuccessful == true)
        {
            await StoreSessionAsync(result).ConfigureAwait(false);
        }
        return result;
    }

    public async Task<DtoForUserValidationResponse> UserVerifyAsync(string mobileNo, string tenantId)
    {
        // mobileNo is escaped, with null becoming empty; tenantId is inserted as given.
        return await httpClient.GetFromJsonAsync<DtoForUserValidationResponse>($"authorization/api/1/Account/userverify?mobileNo={Uri.EscapeDataString(mobileNo ?? string.Empty)}&tenantId={tenantId}").ConfigureAwait(false);
    }

    public async Task<List<string>> GetUserRolesAsync(string userName)
    {
        return await httpClient.GetFromJsonAsync<List<string>>($"authorization/api/1/Account/userroles?userName={userName}").ConfigureAwait(false);
    }

    public async Task<List<string>> GetScomsUserRolesAsync(int scomsStaffId)
    {
        return await httpClient.GetFromJsonAsync<List<string>>($"authorization/api/1/Account/scomsuserroles?scomsStaffId={scomsStaffId}").ConfigureAwait(false);
    }

    public async Task<bool> UserExistAsync(string mobileNo, Guid tenantId)
    {
        // The Guid prints in its default hyphenated form in the query.
        return await httpClient.GetFromJsonAsync<bool>($"authorization/api/1/Account/userexist?mobileNo={Uri.EscapeDataString(mobileNo ?? string.Empty)}&tenantId={tenantId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Always navigates to the root path, whatever the user's roles.
    /// </summary>
    public Task RoleWiseNavigationAsync()
    {
        navigationManager.NavigateTo("/");
        return Task.CompletedTask;
    }

    public async Task LogoutAsync()
    {
        // Server logout runs only when a refresh token is stored. If it returns a failed status,
        // an exception is thrown before the local session is cleared, leaving storage and header
        // as they were.
        var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        if (orgnInfo?.RefreshToken is not null)
        {
            DtoForUserTenantRefresh userLogout = new()
            {
                UserId = orgnInfo.UserId,
                RefreshToken = orgnInfo.RefreshToken,
            };
            var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/logout", userLogout).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }
        // Clears both storage keys, then the default header, then notifies, reversing
        // StoreSessionAsync.
        await localStorageService.RemoveItemAsync("authToken").ConfigureAwait(false);
        await localStorageService.RemoveItemAsync("orgnInfo").ConfigureAwait(false);
        httpClient.DefaultRequestHeaders.Authorization = null;
        (authenticationStateProvider as AuthStateProvider)?.NotifyUserLogout();
    }

    public async Task<List<DtoForUserInfo>> GetUserInfoesAsync(string tenantId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForUserInfo>>($"authorization/api/1/Account/userinfoes?tenantId={tenantId}").ConfigureAwait(false);
    }

    public async Task<DtosForOrgnAuthResponse> RefreshTokenAsync(string key)
    {
        var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        // Returns null without calling the server when no session is stored.
        if (orgnInfo is null)
        {
            return null;
        }
        DtoForUserTenantRefresh userTenantRefresh = new()
        {
            UserId = orgnInfo.UserId,
            RefreshToken = orgnInfo.RefreshToken,
        };
        // RefreshTokenHandler passes a null key, which is sent as an empty value; the user id and
        // refresh token travel in the JSON body.
        var response = await httpClient.PostAsJsonAsync($"authorization/api/1/Account/refreshtoken?key={Uri.EscapeDataString(key ?? string.Empty)}", userTenantRefresh).ConfigureAwait(false);
        var result = await ReadAsync<DtosForOrgnAuthResponse>(response).ConfigureAwait(false);
        if (result?.IsAuthSuccessful == true)
        {
            // The refresh response's OrgnId is overwritten with the stored one before saving, so
            // the session keeps the previous OrgnId.
            result.OrgnId = orgnInfo.OrgnId;
            await StoreSessionAsync(result).ConfigureAwait(false);
        }
        return result;
    }

    public async Task<HttpResponseMessage> DeleteUserAsync(string adminUserName, string userId)
    {
        // Both values go into the DELETE query string as given.
        return await httpClient.DeleteAsync($"authorization/api/1/Account/deleteuser?adminUserName={adminUserName}&userId={userId}").ConfigureAwait(false);
    }

    public async Task<bool> RequiredRefreshTokenAsync(string userName)
    {
        // GetFromJsonAsync throws on any failed status, so a server error surfaces as an exception
        // rather than false.
        return await httpClient.GetFromJsonAsync<bool>($"authorization/api/1/Account/requiredrefreshtoken?userName={userName}").ConfigureAwait(false);
    }

    public async Task<DtoForScomsClientRegister> GetTenantInfoAsync(string tenantId)
    {
        return await httpClient.GetFromJsonAsync<DtoForScomsClientRegister>($"authorization/api/1/client/clientinfo?orgnId={tenantId}").ConfigureAwait(false);
    }

    public async Task<DtoForPermissions> GetUserPermissionsAsync(string userId, string tenantId, ProductList productId, int officeId)
    {
        // productId is an enum, so it prints as its member name in the query, or as a number if
        // the value has no name.
        return await httpClient.GetFromJsonAsync<DtoForPermissions>($"authorization/api/1/Permissions/permissions?userId={userId}&tenantId={tenantId}&productId={productId}&officeId={officeId}").ConfigureAwait(false);
    }

    public async Task<Response> SubmitUserPermissionsAsync(DtoForPermissions userPermissions)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Permissions/saveuserpermissions", userPermissions).ConfigureAwait(false);
        return await ReadAsync<Response>(response).ConfigureAwait(false);
    }

    public async Task<List<DtoForUserInfo>> GetUserInfoesByUserIdsAsync(DtoForUserIds userIds)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/userinfoesbyuserids", userIds).ConfigureAwait(false);
        // Here a failed status throws before parsing, unlike the methods that only call ReadAsync.
        response.EnsureSuccessStatusCode();
        return await ReadAsync<List<DtoForUserInfo>>(response).ConfigureAwait(false);
    }

    public async Task<List<DtoForTenantInfo>> GetTenantInfoesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForTenantInfo>>("authorization/api/1/Client/tenantinfoes").ConfigureAwait(false);
    }

    public async Task<DtoForUserInfo> GetUserInfoByIdAsync(string userId)
    {
        return await httpClient.GetFromJsonAsync<DtoForUserInfo>($"authorization/api/1/Account/userinfo?userId={userId}").ConfigureAwait(false);
    }

    public async Task SynchronizedUserProfileUpdateAsync(string mobileNo)
    {
        // Sends a PUT with no body; only the escaped mobile number in the query carries data.
        var response = await httpClient.PutAsync($"authorization/api/1/Account/synchronizeduserprofile?mobileNo={Uri.EscapeDataString(mobileNo ?? string.Empty)}", null).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task<Response> UserTenantsRegisterAsync(DtoForUserTenants userTenants)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/userregister/usertenants", userTenants).ConfigureAwait(false);
        // Registers user-tenant links and parses the Response regardless of status.
        return await ReadAsync<Response>(response).ConfigureAwait(false);
    }

    public async Task<TenantWiseStudentProfile> StudentsProfileByTenantAsync(string mobileNo, string dob)
    {
        // dob is inserted as given, in whatever format the caller supplies.
        return await httpClient.GetFromJsonAsync<TenantWiseStudentProfile>($"authorization/api/1/Account/studentsprofilebytenant?mobileNo={Uri.EscapeDataString(mobileNo ?? string.Empty)}&dob={dob}").ConfigureAwait(false);
    }

    public async Task<List<TenantRolesDto>> GetTenantRolesAsync(List<Guid> roleIds)
    {
        // The Guid list is posted as a JSON array; a failed status throws before parsing.
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/TenantRoles/tenantrolesbyids", roleIds).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await ReadAsync<List<TenantRolesDto>>(response).ConfigureAwait(false);
    }

    public async Task<DtosForOrgnAuthResponse> UserTenantRefreshAsync(DtoForUserTenantRefresh userTenantRefresh)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/usertenantrefresh", userTenantRefresh).ConfigureAwait(false);
        // Returns the new auth response without storing it, so starting a session from it is up to
        // the caller.
        return await ReadAsync<DtosForOrgnAuthResponse>(response).ConfigureAwait(false);
    }

    public async Task<Response> CreateLoginPinAsync(DtoForCreatePin createPin)
    {
        // The PIN creation and verification calls post the same DTO type to different endpoints;
        // the outcome comes only from the parsed Response.
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/createloginpin", createPin).ConfigureAwait(false);
        return await ReadAsync<Response>(response).ConfigureAwait(false);
    }

    public async Task<Response> VerifyPinAsync(DtoForCreatePin createPin)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/verifypin", createPin).ConfigureAwait(false);
        return await ReadAsync<Response>(response).ConfigureAwait(false);
    }

    public async Task<List<string>> GetRolesFromClaimAsync(AuthenticationStateProvider authenticationStateProvider)
    {
        // Reads roles from the provider passed in rather than the injected one. When that provider
        // is AuthStateProvider, ClaimTypes.Role claims come from the JWT's role or roles entries.
        var authState = await authenticationStateProvider.GetAuthenticationStateAsync().ConfigureAwait(false);
        return authState.User.FindAll(ClaimTypes.Role).Select(claim => claim.Value).ToList();
    }

    public async Task<Response> RenewClientAsync(DtoForClientRenew clientRenew)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Client/renewclient", clientRenew).ConfigureAwait(false);
        return await ReadAsync<Response>(response).ConfigureAwait(false);
    }

    public async Task<Response> UpdateFirebaseTokeAsync(DtoForUpdateToken updateToken)
    {
        // Sends the update as a PUT and parses the Response body without checking the status.
        var response = await httpClient.PutAsJsonAsync("authorization/api/1/Account/updatefirebasetoken", updateToken).ConfigureAwait(false);
        return await ReadAsync<Response>(response).ConfigureAwait(false);
    }

    public async Task<DtosForOrgnAuthResponse> OnBehalfOfUserLoginAsync(OnBehalfOfUser onBehalfOfUser)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/Account/onbehalfofuserlogin", onBehalfOfUser).ConfigureAwait(false);
        // Stores the session on success just as LoginAsync does, so later requests carry the
        // returned token.
        var result = await ReadAsync<DtosForOrgnAuthResponse>(response).ConfigureAwait(false);
        if (result?.IsAuthSuccessful == true)
        {
            await StoreSessionAsync(result).ConfigureAwait(false);
        }
        return result;
    }

    #endregion

    private async Task StoreSessionAsync(DtosForOrgnAuthResponse result)
    {
        // Order: orgnInfo, then authToken, then the default header, then the notification.
        // RefreshTokenHandler reads authToken on every request, so it picks up the new token from
        // the next request on.
        await localStorageService.SetItemAsync("orgnInfo", result).ConfigureAwait(false);
        await localStorageService.SetItemAsync<string>("authToken", result.Token).ConfigureAwait(false);
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Token);
        (authenticationStateProvider as AuthStateProvider)?.NotifyUserAuthentication(result.Token);
    }

    /// <summary>
    /// Case-insensitive binding lets camelCase JSON fill PascalCase properties. A body of null
    /// gives null for reference types, and an empty body throws JsonException.
    /// </summary>
    private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
    {
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<T>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }
}
