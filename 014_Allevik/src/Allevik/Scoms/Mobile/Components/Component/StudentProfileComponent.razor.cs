/*
 * Shows a student's profile page. It loads the organisation auth data from local storage and the
 * student's details, then builds the list of profile sub-menus. While loading, it renders skeleton
 * placeholders. After loading, it renders the student info panel and clickable menu cards. The
 * load step sets StudentInfo, SubMenus and ShowSpinner, and the render step reads them. A card
 * click navigates to a details route built from the student, sub-menu, office and year ids.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Mobile.Components.Component
{
    public class StudentProfileComponent : ComponentBase
    {
        /// <summary>
        /// Added as a value-less attribute to every div this component renders, including the
        /// skeleton wrappers.
        /// </summary>
        private const string ScopeAttribute = "b-xgg508fv2a";

        [Parameter]
        public int StudentId { get; set; }
        [Parameter]
        public int OfficeId { get; set; }
        [Parameter]
        public int YearId { get; set; }
        private DtoForStudentMain StudentInfo { get; set; } = new DtoForStudentMain();
        [Inject]
        public NavigationManager NavigationManager { get; set; } = default!;
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject]
        public IToastService ToastService { get; set; } = default!;
        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;

        private bool ShowSpinner { get; set; }
        private string StudentTransactionRefreshKey { get; set; } = string.Empty;

        private List<CYRODEX.Shared.Dtos.Auth.DtoForSubMenus>? SubMenus { get; set; } = new();
        private DtosForOrgnAuthResponse? AuthResponse { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // An HttpRequestException on the first pass triggers exactly one more full pass. A
            // second one is reported through HandleException and ends the loop. Any other
            // exception only shows a toast and is not retried.
            bool hasUnauthorizedRetry = false;
            var retry = false;
            do
            {
                // Reset at the start of each pass, so a successful pass or a non-HTTP error ends
                // the loop.
                retry = false;
                try
                {
                    ShowSpinner = true;
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    StudentInfo = await StudentInfoesClient.GetStudentInfoAsync(StudentId).ConfigureAwait(false);
                    string mainApplication = MenuService.GetApplicationUrl("students");
                    string mainMenu = MenuService.GetMainMenuUrl("students", "studentProfile");
                    // Settings is removed by display name. If GetSubMenus returns null, SubMenus
                    // stays null through both filters.
                    SubMenus = MenuService.GetSubMenus(mainApplication, mainMenu)?
                                                          .Where(menu => menu?.DisplayName != "Settings").ToList();
                    // A non-production item is kept only when the stored OrgnId equals the
                    // configured dev tenant id. When AuthResponse is null the ids never match, so
                    // such items are removed. A malformed DevTenantId makes Guid.Parse throw,
                    // which lands in the general catch.
                    SubMenus = SubMenus?.Where(x => !(x.PublishMode != CYRODEX.Shared.Enum.PublishMode.Production &&
                        Guid.Parse(ScomsConfig.DevTenantId) != AuthResponse?.OrgnId)).ToList();
                    StudentTransactionRefreshKey = Guid.NewGuid().ToString();
                }
                catch (HttpRequestException ex)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(ex, ToastService);
                        // Leaves the do-while at once, while the finally block still clears the
                        // spinner.
                        break;
                    }
                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs after every pass, so the page stops showing skeletons even when loading
                    // failed.
                    ShowSpinner = false;
                }
            } while (retry);
        }
        private void RedirectToSubMenu(CYRODEX.Shared.Dtos.Auth.DtoForSubMenus subMenu)
        {
            var busMapSubMenuId = MenuService.GetSubMenuIdFromKey("students", "studentProfile", "busMap");
            // The second argument is forceLoad, so only the busMap sub-menu causes a full page
            // reload.
            NavigationManager.NavigateTo($"submenudetails/{StudentId}/{subMenu.SubMenuId}/{OfficeId}/{YearId}", busMapSubMenuId == subMenu.SubMenuId);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Before loading finishes, the page shows one 120px placeholder followed by five 80px
            // ones.
            if (ShowSpinner)
            {
                RenderSkeleton(builder, 0, "120px");
                for (var i = 0; i < 5; i++)
                {
                    // All five calls reuse sequence 1, which is valid only because RenderSkeleton
                    // wraps its content in a region.
                    RenderSkeleton(builder, 1, "80px");
                }
                return;
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, ScopeAttribute);
            builder.OpenComponent<StudentInfoComponent>(4);
            builder.AddComponentParameter(5, "StudentInfo", StudentInfo);
            builder.CloseComponent();
            builder.OpenComponent<MenuCardsComponent>(6);
            // Binding the callback to this makes the component re-render after RedirectToSubMenu
            // runs.
            builder.AddComponentParameter(7, "OnItemClicked", EventCallback.Factory.Create<CYRODEX.Shared.Dtos.Auth.DtoForSubMenus>(this, RedirectToSubMenu));
            builder.AddComponentParameter(8, "EnableSearchState", true);
            builder.AddComponentParameter(9, "MenuType", MenuType.StudentProfileMenu);
            builder.AddComponentParameter(10, "SubMenus", SubMenus);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private static void RenderSkeleton(RenderTreeBuilder builder, int sequence, string height)
        {
            // The region gives the inner frames their own sequence numbering, so 0–4 here cannot
            // clash with the caller's numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-2");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<ScomsSkeleton>(3);
            builder.AddComponentParameter(4, "Height", height);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
