/*
 * Blazor component that, on first initialization, fetches the student entrance overview for the
 * configured user year and stores it for display. A spinner flag is set while the fetch runs and
 * cleared once it ends, whether or not it succeeds. Failures are reported as toast messages
 * instead of being thrown to the caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.OnBoarding.Components.Overview
{
    public partial class OnBoardingOverviewComponent : ComponentBase
    {
        #region "Base parameters"
        [Inject] public IStudentOnBoardingClient OnBoardingClient { get; set; } = default!;
        [Inject] public IToastService ToastService { get; set; } = default!;
        [Parameter] public Guid SubMenuId { get; set; } = default!;
        [Parameter] public string? ApplicationUrl { get; set; } = default!;
        [Parameter] public string? MenuUrl { get; set; } = default!;
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// Null until a fetch succeeds, and stays null if the first fetch fails.
        /// </summary>
        public DtoForEntranceOverview? EntranceOverview { get; set; }

        #endregion

        #region "Initialization"
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                await this.RefreshOnboardingOverview().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {

                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {

                this.ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The refresh already clears the flag in its own finally block, so this clears it
                // a second time.
                ShowSpinner = false;
            }
        }

        #endregion

        #region "Private methods"
        private async Task RefreshOnboardingOverview()
        {
            try
            {
                ShowSpinner = true;
                // If this call throws, the previous EntranceOverview value is kept.
                EntranceOverview = await this.OnBoardingClient.GetEntranceOverviewAsync(Scoms.Shared.ScomsConfig.UserYear).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {

                // HTTP failures go through the shared helper, while other exceptions show their
                // raw message.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {

                this.ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        #endregion
    }
}
