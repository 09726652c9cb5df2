/*
 * Groups nav items under one parent entry. It renders only a cascading value of itself around its
 * child content, so nested NavItem components receive it. It collects those items in NavItems as
 * they register. After its own first render, it registers itself with the cascaded CYRODEXNavBar
 * if one exists.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRODEX.UI.Components.Components.NavBar;

public class NavGroup : ComponentBase
{
	public List<NavItem> NavItems { get; set; } = new();

	[Parameter]
	public string Url { get; set; }

	[Parameter]
	public string Icon { get; set; }

	[Parameter]
	public string Text { get; set; }

	[Parameter]
	public string Title { get; set; }

	[Parameter]
	public bool IsActive { get; set; }

	[Parameter]
	public bool IsDisabled { get; set; }

	[Parameter]
	public bool Expanded { get; set; }

	[Parameter]
	public RenderFragment ChildContent { get; set; }

	[CascadingParameter]
	public CYRODEXNavBar NavBar { get; set; }

	protected override void OnAfterRender(bool firstRender)
	{
		if (firstRender)
		{
			NavBar?.AddNavGroup(this);
		}
	}

	public void AddNav(NavItem navItem)
	{
		// Duplicates are matched by reference, so an item that registers twice stays listed once
		// and causes no extra re-render.
		if (NavItems.Contains(navItem))
		{
			return;
		}
		NavItems.Add(navItem);
		StateHasChanged();
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<CascadingValue<NavGroup>>(0);
		builder.AddAttribute(1, "Value", this);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
		builder.CloseComponent();
	}
}
