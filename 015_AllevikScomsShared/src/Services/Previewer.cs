/*
 * Turns a preview request into an event that subscribers handle, passing the source, title, close
 * callback and image flag with an open flag of true.
 */
namespace Allevik.Scoms.Shared.Services
{
    using Allevik.Scoms.Shared.Interface;
    using System;

    public class Previewer : IPreviewer
    {
        public event Action<bool, string, string, IPreviewer.OnCloseCallback, bool> OnPreviewerStateChanged;

        public void OpenPreviewer(string source, string title, IPreviewer.OnCloseCallback onCloseCallback = null, bool isImage = false)
        {
            // With no subscribers, nothing happens.
            OnPreviewerStateChanged?.Invoke(true, source, title, onCloseCallback, isImage);
        }
    }
}
