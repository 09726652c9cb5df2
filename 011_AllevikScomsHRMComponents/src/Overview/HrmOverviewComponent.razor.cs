/*
 * Loads the HRM dashboard report list from the overview client when the component initializes and
 * keeps it in HrmDasboard, raising ShowSpinner while the request runs. OnInitializedAsync calls
 * LoadDashboardGraphAsync, which retries once after an HttpRequestException and reports a second
 * one through HandleException. Any other exception becomes an error toast. The outer finally
 * clears the spinner and asks for a re-render.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.HRM.Components.Overview;

public partial class HrmOverviewComponent : ComponentBase
{
    [Inject] public IOverviewClient OverviewClient { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    /********************** Parameters **************************/
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;
    public List<ScomsDashboardGeneralResponse>? HrmDasboard { get; set; }
    public bool ShowSpinner { get; set; }
    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await LoadDashboardGraphAsync().ConfigureAwait(false);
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
            ShowSpinner = false;
            // The re-render goes through InvokeAsync because the awaits above use
            // ConfigureAwait(false) and may resume outside the renderer's context.
            InvokeAsync(StateHasChanged);
        }
    }
    
    
    /***************** Methods ***********************/

    private async Task LoadDashboardGraphAsync()
    {
        // Only one retry is allowed. The first HttpRequestException sets both flags and loops
        // again. The second one shows a toast and breaks out.
        var hasUnauthorizedRetry = false;
        bool retry;

        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                HrmDasboard = await OverviewClient.GetOverviewReportAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Non-HTTP errors are shown once and never retried, because retry stays false.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // This runs on every attempt, so the spinner is briefly cleared before a retry
                // sets it again.
                ShowSpinner = false;
            }
        } while (retry);
    }
}
