/*
 * Declares the client-side contract for accounts, passwords, roles, tenants, permissions, PINs and
 * sessions. Registration, password changes, role add and remove, user name update and user
 * deletion return the raw HttpResponseMessage, so callers read the status and body themselves.
 * Other members return the shared Response or typed DTOs. Login, refresh, tenant refresh and
 * on-behalf-of login all return the same DtosForOrgnAuthResponse. Tenant ids are passed as string
 * in some members and as Guid in others.
 */
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Client.Interface.Auth;

public interface IAuthService
{
    #region Auth

    Task<HttpResponseMessage> UserRegisterAsync(DtoForUserRegister userRegister);
    Task<HttpResponseMessage> ForgotPasswordAsync(DtoForForgotPassword forgotPassword);
    Task<HttpResponseMessage> ChangePasswordAsync(DtoForChangePassword changePassword);
    Task<HttpResponseMessage> ResetPasswordAsync(DtoForResetPassword resetPassword);
    Task<HttpResponseMessage> UserPasswordResetByAdminAsync(DtoForResetUserPasswordByAdmin passwordByAdmin);
    Task<HttpResponseMessage> TokenValidationAsync(DtoForTokenValidation tokenValidation);
    Task<HttpResponseMessage> AddUserRolesAsync(DtoForUserRoles userRoles);
    Task<HttpResponseMessage> RemoveUserRolesAsync(DtoForUserRoles userRoles);
    Task<HttpResponseMessage> UpdateUserNameAsync(DtoForUpdateUserName updateUserName);
    Task<DtosForOrgnAuthResponse> LoginAsync(DtoForUserLogin login);
    Task<DtoForUserValidationResponse> UserVerifyAsync(string mobileNo, string tenantId);
    Task<List<string>> GetUserRolesAsync(string userName);
    Task<List<string>> GetScomsUserRolesAsync(int scomsStaffId);
    /// <summary>
    /// Takes the tenant as a Guid, while UserVerifyAsync above takes it as a string.
    /// </summary>
    Task<bool> UserExistAsync(string mobileNo, Guid tenantId);
    /// <summary>
    /// Both this member and LogoutAsync return a bare Task, so callers get no result value to
    /// check.
    /// </summary>
    Task RoleWiseNavigationAsync();
    Task LogoutAsync();
    Task<List<DtoForUserInfo>> GetUserInfoesAsync(string tenantId);
    /// <summary>
    /// Refresh is keyed by a string key, whereas RequiredRefreshTokenAsync takes a user name and
    /// only reports a bool.
    /// </summary>
    Task<DtosForOrgnAuthResponse> RefreshTokenAsync(string key);
    Task<HttpResponseMessage> DeleteUserAsync(string adminUserName,string userId);
    Task<bool> RequiredRefreshTokenAsync(string userName);
    Task<DtoForScomsClientRegister> GetTenantInfoAsync(string tenantId);
    /// <summary>
    /// Permissions are looked up by user, tenant, a ProductList enum value and an int office id.
    /// SubmitUserPermissionsAsync sends the same DtoForPermissions shape back.
    /// </summary>
    Task<DtoForPermissions> GetUserPermissionsAsync(string userId, string tenantId, ProductList productId, int officeId);
    Task<Response> SubmitUserPermissionsAsync(DtoForPermissions userPermissions);
    Task<List<DtoForUserInfo>> GetUserInfoesByUserIdsAsync(DtoForUserIds userIds);
    Task<List<DtoForTenantInfo>> GetTenantInfoesAsync();
    Task<DtoForUserInfo> GetUserInfoByIdAsync(string userId);
    Task SynchronizedUserProfileUpdateAsync(string mobileNo);
    Task<Response> UserTenantsRegisterAsync(DtoForUserTenants userTenants);

    Task<TenantWiseStudentProfile> StudentsProfileByTenantAsync(string mobileNo, string dob);

    Task<List<TenantRolesDto>> GetTenantRolesAsync(List<Guid> roleIds);

    Task<DtosForOrgnAuthResponse> UserTenantRefreshAsync(DtoForUserTenantRefresh userTenantRefresh);
    Task<Response> CreateLoginPinAsync(DtoForCreatePin createPin);
    Task<Response> VerifyPinAsync(DtoForCreatePin createPin);
    /// <summary>
    /// The AuthenticationStateProvider is passed in as an argument, so each caller supplies the
    /// provider it holds.
    /// </summary>
    Task<List<string>> GetRolesFromClaimAsync(AuthenticationStateProvider authenticationStateProvider);
    Task<Response> RenewClientAsync(DtoForClientRenew clientRenew);
    Task<Response> UpdateFirebaseTokeAsync(DtoForUpdateToken updateToken);
    Task<DtosForOrgnAuthResponse> OnBehalfOfUserLoginAsync(OnBehalfOfUser onBehalfOfUser);
    #endregion
}
