/*
 * Holds a loading flag and raises OnChange each time the flag is set, even to its current value,
 * so subscribed components can re-render.
 */
namespace Allevik.Scoms.Shared.Services
{
    public class MenuLoadingState
    {
        private bool _isLoading = false;

        public bool IsLoading
        {
            get => _isLoading;
            // Private, so the flag only changes through SetLoadingTrue and SetLoadingFalse.
            private set
            {
                _isLoading = value;
                NotifyStateChanged();
            }
        }

        public event Action? OnChange; // notify Blazor about UI change

        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        private void NotifyStateChanged() => OnChange?.Invoke();

        public void SetLoadingFalse()
        {
            this.IsLoading = false;
        }

        public void SetLoadingTrue()
        {
            this.IsLoading = true;
        }
    }
}
