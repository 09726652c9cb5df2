/*
 * Keeps the admin console's active tab id both in the in-memory property and under the
 * local-storage key "ActiveTabId". Set and clear update both copies. GetActiveTabAsync reads only
 * from storage, while IsActiveTab checks only the in-memory copy, so the two can disagree until
 * SetActiveTabAsync runs on this instance.
 */
using Blazored.LocalStorage;

namespace Allevik.Scoms.Shared.Services
{
    public class AdminConsoleTabStateHandler
    {
        private readonly ILocalStorageService localStorage;

        public AdminConsoleTabStateHandler(ILocalStorageService localStorage) => this.localStorage = localStorage;


        /// <summary>
        /// Fires when state changed
        /// </summary>
        public event Action OnChange;

        /// <summary>
        /// Notifies observer of state changes
        /// </summary>
        private void NotifyStateChanged()
        {
            OnChange?.Invoke();
        }

        private string ActiveTabId { get; set; }

        public async Task SetActiveTabAsync(string tabId)
        {
            ActiveTabId = tabId;
            await localStorage.SetItemAsync("ActiveTabId", tabId);
        }

         public async Task<string> GetActiveTabAsync()
        {
            var tabId = await localStorage.GetItemAsync<string>("ActiveTabId").ConfigureAwait(false);
            // A missing or null stored value comes back as an empty string, never null.
            return tabId ?? string.Empty;
        }

        public async Task ClearActiveTabAsync()
        {
            ActiveTabId = null;
            await localStorage.RemoveItemAsync("ActiveTabId");
        }

        public bool IsActiveTab(string tabId)
        {
            // Uses an ordinal string comparison. After construction or a clear, the field is null,
            // so IsActiveTab(null) is true and IsActiveTab("") is false.
            return ActiveTabId == tabId;
        }
    }
}
