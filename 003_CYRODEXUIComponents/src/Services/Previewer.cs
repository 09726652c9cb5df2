/*
 * Passes preview requests to whichever component subscribes to OnPreviewerStateChanged. Nothing is
 * stored, so a request made with no subscriber is lost.
 */
using CYRODEX.UI.Components.Interface;
using System;

namespace CYRODEX.UI.Components.Services
{
    public class Previewer : IPreviewer
    {
        public event Action<bool, string, string, string, bool, string, IPreviewer.OnCloseCallback>? OnPreviewerStateChanged;
        
        public void OpenPreviewer(string source, string title, string themeColor = "", bool showHeaderIcon = false, string headerIconUrl = "", IPreviewer.OnCloseCallback? onCloseCallback = null)
        {
            // The leading true marks the previewer as opening; the other arguments follow the
            // event's parameter order.
            OnPreviewerStateChanged?.Invoke(true, source, title, themeColor, showHeaderIcon, headerIconUrl, onCloseCallback);
        }
    }
}
