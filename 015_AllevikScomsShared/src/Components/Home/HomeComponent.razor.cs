/*
 * Loads the organisation auth response and the stored subscription from browser local storage,
 * then works out the days left before the subscription lapses and the expiry date to display. Load
 * failures are shown through the toast service instead of being thrown, and the spinner flag is
 * cleared however loading ends. OpenSubscriptions forwards to a child subscriptions container and
 * then asks for a re-render.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared.Components.Subscriptions;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Shared.Components.Home;

public partial class HomeComponent : ComponentBase
{
    #region Services

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    #endregion

    #region Variables

    private DtosForOrgnAuthResponse AuthResponse { get; set; }
    private bool ShowSpinner { get; set; }

    private int? RemainingExpiryDays { get; set; }

    private DtoForSubscriptionDetail Subscription { get; set; }

    private SubscriptionsContainerComponent SubscriptionsContainer { get; set; }

    private string ExpiryDate { get; set; }

    #endregion

    protected async override Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // ********* Fetch Customer Information *********

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // ***** Checking Subscription *****

            Subscription = await LocalStorageService.GetItemAsync<DtoForSubscriptionDetail>("subscription").ConfigureAwait(false);

            if (Subscription != null)
            {
                var endDateAD = NepaliDate.Parse(Subscription?.EndDate);
                // Grace days push the end date out before today is subtracted, and the int cast
                // truncates toward zero; an end date 10 days away with 5 grace days gives 15.
                RemainingExpiryDays = (int)(endDateAD.AddDays((int)Subscription?.GraceDays) - NepaliDate.Now).TotalDays;

                // With positive GraceDays the stored EndDate string is shown as is; otherwise the
                // end date shifted by GraceDays is re-formatted through NepaliDate.
                ExpiryDate = Subscription.GraceDays > 0 ? Subscription.EndDate : NepaliDate.Parse(Subscription.EndDate).AddDays((int)Subscription.GraceDays).ToString();
            }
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
        }

    }

    private void OpenSubscriptions()
    {
        // SubscriptionsContainer must be assigned before this runs, or this call throws a
        // NullReferenceException.
        SubscriptionsContainer.OpenSubscriptions();
        InvokeAsync(StateHasChanged);
    }

}
