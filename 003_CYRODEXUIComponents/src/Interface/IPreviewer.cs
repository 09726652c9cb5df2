namespace CYRODEX.UI.Components.Interface
{
    public interface IPreviewer
    {
        /// <summary>
        /// Nested in the interface, so outside code names it IPreviewer.OnCloseCallback.
        /// </summary>
        delegate void OnCloseCallback();
        /// <summary>
        /// After a leading bool, arguments follow OpenPreviewer's parameter order; they are
        /// unnamed, so handlers depend on position.
        /// </summary>
        event Action<bool, string, string, string, bool, string, OnCloseCallback> OnPreviewerStateChanged;

        /// <summary>
        /// Opens the previewer with the specified parameters.
        /// </summary>
        /// <param name="source">The source URL of the content to preview.</param>
        /// <param name="title">The title of the previewer window.</param>
        /// <param name="themeColor">The theme color of the previewer.</param>
        /// <param name="showHeaderIcon">Indicates whether to show the header icon.</param>
        /// <param name="headerIconUrl">The URL of the header icon.</param>
        /// <param name="onCloseCallback">Action to be executed when the previewer is closed.</param>
        void OpenPreviewer(string source, string title, string themeColor = "", bool showHeaderIcon = false,
            string headerIconUrl = "", OnCloseCallback onCloseCallback = null);
    };
}
