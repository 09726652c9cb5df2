/*
 * Base component that loads the state a dynamic menu page needs when it first initializes. It
 * looks up the sub-menu by application path, menu path and sub-menu id. It then reads a page size
 * through JavaScript interop and the organisation auth data stored locally under "orgnInfo". These
 * results are held in protected properties for derived components to use.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Shared.Components.Dynamic
{
    // Dynamic Menu Component.
    public class DynamicMenuComponent : ComponentBase
    {
        [Inject]
        public JsInteropService JsInteropService { get; set; } = default!;
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; } = default!;
        [Parameter]
        public string MenuUrl { get; set; } = default!;
        protected DtoForSubMenus? SubMenu { get; set; }
        protected DtosForOrgnAuthResponse? AuthResponse { get; set; }
        protected int PageSize { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Both route segments get a leading slash before the lookup, so ApplicationUrl "app"
            // and MenuUrl "users" are passed as "/app" and "/users". This lookup finishes before
            // the first await.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Until these awaits finish, PageSize stays 0 and AuthResponse stays null, so a render
            // that happens in between must allow for both.
            PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        }
    }
}
