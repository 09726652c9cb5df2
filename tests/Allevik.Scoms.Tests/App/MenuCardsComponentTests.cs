/*
 * Renders the menu cards with a shared search state and checks three things: typing filters the
 * cards, clicking a card hands its submenu to OnItemClicked, and a search typed once comes back
 * for a later render of the same menu type but not for another menu type.
 */
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Mobile.State;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class MenuCardsComponentTests : BunitContext
{
    [Fact]
    public void SearchFiltersTheMenusAndIsKeptPerMenuType()
    {
        // The state is scoped, so all three renders in this test share one instance, and that
        // sharing is how the second render finds the earlier search.
        Services.AddScoped<MenuSearchState>();
        List<DtoForSubMenus> subMenus = [new() { DisplayName = "Attendance" }, new() { DisplayName = "Homework" }];
        DtoForSubMenus? clicked = null;
        void Parameters(ComponentParameterCollectionBuilder<MenuCardsComponent> p) => p
            .Add(x => x.SubMenus, subMenus).Add(x => x.EnableSearchState, true).Add(x => x.MenuType, MenuType.UserProfileMenu)
            .Add(x => x.OnItemClicked, (DtoForSubMenus m) => clicked = m);

        var first = Render<MenuCardsComponent>(Parameters);
        first.Find("input").Input("home");
        Assert.Equal("Homework", first.Find(".card").TextContent.Trim());
        first.Find(".card").Click();
        Assert.Same(subMenus[1], clicked);

        // A later visit of the same menu starts from the stored search; another menu type does not.
        var again = Render<MenuCardsComponent>(Parameters);
        Assert.Equal("home", again.Find("input").GetAttribute("value"));
        Assert.Single(again.FindAll(".card"));
        // This render has no stored search for the student menu type, so both submenus show as
        // cards.
        var student = Render<MenuCardsComponent>(p => p.Add(x => x.SubMenus, subMenus).Add(x => x.EnableSearchState, true).Add(x => x.MenuType, MenuType.StudentProfileMenu));
        Assert.Equal(2, student.FindAll(".card").Count);
    }
}
