/*
 * Shows the lesson-plan views configured for one submenu of the academic application's lessonPlans
 * menu. OnInitialized resolves the application URL, main menu URL and submenu through MenuService.
 * BuildRenderTree then renders one child component per recognised entry in that submenu's
 * component list, passing both URLs, a page size of 10 and the submenu id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Documentation.Components.LessonPlans;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Mobile.Components.Component;

public class LessonPlansComponent : ComponentBase
{
    [Parameter] public string SubMenuId { get; set; }
    DtoForSubMenus? SubMenu { get; set; }
    string? ApplicationUrl { get; set; }
    string? MainMenuUrl { get; set; }
    protected override void OnInitialized()
    {
        ApplicationUrl = MenuService.GetApplicationUrl("academic");
        MainMenuUrl = MenuService.GetMainMenuUrl("academic", "lessonPlans");
        // Guid.Parse throws if SubMenuId is null or not a valid GUID, so the parameter must hold
        // one before initialisation.
        SubMenu = MenuService.GetSubMenu(ApplicationUrl, MainMenuUrl, Guid.Parse(SubMenuId));
    }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null submenu or component list renders nothing, and names matching none of the three
        // cases are skipped.
        foreach (var component in SubMenu?.Components ?? [])
        {
            switch (component?.ComponentName)
            {
                case nameof(YearlyLessonPlansComponent):
                    builder.OpenComponent<YearlyLessonPlansComponent>(0);
                    // [1..] drops the first character of each URL, and ?. leaves a null URL null
                    // instead of throwing.
                    builder.AddComponentParameter(1, "MenuUrl", MainMenuUrl?[1..]);
                    builder.AddComponentParameter(2, "ApplicationUrl",
                        ApplicationUrl?[1..]);
                    builder.AddComponentParameter(3, "ListViewPageSize", 10);
                    builder.AddComponentParameter(4, "SubMenuId", SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;
                // Each case uses its own block of five sequence numbers (0–4, 5–9, 10–14) so the
                // three component types never share a sequence.
                case nameof(TerminalLessonPlansComponent):
                    builder.OpenComponent<TerminalLessonPlansComponent>(5);
                    builder.AddComponentParameter(6, "MenuUrl", MainMenuUrl?[1..]);
                    builder.AddComponentParameter(7, "ApplicationUrl",
                        ApplicationUrl?[1..]);
                    builder.AddComponentParameter(8, "ListViewPageSize", 10);
                    builder.AddComponentParameter(9, "SubMenuId", SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;
                case nameof(DailyLessonPlansComponent):
                    builder.OpenComponent<DailyLessonPlansComponent>(10);
                    builder.AddComponentParameter(11, "MenuUrl", MainMenuUrl?[1..]);
                    builder.AddComponentParameter(12, "ApplicationUrl",
                        ApplicationUrl?[1..]);
                    builder.AddComponentParameter(13, "ListViewPageSize", 10);
                    builder.AddComponentParameter(14, "SubMenuId", SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;
            }
        }
    }
}
