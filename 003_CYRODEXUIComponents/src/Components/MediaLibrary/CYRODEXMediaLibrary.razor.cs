/*
 * Holds the media picker's selection state and hands uploads and the final choice back to the
 * parent through callbacks. Clicks toggle files in SelectedMedias, and submitting or cancelling
 * the dialog passes that list on, closes the library and empties the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.UI.Components.Components.Dialog;
using CYRODEX.UI.Components.Components.Spinner;
using CYRODEX.UI.Components.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Components.MediaLibrary
{
    public partial class CYRODEXMediaLibrary : ComponentBase
    {
        [Parameter]
        public bool Visibility { get; set; } = false;

        [Parameter]
        public EventCallback<bool> VisibilityChanged { get; set; }

        [Parameter]
        public EventCallback<InputFileChangeEventArgs> OnFileUpload { get; set; }

        [Parameter]
        public List<string>? Medias { get; set; } = [];

        [Parameter]
        public bool ShowSpinner { get; set; } = false;

        [Parameter]
        public EventCallback<List<string>> OnInsertMedias { get; set; }

        [Parameter]
        public string? Accept { get; set; }

        [Parameter]
        public string? ThemeColor { get; set; }

        [Parameter]
        public bool AppendMultipleFiles { get; set; } = true;

        [Parameter]
        public List<string>? SelectedMedias { get; set; } = [];

        [Parameter]
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Multiple;

        public List<string> ImageExtensions { get; set; } = [".jpg", ".jpeg", ".png", ".gif",".webp"];

        private async Task UploadFileAsync(InputFileChangeEventArgs arg)
        {
            if (OnFileUpload.HasDelegate)
            {
                await OnFileUpload.InvokeAsync(arg);
            }
        }

        /// <summary>
        /// In Single mode the list is cleared first, so Remove then fails and the clicked file
        /// becomes the only entry, even if it was already selected; in Multiple mode a second click
        /// on a file removes it.
        /// </summary>
        private void OnMediaSelected(string file)
        {
            if (SelectionMode == SelectionMode.Single)
            {
                SelectedMedias!.Clear();
            }

            if (!SelectedMedias!.Remove(file))
            {
                SelectedMedias.Add(file);
            }
        }

        /// <summary>
        /// A false status still closes and clears, but it skips the insert callback; the callback
        /// gets this same list instance, which is cleared right after it returns.
        /// </summary>
        private async Task OnMediaLibrarySubmitAsync(bool status)
        {
            if (OnInsertMedias.HasDelegate && status)
            {
                await OnInsertMedias.InvokeAsync(SelectedMedias).ConfigureAwait(false);
            }
            await VisibilityChanged.InvokeAsync(false).ConfigureAwait(false);
            SelectedMedias!.Clear();
        }

        /// <summary>
        /// GetExtension keeps the dot, so "photo.png" gives ".png", and List.Contains compares
        /// exactly, so ".PNG" is not matched.
        /// </summary>
        private bool IsImage(string file)
        {
            var extension = System.IO.Path.GetExtension(file);
            return ImageExtensions.Contains(extension);
        }
    }
}
