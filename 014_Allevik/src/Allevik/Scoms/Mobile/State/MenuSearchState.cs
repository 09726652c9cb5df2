/*
 * Keeps one search string per menu type and raises OnChange after every set, so subscribers reread
 * their values; unset menu types read back as an empty string.
 */
using Allevik.Scoms.Mobile.Enum;

namespace Allevik.Scoms.Mobile.State;

public class MenuSearchState
{
    public event Action? OnChange;
    private readonly Dictionary<MenuType, string> _searchValues = new();

    public void SetSearchState(string searchValue, MenuType menuType)
    {
        // This replaces any earlier value and notifies even when it is unchanged.
        _searchValues[menuType] = searchValue;
        NotifyStateChanged();
    }

    public string GetSearchValue(MenuType menuType)
    {
        if (!_searchValues.TryGetValue(menuType, out var value))
            return string.Empty;
        return value;
    }

    #region PrivateMethods

    private void NotifyStateChanged() => OnChange?.Invoke();

    #endregion PrivateMethods
}
