/*
 * Holds five layout flags: menu expanded, application menu, top navigation bar, left navigation
 * bar and footer. All five start true. Public Expand/Collapse, Display/Hide and Toggle methods
 * change a flag only through its private setter, and each setter raises OnChange, so subscribers
 * learn of every change without polling.
 */
namespace Allevik.Scoms.Shared.Services
{
    public class DynamicLayoutStateHandler
    {
        /// <summary>
        /// Because every flag starts true, the full layout shows until some caller hides or
        /// collapses a part.
        /// </summary>
        private bool _isMenuExpanded = true;
        private bool _showApplicationMenu = true;
        private bool _showNavigationBar = true;
        private bool _showFooter = true;
        private bool _showLeftNavigationBar = true;
        /// <summary>
        /// The setter raises OnChange even when the new value equals the old one, so calling
        /// CollapseMenu twice notifies subscribers twice.
        /// </summary>
        public bool IsMenuExpanded
        {
            get => _isMenuExpanded;
            private set
            {
                _isMenuExpanded = value;
                NotifyStateChanged();
            }
        }
        public bool ShowApplicationMenu
        {
            get => _showApplicationMenu;
            private set
            {
                _showApplicationMenu = value;
                NotifyStateChanged();
            }
        }
        public bool ShowNavigationBar
        {
            get => _showNavigationBar;
            private set
            {
                _showNavigationBar = value;
                NotifyStateChanged();
            }
        }

        public bool ShowLeftNavigationBar
        {
            get => _showLeftNavigationBar;
            private set
            {
                _showLeftNavigationBar = value;
                NotifyStateChanged();
            }
        }

        public bool ShowFooter
        {
            get => _showFooter;
            private set
            {
                _showFooter = value;
                NotifyStateChanged();
            }
        }
        /// <summary>
        /// Fires when state changed
        /// </summary>
        public event Action OnChange;

        /// <summary>
        /// Notifies observer of state changes
        /// </summary>
        private void NotifyStateChanged()
        {
            // Handlers run synchronously inside the calling Display, Hide or Toggle method. With
            // no subscribers, the flag still changes and nothing else happens.
            OnChange?.Invoke();
        }

        public void ExpandMenu()
        {
            IsMenuExpanded = true;
        }

        public void CollapseMenu()
        {
            IsMenuExpanded = false;
        }

        public void ToggleMenu()
        {
            // The toggle reads the current value through the getter and writes its negation. For
            // example, true becomes false, then raises OnChange once.
            IsMenuExpanded = !IsMenuExpanded;
        }
        public void DisplayApplicationMenu()
        {
            ShowApplicationMenu = true;
        }

        public void HideApplicationMenu()
        {
            ShowApplicationMenu = false;
        }

        public void ToggleApplicationMenu()
        {
            // This follows the same read-negate-set pattern, so each call flips the application
            // menu and notifies once.
            ShowApplicationMenu = !ShowApplicationMenu;
        }
        public void DisplayNavigationBar()
        {
            ShowNavigationBar = true;
        }

        public void HideNavigationBar()
        {
            ShowNavigationBar = false;
        }

        public void ToggleNavigationBar()
        {
            ShowNavigationBar = !ShowNavigationBar;
        }
        public void DisplayFooter()
        {
            ShowFooter = true;
        }

        public void HideFooter()
        {
            ShowFooter = false;
        }

        public void ToggleFooter()
        {
            // When the footer flag is true, it becomes false, and the next call restores it to
            // true.
            ShowFooter = !ShowFooter;
        }
        public void DisplayLeftNavigationBar()
        {
            ShowLeftNavigationBar = true;
        }

        public void HideLeftNavigationBar()
        {
            ShowLeftNavigationBar = false;
        }

        public void ToggleLeftNavigationBar()
        {
            // This flips the left navigation bar independently of ShowNavigationBar. The two bars
            // never affect each other's flag.
            ShowLeftNavigationBar = !ShowLeftNavigationBar;
        }
    }
}
