/*
 * Holds a single page title; SetTitle writes through the private setter, which raises OnChange on
 * every call, even when the title is unchanged.
 */
namespace Allevik.Scoms.Mobile.State;

public class SetTitleState
{
    #region ViewProps

    private string _title = string.Empty;

    public string Title { get => _title; private set { _title = value; NotifyStateChanged(); } }

    #endregion ViewProps

    #region PublicEvents

    public event Action OnChange;

    #endregion PublicEvents

    #region PrivateMethods

    private void NotifyStateChanged() => OnChange?.Invoke();

    #endregion PrivateMethods

    #region PublicMethods

    public void SetTitle(string title) => Title = title;

    public string GetTitle() => Title;

    #endregion PublicMethods
}
