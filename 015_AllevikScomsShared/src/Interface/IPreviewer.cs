/*
 * Opens a previewer for a source and a title and raises OnPreviewerStateChanged, whose arguments
 * follow OpenPreviewer's after a leading bool.
 */
using System.Runtime.ExceptionServices;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IPreviewer
    {
        void OpenPreviewer(string source, string title, OnCloseCallback? onCloseCallback = null, bool isImage = false);
        event Action<bool, string, string, OnCloseCallback?, bool> OnPreviewerStateChanged;
        public delegate void OnCloseCallback();
    }
}
