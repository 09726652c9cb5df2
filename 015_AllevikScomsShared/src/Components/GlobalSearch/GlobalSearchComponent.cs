/*
 * Renders a search box for students and staff, either inline or, when ShowInModel is set, as a
 * search icon that opens a full-screen overlay holding a second search box. Each change of search
 * text goes to OnSearchChangedAsync, which replaces GlobalSearchResult using the configured user
 * year and office id and turns failures into toast messages. BuildSearchResult draws each result
 * row with two click targets. Clicking the row navigates in the current tab; clicking the eye icon
 * opens the profile in a new browser tab. Both paths first store the selected id in the shared
 * state container under "studentId" or "employeeId".
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Search;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
namespace Allevik.Scoms.Shared.Components.GlobalSearch
{
    public class GlobalSearchComponent : ComponentBase
    {
        [Inject]
        public StateContainerService ContainerService { get; set; } = default!;
        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;
        [Inject]
        public NavigationManager NavigationManager { get; set; } = default!;
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject]
        public ISearchClient SearchClient { get; set; } = default!;
        [Inject]
        public IToastService ToastService { get; set; } = default!;
        [Parameter]
        public bool Enlarge { get; set; }
        [Parameter]
        public bool ShowInModel { get; set; }
        [Parameter]
        public bool ForHomePage { get; set; }
        /// <summary>
        /// Overlay visibility flag. The icon button sets it to true and a click on the backdrop
        /// sets it to false; nothing else in this class changes it.
        /// </summary>
        public bool ShowSearchDialog { get; set; }
        /// <summary>
        /// Loaded once in OnInitializedAsync from the "orgnInfo" local storage key. It is used only
        /// for the fallback logo in result rows, and the null-conditional reads there tolerate it
        /// being null.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
        /// <summary>
        /// Starts empty and is replaced, not appended to, on each search. Both search component
        /// instances receive this same list as DataSource.
        /// </summary>
        public List<SearchResult> GlobalSearchResult { get; set; } = new List<SearchResult>();

        protected override async Task OnInitializedAsync()
        {
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        }
        private async Task OnSearchChangedAsync(string searchValue)
        {
            try
            {
                // If the call or either cast throws, the assignment never happens and the previous
                // results stay on screen.
                GlobalSearchResult = await SearchClient.GlobalSearchAsync(searchValue, (int)ScomsConfig.UserYear!, (int)ScomsConfig.OfficeId).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared helper; every other exception shows its raw
                // message as an error toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// Handler for the eye icon. It opens the profile in a new tab through JavaScript
        /// window.open, so the current page and its search state remain. Every result must be a
        /// StaffSearchResponse, or the casts throw InvalidCastException.
        /// </summary>
        private async Task NavigateToAnotherPageAsync(SearchResult selectedResult)
        {
            // String equality here is exact and case-sensitive. Any other Type, including null,
            // takes the employee branch.
            if (((StaffSearchResponse)selectedResult).Type == "Student")
            {
                await ContainerService.SetValueAsync("studentId", ((StaffSearchResponse)selectedResult).Id.ToString()).ConfigureAwait(false);
                await JsRuntime.InvokeVoidAsync("window.open", MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile") ?? "", "_blank").ConfigureAwait(false);
            }
            else
            {
                await ContainerService.SetValueAsync("employeeId", ((StaffSearchResponse)selectedResult).Id.ToString()).ConfigureAwait(false);
                await JsRuntime.InvokeVoidAsync("window.open", MenuService.GetApplicationAndMainMenuUrl("hr", "staffProfile") ?? "", "_blank").ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Handler for a click on the row body. The id is stored before NavigateTo because
        /// forceLoad true performs a full page reload, which discards this component.
        /// </summary>
        private async Task NavigateToSearchResultAsync(SearchResult selectedResult)
        {
            if (((StaffSearchResponse)selectedResult).Type == "Student")
            {
                await ContainerService.SetValueAsync("studentId", ((StaffSearchResponse)selectedResult).Id.ToString()).ConfigureAwait(false);
                NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile") ?? "",true);
            }
            else
            {
                await ContainerService.SetValueAsync("employeeId", ((StaffSearchResponse)selectedResult).Id.ToString()).ConfigureAwait(false);
                NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("hr", "staffProfile"),true);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The two layouts use disjoint sequence numbers (0–7 and 8–13), so the diffing
            // algorithm treats them as different content when ShowInModel flips.
            if (!ShowInModel)
            {
                builder.OpenComponent<ScomsGlobalSearchComponent<SearchResult>>(0);
                builder.AddComponentParameter(1, "CssClass", "Header_Global_Search");
                builder.AddComponentParameter(2, "Placeholder", "Search By Id, Name and Mobile No");
                builder.AddComponentParameter(3, "DataSource", (IEnumerable<SearchResult>)GlobalSearchResult);
                builder.AddComponentParameter(4, "Enlarge", Enlarge);
                builder.AddComponentParameter(5, "ForHomePage", ForHomePage);
                builder.AddComponentParameter(6, "OnSearchChanged", EventCallback.Factory.Create<string>(this, OnSearchChangedAsync));
                // Passed with AddAttribute as a RenderFragment<SearchResult>. For each item, the
                // child component invokes the lambda, which returns a fragment that calls
                // BuildSearchResult with that item.
                builder.AddAttribute(7, "SearchResultTemplate", (RenderFragment<SearchResult>)(result => resultBuilder => BuildSearchResult(resultBuilder, result)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(8, "div");
                builder.OpenComponent<ScomsButton>(9);
                // Because the handler runs through an EventCallback bound to this component, the
                // component re-renders afterwards and the overlay block below appears.
                builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowSearchDialog = true));
                builder.AddComponentParameter(11, "ButtonClass", "bg-transparent text-white");
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddMarkupContent(13, "<i class=\"fa fa-search\"></i>")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Rendered after either branch as a sibling, not inside the icon div. In practice only
            // the ShowInModel layout can set the flag.
            if (ShowSearchDialog)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "h-100 w-100 position-fixed start-0 top-0");
                builder.AddAttribute(16, "style", "z-index: 100;");

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "ovelay h-100 w-100 position-absolute");
                // Backdrop color comes from the configured palette, so the overlay follows the
                // tenant theme.
                builder.AddAttribute(19, "style", "background-color: " + ScomsConfig.ColorPalette.Secondary + ";");
                // Closes the overlay. Picking a result does not clear the flag; it navigates away
                // instead.
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowSearchDialog = false));
                builder.CloseElement();
                builder.AddMarkupContent(21, "\n");

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "d-flex gap-1 w-100 position-absolute top-0 end-0 align-items-center justify-content-center");
                builder.AddAttribute(24, "style", "height: 50px; background-color: " + ScomsConfig.ColorPalette.Primary);
                builder.AddMarkupContent(25, "<div></div>\n");

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "flex-grow-1");
                // Second instance for the overlay. It sets AutoFocus so typing can start
                // immediately, uses SearchTextBoxCssClass rather than CssClass, and omits
                // ForHomePage. It shares the handler and result list with the inline instance.
                builder.OpenComponent<ScomsGlobalSearchComponent<SearchResult>>(28);
                builder.AddComponentParameter(29, "SearchTextBoxCssClass", "Header_Global_Search");
                builder.AddComponentParameter(30, "Placeholder", "Search By Id, Name and Mobile No");
                builder.AddComponentParameter(31, "DataSource", (IEnumerable<SearchResult>)GlobalSearchResult);
                builder.AddComponentParameter(32, "AutoFocus", true);
                builder.AddComponentParameter(33, "Enlarge", Enlarge);
                builder.AddComponentParameter(34, "OnSearchChanged", EventCallback.Factory.Create<string>(this, OnSearchChangedAsync));
                builder.AddAttribute(35, "SearchResultTemplate", (RenderFragment<SearchResult>)(result => resultBuilder => BuildSearchResult(resultBuilder, result)));
                builder.CloseComponent();
                builder.CloseElement();

                // Closes the top bar div and then the fixed full-screen container, in that order.
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void BuildSearchResult(RenderTreeBuilder builder, SearchResult result)
        {
            // Cast without a type check. Only a null result survives it, which is why the reads
            // below use null-conditional access.
            var staff = (StaffSearchResponse)result;

            // Sequence numbers restart at 0 because this runs inside its own RenderFragment
            // builder, separate from BuildRenderTree.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "global_search_list d-flex");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToSearchResultAsync(result)));
            builder.AddAttribute(4, "class", "pe-auto d-flex align-items-center gap-2");
            builder.AddAttribute(5, "style", "width: 100%!important;");

            builder.OpenElement(6, "img");
            // When PhotoUrl is null, empty or whitespace, the tenant logo is used instead.
            // Otherwise the photo path is appended to the student picture base URL; for example,
            // PhotoUrl "p1.jpg" becomes StudentProfilePictureBaseUrl + "p1.jpg". The same base URL
            // is applied to employee results too.
            builder.AddAttribute(7, "src", string.IsNullOrWhiteSpace(staff?.PhotoUrl) ? AuthResponse?.TenantOfficesProfile?.LogoUrl : ScomsConfig.StudentProfilePictureBaseUrl + staff!.PhotoUrl);
            builder.AddAttribute(8, "alt", staff?.FullName);
            builder.AddAttribute(9, "style", "width: 40px;height: 40px; object-fit: cover");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n");

            builder.OpenElement(11, "div");
            builder.OpenElement(12, "p");
            builder.AddAttribute(13, "class", "m-0");
            // If Id is a value type, AddContent renders its string form.
            builder.AddContent(14, staff?.Id);
            builder.CloseElement();
            builder.AddMarkupContent(15, "\n");
            builder.OpenElement(16, "p");
            builder.AddAttribute(17, "class", "m-0");
            builder.AddContent(18, staff?.FullName);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(19, "\n");

            builder.OpenElement(20, "div");
            // This div is a sibling of the row's click area, so a click on the eye icon triggers
            // only the new-tab handler and not the in-tab navigation.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToAnotherPageAsync(result)));
            builder.AddAttribute(22, "class", "ms-auto p-2 global_search_eye");
            // The inline display: none hides the icon initially; nothing in this class changes
            // that style.
            builder.AddAttribute(23, "style", "color: #002a5c;display: none;");
            builder.AddMarkupContent(24, "<i class=\"fa fa-eye\"></i>");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
