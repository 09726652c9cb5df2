/*
 * Loads a users report for one tenant when the component initialises. The tenant comes from the
 * TenantId parameter, or from the organisation id stored under "orgnInfo" in local storage when
 * the parameter is blank. The report request is retried once after an HttpRequestException. A
 * second such failure, or any other exception, is shown as an error toast and leaves UserReport as
 * it was. ShowSpinner is true while loading and is reset in finally blocks.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Auth.Components.Overview;

public partial class UserOverview : ComponentBase
{
    [Inject] public IReportService ReportService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public string TenantId { get; set; }
    public DtoForUsersReport UserReport { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    
    public bool ShowSpinner { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // A non-blank TenantId parameter takes precedence; with no stored entry the tenant
            // stays null and is passed to the report call as is.
            if (string.IsNullOrWhiteSpace(TenantId))
                TenantId = AuthResponse?.OrgnId.ToString();
                    
            await LoadOverviewAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException hEx)
        {
            
            HandleException.HttpRequestException(hEx, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task LoadOverviewAsync()
    {
        var retry = false;
        var hasUnauthorizedRetry = false;

        // The loop makes one pass, plus one more only after a first HttpRequestException; retry is
        // cleared at the top of each pass, so a success or any other exception ends the loop.
        do
        {
            retry = false;

            try
            {
                ShowSpinner = true;

                UserReport = await ReportService.GenerateReportAsync(TenantId);
            }
            catch (HttpRequestException httpEx)
            {
                if (hasUnauthorizedRetry) // already retried once and failed again
                {
                    HandleException.HttpRequestException(httpEx, ToastService, null);
                    break;
                }

                retry = true;                  
                hasUnauthorizedRetry = true;   
            }
            catch (Exception ex)
            {
                // Non-HTTP failures are not retried: retry stays false and the loop exits.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        } while (retry);
    }

}
