/*
 * Renders the upload component with AppendMultipleFiles on and checks that a single pick of eleven
 * files reaches FilesChanged in full.
 */
using Bunit;
using CYRODEX.UI.Components.Components.FileUpload;
using CYRODEX.UI.Components.Extensions;
using Microsoft.AspNetCore.Components.Forms;

namespace Allevik.Scoms.Tests;

public class FileUploadTests : BunitContext
{
    public FileUploadTests()
    {
        Services.AddNEAPESUI();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void ElevenPickedFilesAllReachTheHost()
    {
        IReadOnlyList<IBrowserFile> picked = null;
        var upload = Render<CYRODEXFileUpload<IReadOnlyList<IBrowserFile>>>(p => p
            .Add(x => x.AppendMultipleFiles, true)
            .Add(x => x.FilesChanged, files => picked = files));

        // Eleven small text files go up in one UploadFiles call. If FilesChanged never runs,
        // picked?.Count is null, so that case fails the Equal instead of throwing.
        upload.FindComponent<InputFile>().UploadFiles(
            Enumerable.Range(1, 11).Select(i => InputFileContent.CreateFromText("notes", $"page{i}.txt")).ToArray());

        Assert.Equal(11, picked?.Count);
    }
}
