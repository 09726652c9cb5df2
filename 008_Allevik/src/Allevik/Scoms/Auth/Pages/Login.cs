/*
 * Runs the login page and its side flows: sign-in, a three-step password reset (email, OTP, new
 * password), parent self-registration and choosing a tenant after login. Each flow is a chain of
 * handlers that flip `Show…` flags and copy data forward, so the reset steps must run in order:
 * `ForgotPassword.Email` feeds the OTP step, and the OTP token feeds the reset step. Handlers turn
 * on a button's busy state before calling `IAuthService` and restore it in `finally`, so an early
 * return or an exception still re-enables the control. Server errors are read from the response
 * body as a `Response` JSON object and shown as toasts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Validation;
using Allevik.Scoms.Auth.Layout;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.PasswordInput;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos.ClientInfoDetector;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.ClientInfoDetector;
using System.Text.Json;

namespace Allevik.Scoms.Auth.Pages;

[Layout(typeof(AuthLayout))]
[Route("/authentication/login")]
public partial class Login
{
    [Inject]
    public IClientInfoDetector ClientInfoDetector { get; set; }
    [Inject]
    public IEncryptionService EncryptionService { get; set; }
    #region Local and Session Storage Service
    [Inject]
    public Blazored.SessionStorage.ISessionStorageService SessionStorageService { get; set; }
    [Inject]
    public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public IJSRuntime JSRuntime { get; set; }
    #endregion
    //Services
    #region Custom Service
    [Inject]
    public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }
    [Inject]
    public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject]
    public CYRODEX.Client.Interface.Auth.IAuthService AuthenticationService { get; set; }
    [Inject]
    public NavigationManager NavigationManager { get; set; }
    #endregion

    #region Login
    /// <summary>
    /// Request sent by `ExecuteLogin`. It lives for the whole page, so `Key` set on one attempt
    /// stays in place on the next attempt.
    /// </summary>
    private DtoForUserLogin UserLogin = new DtoForUserLogin();
    public ScomsPasswordInput ScomsPasswordInput { get; set; }
    /// <summary>
    /// `ShowSpinner`, `Disabled` and `LoginButtonText` form the login button's busy state.
    /// `ExecuteLogin` sets them together and resets them together.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;
    public bool Disabled { get; set; } = false;
    public string LoginButtonText { get; set; } = "Login";
    #endregion
    #region Forget Password Section
    public bool ShowForgetPasswordSection { get; set; }
    public DtoForForgotPassword ForgotPassword { get; set; } = new DtoForForgotPassword();
    /// <summary>
    /// The forgot-password, OTP and reset sections all share this flag and
    /// `ForgetPasswordPrimaryBtnText` for their primary button.
    /// </summary>
    public bool DisableForgetPasswordPrimaryBtn { get; set; }
    public string ForgetPasswordPrimaryBtnText { get; set; }
    #endregion
    #region Otp Section
    public bool ShowOtpSection { get; set; }
    public DtoForTokenValidation TokenValidation { get; set; } = new DtoForTokenValidation();
    #endregion
    #region ResetPassword Section
    public bool ShowResetPasswordSection { get; set; }
    public DtoForResetPassword ResetPassword { get; set; } = new DtoForResetPassword();
    #endregion
    #region Tenants Dialog
    public bool ShowTenantsDialog { get; set; }
    public bool ShowTenantsDialogSpinner { get; set; }
    /// <summary>
    /// Filled from the "orgnInfo" local storage entry when the tenant dialog opens.
    /// `OnTenantClickedAsync` reads the current org id, user id and refresh token from it.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    #endregion
    #region Parent Registration Section
    public bool ShowParentRegistrationSection { get; set; }
    public DtoForUserRegister UserRegister { get; set; } = new DtoForUserRegister();
    public bool DisableParentRegistrationPrimaryBtn { get; set; }
    public string ParentRegistrationPrimaryBtnText { get; set; }
    #endregion
    /// <summary>
    /// Session-stored background when one exists, otherwise the configured default.
    /// </summary>
    public string Background { get; set; }
    public bool IsMobileDevice { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Assigns the default palette only when none has been set yet, so a palette chosen earlier
        // is kept.
        ScomsConfig.ColorPalette ??= ScomsConfig.DefaultColorPalette;

        string background = await SessionStorageService.GetItemAsync<string>("background").ConfigureAwait(false);

        // Calls a JavaScript function registered under this name on the page.
        IsMobileDevice = await JSRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);

        // A null, empty or whitespace session value falls back to `ScomsConfig.Background`.
        Background = string.IsNullOrWhiteSpace(background) ? ScomsConfig.Background : background;

        bool isSuccess = true;
        int retryCount = 0;

        // Retries only when getting the authentication state throws. Any successful call hits
        // `break` on its first pass, whether or not the user is signed in. With `MaxRetryCount` of
        // 3, failures on attempts 1 and 2 pass silently and the third failure shows its message
        // and ends the loop.
        do
        {
            try
            {
                AuthenticationState authUser = await AuthenticationStateProvider.GetAuthenticationStateAsync().ConfigureAwait(false);
                //If user is authenticated then redirect to page
                if (authUser.User.Identity is not null && authUser.User.Identity.IsAuthenticated)
                {
                    // An already authenticated user is sent to the root route without a full
                    // reload.
                    NavigationManager.NavigateTo("/", forceLoad: false);
                }
                break;
            }
            catch (Exception e)
            {
                isSuccess = false;
                retryCount++;
                
                // Only the last failed attempt raises a toast, so the user never sees the earlier
                // transient errors.
                if (retryCount == ScomsConfig.MaxRetryCount)
                {
                    ToastService.ShowError(e.Message);
                }
            }
        } while (!isSuccess && retryCount < ScomsConfig.MaxRetryCount);
    }

    public async Task ExecuteLogin()
    {
        try
        {
            // Busy state is set before validation. The `finally` block restores it even when a
            // required-field check returns early.
            ShowSpinner = true;
            Disabled = true;
            LoginButtonText = "Processing";
            if (String.IsNullOrWhiteSpace(UserLogin.UserName))
            {
                ToastService.ShowError("Username is required");
                return;
            }
            if (String.IsNullOrWhiteSpace(UserLogin.Password))
            {
                ToastService.ShowError("Password is required");
                return;
            }

            // Device details are optional. When detection yields null, the login still goes ahead
            // with whatever `Key` already holds.
            ClientInfoDetectorDto? clientInfo = await ClientInfoDetector.GetClientInfoAsync().ConfigureAwait(false);

            if (clientInfo is not null)
            {
                // The client info is serialized to JSON and then encrypted. The encrypted string
                // travels to the server as `UserLogin.Key`.
                var encryptedClientInfo = await EncryptionService.EncryptAsync(JsonSerializer.Serialize(clientInfo)).ConfigureAwait(false);
                UserLogin.Key = encryptedClientInfo;
            }

            DtosForOrgnAuthResponse result = await AuthenticationService.LoginAsync(UserLogin).ConfigureAwait(false);

            if (result.IsAuthSuccessful)
            {
                // Records the sign-in moment as local time. `OnTenantClickedAsync` writes the same
                // key again.
                await LocalStorageService.SetItemAsync("lastActiveTime",DateTime.Now).ConfigureAwait(false);

                // Users with more than one tenant pick a tenant first. Users with zero, one or a
                // null tenant list go straight to the root with a full reload.
                if (result?.UserTenants?.Count > 1)
                {
                    await OpenTenantDialogAsync().ConfigureAwait(false);
                }
                else
                {
                    // `forceLoad` bypasses client-side routing and reloads the app from the
                    // server, so the new session starts fresh.
                    NavigationManager.NavigateTo("/",forceLoad:true);
                }
            }
            else
            {
                // A failed login is reported with the server's message.
                ToastService.ShowError(result.Message);
                LoginButtonText = "Login";
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowSpinner = false;
            Disabled = false;
            LoginButtonText = "Login";
        }
    }

    /// <summary>
    /// Behaves exactly like `OnPasswordKeyDownAsync`: pressing Enter submits the login.
    /// </summary>
    private async Task OnPasswordKeyDown(KeyboardEventArgs args)
    {
        if (args.Key == "Enter")
            await ExecuteLogin().ConfigureAwait(false);
    }

    #region Forget Password
    private void OpenForgetPasswordSection()
    {
        ShowForgetPasswordSection = true;
        DisableForgetPasswordPrimaryBtn = false;
        ForgetPasswordPrimaryBtnText = "Submit";
        // Clears any email left from an earlier attempt each time the section opens.
        ForgotPassword.Email = string.Empty;
    }

    private async Task OnForgetPasswordSectionSubmitAsync()
    {
        try
        {
            // The email is checked before the button is disabled, so an invalid address leaves the
            // button untouched.
            if (!StringValidation.IsEmailAddress(ForgotPassword?.Email))
            {
                ToastService.ShowError("Invalid email address");
                return;
            }

            DisableForgetPasswordPrimaryBtn = true;
            ForgetPasswordPrimaryBtnText = "Processing";

            //service call
            var response = await AuthenticationService.ForgotPasswordAsync(ForgotPassword).ConfigureAwait(false);
            // On a non-success status, the body is parsed as a `Response` object. A body that
            // isn't valid JSON makes `Deserialize` throw, and the catch below shows that
            // exception's message instead.
            if (!response.IsSuccessStatusCode)
            {
                string errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                CYRODEX.Shared.Dtos.Response.Response error = JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(errorResponse);
                ToastService.ShowError(error?.Message);
                return;
            }

            ToastService.ShowSuccess("OTP has been sent to your email address! Please verify.");
            ShowForgetPasswordSection = false;
            // Advances the flow. The forgot section is hidden and the OTP section opens with the
            // email just submitted.
            OpenOtpSection();
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableForgetPasswordPrimaryBtn = false;
            ForgetPasswordPrimaryBtnText = "Submit";
        }
    }
    #endregion

    #region Otp
    private void OpenOtpSection()
    {
        ShowOtpSection = true;
        // Reuses the forget-password button fields, because the OTP section's button is driven by
        // the same state.
        DisableForgetPasswordPrimaryBtn = false;
        ForgetPasswordPrimaryBtnText = "Submit";
        TokenValidation.Token = string.Empty;
        // Carries the email forward so the token is checked against the same address the OTP was
        // sent to.
        TokenValidation.Email = ForgotPassword?.Email;
    }

    private async Task OnOtpSectionSubmitAsync()
    {
        try
        {
            // No local checks run here. The token goes to the server even if it is empty.
            DisableForgetPasswordPrimaryBtn = true;
            ForgetPasswordPrimaryBtnText = "Processing...";

            //service call
            var response = await AuthenticationService.TokenValidationAsync(TokenValidation).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                CYRODEX.Shared.Dtos.Response.Response error = JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(errorResponse);
                ToastService.ShowError(error?.Message);
                return;
            }

            ToastService.ShowSuccess("OTP has been verified successfully! Please reset your password.");
            ShowOtpSection = false;
            // Once the token is accepted, the reset step opens carrying both the email and the
            // verified token.
            OpenResetPasswordSection();
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableForgetPasswordPrimaryBtn = false;
            ForgetPasswordPrimaryBtnText = "Submit";
        }
    }
    #endregion

    #region Reset Password
    private void OpenResetPasswordSection()
    {
        ShowResetPasswordSection = true;
        DisableForgetPasswordPrimaryBtn = false;
        ForgetPasswordPrimaryBtnText = "Submit";
        // Both password fields are cleared on open, while the email and token are copied from the
        // two earlier steps.
        ResetPassword.Password = string.Empty;
        ResetPassword.ConfirmPassword = string.Empty;
        ResetPassword.Email = ForgotPassword?.Email;
        ResetPassword.Token = TokenValidation?.Token;
    }

    private async Task OnResetPasswordSectionSubmitAsync()
    {
        try
        {
            DisableForgetPasswordPrimaryBtn = true;
            ForgetPasswordPrimaryBtnText = "Processing";
            // The password rule is checked first, then the two entries must match exactly. Both
            // checks run after the button is disabled, and the `finally` block re-enables it.
            if (!StringHelper.ValidatePassword(ResetPassword?.Password))
            {
                ToastService.ShowError("Password must contain at least 8 characters, one uppercase letter, one lowercase letter, one digit and one special character");
                return;
            }
            if (ResetPassword?.Password != ResetPassword?.ConfirmPassword)
            {
                ToastService.ShowError("Password and confirm password does not match");
                return;
            }

            //service call
            var response = await AuthenticationService.ResetPasswordAsync(ResetPassword).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                CYRODEX.Shared.Dtos.Response.Response error = JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(errorResponse);
                ToastService.ShowError(error?.Message);
                return;
            }

            ToastService.ShowSuccess("Password has been reset successfully");
            // Only this flag needs clearing: the forgot and OTP flags were already turned off when
            // their steps succeeded.
            ShowResetPasswordSection = false;
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableForgetPasswordPrimaryBtn = false;
            ForgetPasswordPrimaryBtnText = "Submit";
        }
    }
    #endregion

    #region Key Events
    /// <summary>
    /// Pressing Enter in the username box moves focus to the password input. `ScomsPasswordInput`
    /// must be assigned before this runs.
    /// </summary>
    private async Task OnUserNameKeyDownAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
            await ScomsPasswordInput.FocusAsync().ConfigureAwait(false);
    }

    private async Task OnPasswordKeyDownAsync(KeyboardEventArgs arg)
    {
        if (arg.Key == "Enter")
            await ExecuteLogin().ConfigureAwait(false);
    }

    private async Task OnEmailKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
            await OnForgetPasswordSectionSubmitAsync().ConfigureAwait(false);
    }

    private async Task OnOtpKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
            await OnOtpSectionSubmitAsync().ConfigureAwait(false);
    }

    private async Task OnConfirmPasswordKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
            await OnResetPasswordSectionSubmitAsync().ConfigureAwait(false);
    }
    #endregion

    #region Tenants
    private void OnWantToLoginBtnClicked()
    {
        // Hides every side section, which returns the user to the login form. The tenant dialog
        // flag is left as it is.
        ShowForgetPasswordSection = false;
        ShowOtpSection = false;
        ShowResetPasswordSection = false;
        ShowParentRegistrationSection = false;
    }

    private async Task OpenTenantDialogAsync()
    {
        // The dialog's data comes from the "orgnInfo" local storage entry, not from the login
        // result held in `ExecuteLogin`.
        AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        ShowTenantsDialog = true;
    }

    private async Task OnTenantClickedAsync(DtoForUserTenants tenant)
    {
        try
        {
            ShowTenantsDialogSpinner = true;
            // Choosing the tenant already in the stored profile skips the token refresh and only
            // navigates. If `OrgnId` is missing or isn't a GUID, `Guid.Parse` throws and the
            // general catch logs the user out.
            if (tenant.TenantId != Guid.Parse(AuthResponse?.TenantOfficesProfile?.OrgnId))
            {
                DtoForUserTenantRefresh userTenant = new()
                {
                    UserId = AuthResponse?.UserId,
                    RefreshToken = AuthResponse?.RefreshToken,
                    TenantId = (tenant?.TenantId).Value,
                };
                var response = await AuthenticationService.UserTenantRefreshAsync(userTenant).ConfigureAwait(false);
                // The refreshed response is stamped with the chosen tenant id before it replaces
                // "orgnInfo". Its token then replaces "authToken", so later requests act for that
                // tenant.
                response.OrgnId = (tenant?.TenantId).Value;
                await LocalStorageService.SetItemAsync("orgnInfo", response).ConfigureAwait(false);
                await LocalStorageService.SetItemAsync<string>("authToken", response?.Token).ConfigureAwait(false);
            }

            await LocalStorageService.SetItemAsync("lastActiveTime", DateTime.Now).ConfigureAwait(false);
            NavigationManager.NavigateTo("/", forceLoad: true);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures are reported through the shared helper and leave the session in place.
            // Any other failure logs the user out.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            await AuthenticationService.LogoutAsync().ConfigureAwait(false);
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowTenantsDialogSpinner = false;
        }
    }
    #endregion

    #region User Registration

    private void OpenParentRegistrationSection()
    {
        // Registration needs `ScomsConfig.ClientInfo`, because its `OrgnId` becomes the new user's
        // tenant.
        if (ScomsConfig.ClientInfo == null)
        {
            ToastService.ShowError("We're unable to identify service provider");
        }
        else
        {
            ShowParentRegistrationSection = true;
            DisableParentRegistrationPrimaryBtn = false;
            ParentRegistrationPrimaryBtnText = "Register";
        }
    }

    private async Task HandleParentRegistrationAsync()
    {
        try
        {
            // Checks run in order: mobile number, password strength, then a match with
            // `ComparePassword`. The first failure stops the submission before the button is
            // disabled.
            if (!StringValidation.IsValidMobileNumber(UserRegister?.MobileNo))
            {
                ToastService.ShowError("Please enter valid mobile no!");
                return;
            }

            if (!StringHelper.ValidatePassword(UserRegister?.Password))
            {
                ToastService.ShowError("Password must contain at least 8 characters, one uppercase letter, one lowercase letter, one digit and one special character");
                return;
            }

            if (UserRegister?.Password != UserRegister?.ComparePassword)
            {
                ToastService.ShowError("Password and confirm password does not match");
                return;
            }

            DisableParentRegistrationPrimaryBtn = true;
            ParentRegistrationPrimaryBtnText = "Registering...";

            // The mobile number doubles as the username. Every user registered here is marked as a
            // father and a Scoms user under the configured tenant.
            UserRegister.UserName = UserRegister?.MobileNo;
            UserRegister.IsFather = true;
            UserRegister.TenantId = (ScomsConfig.ClientInfo?.OrgnId).Value;
            UserRegister.IsScomsUser = true;

            //service call
            var response = await AuthenticationService.UserRegisterAsync(UserRegister).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                ToastService.ShowSuccess("User has been registered successfully");
                // After a successful registration, all side sections are hidden so the user lands
                // back on the login form.
                OnWantToLoginBtnClicked();
                return;
            }

            string errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            CYRODEX.Shared.Dtos.Response.Response error = JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(errorResponse);
            // If the error body deserializes to null, the message falls back to one built from the
            // username.
            ToastService.ShowError(error is null ? $"Unable to Create User: {UserRegister.UserName}, contact with system provider." : error.Message);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableParentRegistrationPrimaryBtn = false;
            ParentRegistrationPrimaryBtnText = "Register";
        }
    }
    #endregion

    /// <summary>
    /// Logs out the session created by the login and closes the tenant dialog. If logout throws,
    /// the dialog stays open and the error is shown.
    /// </summary>
    private async Task GoBackAsync()
    {
        try
        {
            await AuthenticationService.LogoutAsync().ConfigureAwait(false);
            ShowTenantsDialog = false;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }
}
