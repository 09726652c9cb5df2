/*
 * Tracks whether the menu is expanded, starting expanded, and raises OnChange on every set, even
 * if the value stays the same.
 */
using System;

namespace CYRODEX.UI.Components.Services
{
    public class MenuStateHandler
    {
        private bool isExpanded = true;

        public bool IsExpanded
        { private set { isExpanded = value; NotifyStateChanged(); } get { return isExpanded; } }

        public event Action? OnChange;

        private void NotifyStateChanged() => OnChange?.Invoke();

        public void ExpandMenu() => IsExpanded = true;

        public void CollapseMenu() => IsExpanded = false;

        public void ToggleMenu() => IsExpanded = !IsExpanded;
    }
}
