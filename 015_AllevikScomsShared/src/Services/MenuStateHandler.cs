namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// MenuStateHandler class that manages the state of the menu.
    /// </summary>
    public class MenuStateHandler
    {
        /// <summary>
        /// The menu starts expanded.
        /// </summary>
        bool isExpanded = true;

        /// <summary>
        /// Indicates whether the menu is expanded or not.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            // Every set raises OnChange, even when the value does not change. For example,
            // ExpandMenu on an already expanded menu still notifies.
            private set
            {
                isExpanded = value;
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Event that is triggered when the state changes.
        /// </summary>
        public event Action? OnChange;

        /// <summary>
        /// Notifies all subscribers that the state has changed.
        /// </summary>
        private void NotifyStateChanged() => OnChange?.Invoke();

        /// <summary>
        /// Expands the menu.
        /// </summary>
        public void ExpandMenu() => IsExpanded = true;

        /// <summary>
        /// Collapses the menu.
        /// </summary>
        public void CollapseMenu() => IsExpanded = false;

        /// <summary>
        /// Toggles the menu between expanded and collapsed states.
        /// </summary>
        public void ToggleMenu() => IsExpanded = !IsExpanded;
    }
}
