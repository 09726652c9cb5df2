/*
 * Describes one navigation entry. After its first render, it registers itself with the nearest
 * cascaded NavGroup, or with the cascaded CYRODEXNavBar when it sits outside any group.
 */
using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.NavBar
{
	public class NavItem : ComponentBase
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
		public EventCallback OnClick { get; set; }

		[CascadingParameter]
		public CYRODEXNavBar NavBar { get; set; }

		[CascadingParameter]
		public NavGroup NavGroup { get; set; }

		public bool IsExpanded { get; set; }
		public bool HasDropDown { get; set; }

		protected override void OnAfterRender(bool firstRender)
		{
			// Registration happens once; every later render returns here, so the item is never
			// added a second time.
			if (!firstRender)
			{
				return;
			}
			if (NavGroup != null)
			{
				NavGroup.AddNav(this);
			}
			else
			{
				NavBar.AddNav(this);
			}
		}
	}
}
