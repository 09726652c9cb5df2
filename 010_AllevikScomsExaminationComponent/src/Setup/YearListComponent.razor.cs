/*
 * Lists years for a sub-menu and lets the user add the next school and college year.
 * Initialisation resolves the sub-menu and page size, then loads years through YearClient and
 * caches them in local storage under "years". ShowSchoolYearPanel derives the next pair of years
 * from the latest stored one. HandlePanelSubmitAsync posts that pair and, on success, waits and
 * reloads through the same refresh path. ShowSpinner is shared by all of these steps, and
 * RefreshYearsAsync's finally block clears it last.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Linq;
using Blazored.LocalStorage;

namespace Allevik.Scoms.Examination.Components.Setup
{
    public partial class YearListComponent
    {
        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Grid instance that YearsSearch forwards search text to.
        /// </summary>
        ScomsGridView<DtoForYear> YearGrid;

        [Inject]
        public JsInteropService JsInteropService { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public IYearClient YearClient { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl {  get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        [Parameter]
        public string TenantId { get; set; }
        [Parameter]
        public bool ShowStaticActions { get; set; }
        /// <summary>
        /// When the caller supplies no page size, initialisation fills it from JsInteropService.
        /// </summary>
        [Parameter]
        public int? PageSize { get; set; }

        public List<DtoForYear> Years { get; set; }
        public DtoForYear Year { get; set; }
        public DtoForYear LatestYear;

        public string PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; }
        public bool ShowPanel { get; set; }
        public string? SchoolYear { get; set; }
        public string? CollegeYear { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both URL parameters get a leading slash before the sub-menu lookup.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // The ??= means the JavaScript page-size call runs only when PageSize is still
                // null.
                PageSize ??= await JsInteropService
                    .GetDynamicPageSize()
                    .ConfigureAwait(false);

                await RefreshYearsAsync()
                    .ConfigureAwait(false);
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

        async Task RefreshYearsAsync()
        {
            try
            {
                ShowSpinner = true;

                Years = await YearClient
                    .YearsAsync()
                    .ConfigureAwait(false);

                // Removing and then setting replaces the cached "years" entry with the list just
                // fetched, so later readers of local storage see current data.
                await LocalStorageService
                    .RemoveItemAsync("years")
                    .ConfigureAwait(false);

                await LocalStorageService
                    .SetItemAsync("years", Years)
                    .ConfigureAwait(false);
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
                // The re-render goes through InvokeAsync because, after ConfigureAwait(false), the
                // method may resume off the component's dispatcher. The call is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }


        #region Search
        public void YearsSearch(string value)
        {
            YearGrid.Search(value);
        }
        #endregion

        #region Year Panel
        private void ShowSchoolYearPanel()
        {
            try
            {
                PrimaryButtonText = "Add";
                DisablePrimaryButton = false;
                ShowPanel = true;

                // With no loaded years, SchoolYear and CollegeYear keep whatever values they
                // already hold, which start as null.
                if (Years?.Any() == true)
                {
                    // The latest year is chosen by comparing CYear as a string, so "2024/2025"
                    // sorts above "2023/2024".
                    LatestYear = Years
                        .OrderByDescending(f => f.CYear)
                        .FirstOrDefault();

                    // For example, a latest SYear of "2024" gives SchoolYear "2025" and
                    // CollegeYear "2025/2026". A non-numeric SYear makes short.Parse throw, and
                    // the general catch shows that as an error toast.
                    SchoolYear = $"{short.Parse(LatestYear.SYear) + 1}";
                    CollegeYear = $"{SchoolYear}/{short.Parse(SchoolYear) + 1}";
                }
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// A false status is a cancel: it only hides the panel and sends nothing.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (status == false)
            {
                ShowPanel = false;
            }
            else
            {
                bool keepPanelOpen = false;
                try
                {
                    DisablePrimaryButton = true;
                    PrimaryButtonText = "Adding...";

                    Year = new DtoForYear()
                    {
                        SYear = SchoolYear,
                        CYear = CollegeYear
                    };

                    var result = await YearClient.SubmitYearAsync(Year)
                        .ConfigureAwait(false);
                    // On a rejected submit, the button text and enabled state are restored so the
                    // user can retry from the open panel.
                    if (!result.IsSuccess)
                    {
                        keepPanelOpen = true;
                        DisablePrimaryButton = false;
                        PrimaryButtonText = "Add";
                        ToastService.ShowError(result.Message);
                    }
                    else
                    {
                        ToastService.ShowSuccess("school year and college year added successfully");

                        ShowPanel = false;
                        ShowSpinner = true;

                        // Renders the closed panel and spinner before the delay, so the user sees
                        // the change straight away.
                        InvokeAsync(StateHasChanged);

                        // Waits two seconds before reloading the list.
                        await Task.Delay(2000)
                            .ConfigureAwait(false);

                        // RefreshYearsAsync clears the spinner that was set just above and
                        // re-renders the list.
                        await RefreshYearsAsync()
                           .ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // The panel closes in every case, including after a failed submit, except a
                    // submit the API rejected.
                    ShowPanel = keepPanelOpen;
                }
            }
        }
        #endregion
    }
}
