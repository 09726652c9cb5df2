/*
 * Shows a media picker: a ScomsDialog, built by hand in the render tree, holds an upload control
 * and a grid of clickable media tiles. Clicking a tile adds it to or removes it from
 * SelectedMedias, changing that list object in place. Uploads go straight to the parent through
 * OnFileUpload. Closing the dialog with a positive status sends the selection to OnInsertMedias,
 * then asks the parent to hide the dialog through VisibilityChanged and empties the selection.
 * While ShowSpinner is true, a spinner replaces both the upload control and the grid.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Storage;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.MediaLibrary;

public class ScomsMediaLibrary : ComponentBase
{
    [Parameter]
    public List<DtoForFilesWithMetadata> Medias { get; set; } = [];

    [Parameter]
    public List<DtoForFilesWithMetadata> SelectedMedias { get; set; } = [];

    [Parameter]
    public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

    [Parameter]
    public bool Visibility { get; set; }

    [Parameter]
    public EventCallback<bool> VisibilityChanged { get; set; }

    [Parameter]
    public EventCallback<InputFileChangeEventArgs> OnFileUpload { get; set; }

    [Parameter]
    public bool ShowSpinner { get; set; }

    [Parameter]
    public EventCallback<List<DtoForFilesWithMetadata>> OnInsertMedias { get; set; }

    [Parameter]
    public string? Accept { get; set; }

    [Parameter]
    public bool AppendMultipleFiles { get; set; }

    /// <summary>
    /// With no OnFileUpload handler bound, a chosen file is ignored, because this component stores
    /// nothing itself.
    /// </summary>
    private async Task UploadFileAsync(InputFileChangeEventArgs arg)
    {
        if (OnFileUpload.HasDelegate)
        {
            await OnFileUpload.InvokeAsync(arg);
        }
    }

    /// <summary>
    /// In single mode the list is cleared first, so Remove fails and the file is always added back.
    /// Clicking the selected A in single mode gives [] and then [A], so A stays selected. In
    /// multiple mode, [A, B] plus a click on A gives [B], and a click on C gives [A, B, C].
    /// </summary>
    private void OnMediaSelected(DtoForFilesWithMetadata file)
    {
        if (SelectionMode == SelectionMode.Single)
        {
            SelectedMedias.Clear();
        }

        if (!SelectedMedias.Remove(file))
        {
            SelectedMedias.Add(file);
        }
    }

    /// <summary>
    /// The insert callback fires only when the dialog reports true and a handler is bound; hiding
    /// and clearing happen on every close. The same list object is cleared after the callback
    /// returns, so a handler that needs the selection later must copy it.
    /// </summary>
    private async Task OnMediaLibrarySubmitAsync(bool status)
    {
        if (OnInsertMedias.HasDelegate & status)
        {
            await OnInsertMedias.InvokeAsync(SelectedMedias).ConfigureAwait(false);
        }

        await InvokeAsync(() => VisibilityChanged.InvokeAsync(false)).ConfigureAwait(false);
        SelectedMedias.Clear();
    }

    /// <summary>
    /// Path.GetExtension keeps the leading dot, so "a/b.png" is checked as ".png" against the
    /// configured image extensions.
    /// </summary>
    private static bool IsImage(string file)
    {
        return ScomsConfig.ImageExtensions.Contains(Path.GetExtension(file));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that Blazor diffs by position; each call site needs
        // its own number, which is why the child methods continue from 10 to 35.
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowDialog", Visibility);
        builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create<bool>(this, OnMediaLibrarySubmitAsync));
        builder.AddComponentParameter(3, "Width", "60vw");
        builder.AddComponentParameter(4, "PrimaryButtonText", "Insert");
        // The note shows the metadata value of the most recently added selection, or nothing when
        // the selection is empty.
        builder.AddComponentParameter(5, "Note", SelectedMedias.LastOrDefault()?.Metadata?.Value);
        builder.AddComponentParameter(6, "DisablePrimaryButton", SelectedMedias != null && !SelectedMedias.Any());
        builder.AddAttribute(7, "Title", (RenderFragment)(title => title.AddContent(8, "Media Library")));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderDialogContent);
        builder.CloseComponent();
        builder.AddMarkupContent(36, "\n\n");
        // This defines the active-media class that RenderMedia puts on selected tiles to draw
        // their border.
        builder.AddMarkupContent(37, "<style>\n    .active-media {\n        border: 2px solid #007bff;\n    }\n</style>");
    }

    private void RenderDialogContent(RenderTreeBuilder content)
    {
        // Returning early hides the upload control as well as the grid while work is in progress.
        if (ShowSpinner)
        {
            content.OpenComponent<ScomsSpinner>(10);
            content.CloseComponent();
            return;
        }

        content.OpenElement(11, "div");
        content.OpenComponent<ScomsFileUpload<IReadOnlyList<IBrowserFile>>>(12);
        content.AddComponentParameter(13, "UploadButtonText", "Browse");
        content.AddComponentParameter(14, "Accept", Accept);
        content.AddComponentParameter(15, "AppendMultipleFiles", AppendMultipleFiles);
        content.AddComponentParameter(16, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UploadFileAsync));
        content.CloseComponent();
        content.CloseElement();
        content.AddMarkupContent(17, "\n            ");

        content.OpenElement(18, "div");
        content.AddAttribute(19, "style", "height: 60vh; overflow-y: auto;");
        content.OpenElement(20, "div");
        content.AddAttribute(21, "class", "d-flex gap-2 flex-wrap mt-2");

        foreach (var file in Medias)
        {
            RenderMedia(content, file);
        }

        content.CloseElement();
        content.CloseElement();
    }

    private void RenderMedia(RenderTreeBuilder content, DtoForFilesWithMetadata file)
    {
        content.OpenElement(22, "div");
        content.AddAttribute(23, "style", "cursor: pointer;");
        // Contains uses the list's equality, so a tile is highlighted only if its DTO matches an
        // entry in SelectedMedias.
        content.AddAttribute(24, "class", SelectedMedias.Contains(file) ? "active-media" : "");
        content.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMediaSelected(file)));

        // Images are checked first through the configured list. The other comparisons are exact
        // and case-sensitive, so ".PDF" falls through to the generic file icon.
        var extension = Path.GetExtension(file.Url);
        if (IsImage(file.Url))
        {
            content.OpenElement(26, "img");
            content.AddAttribute(27, "title", file.Url);
            content.AddAttribute(28, "src", file.Url);
            content.AddAttribute(29, "alt");
            content.AddAttribute(30, "style", "width: 100px; height: 100px; object-position: center; object-fit: cover");
            content.CloseElement();
        }
        else if (extension == ".pdf")
        {
            content.AddMarkupContent(31, FileIconMarkup(" text-danger", "", "fa-file-pdf"));
        }
        else if (extension == ".docx" || extension == ".doc")
        {
            content.AddMarkupContent(32, FileIconMarkup(" text-info", "", "fa-file-word"));
        }
        else if (extension == ".pptx" || extension == ".ppt")
        {
            content.AddMarkupContent(33, FileIconMarkup("", "color: orangered; ", "fa-file-powerpoint"));
        }
        else if (extension == ".xlsx" || extension == ".xls" || extension == ".csv")
        {
            content.AddMarkupContent(34, FileIconMarkup(" text-success", "", "fa-file-excel"));
        }
        else
        {
            content.AddMarkupContent(35, FileIconMarkup("", "", "fa-file"));
        }

        content.CloseElement();
    }

    private static string FileIconMarkup(string extraClass, string extraStyle, string icon)
    {
        // extraClass is joined straight onto "align-items-center", so it must start with a space,
        // as in " text-danger". extraStyle must end with "; " because "width" follows it directly.
        return $"<div class=\"d-flex justify-content-center align-items-center{extraClass}\" style=\"{extraStyle}width: 100px; height: 100px; background-color: #f8f9fa;\"><i class=\"fa {icon}\" style=\"font-size: 2rem;\"></i></div>";
    }
}
