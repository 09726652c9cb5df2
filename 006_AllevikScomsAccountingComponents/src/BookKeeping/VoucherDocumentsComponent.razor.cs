/*
 * Shows and adds the files attached to one voucher. On start it loads the stored voucher files and
 * keeps those whose metadata value equals MasterId, and after each successful upload it reloads
 * that list. Uploads are tagged with the same request type and MasterId text, which is what makes
 * them appear in the filtered list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Storage;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Accounting.Components.BookKeeping;

/// <summary>
/// Evidence documents of one voucher: lists the files stored for it and uploads new ones.
/// </summary>
public partial class VoucherDocumentsComponent : ComponentBase
{
    [Inject] public IStorageClient StorageClient { get; set; } = default!;
    [Inject] public IFileUploadService FileUploadService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;

    [Parameter] public int MasterId { get; set; }
    [Parameter] public string? DocumentsDialogTitle { get; set; }
    [Parameter] public EventCallback<bool> OnClose { get; set; }

    public List<DtoForFilesWithMetadata> Documents { get; set; } = [];
    public bool ShowSpinner { get; set; }

    protected override async Task OnInitializedAsync() => await GetDocumentsAsync().ConfigureAwait(false);

    private async Task GetDocumentsAsync()
    {
        try
        {
            ShowSpinner = true;
            var files = await StorageClient.FetchFileWithMetaDataAsync(FileRequestFor.Vouchers.ToString()).ConfigureAwait(false);
            // Matching is on exact text: for MasterId 42, a file tagged "42" is kept and one
            // tagged "420" is not; a null result leaves an empty list, and files with no metadata
            // are dropped.
            Documents = files?.Where(x => x.Metadata?.Value == MasterId.ToString()).ToList() ?? [];
        }
        catch (HttpRequestException ex)
        {
            // Only HTTP failures become a toast here; any other exception leaves this method, and
            // the finally block still clears the spinner.
            HandleException.HttpRequestException(ex, ToastService);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task OnFileSelectedAsync(InputFileChangeEventArgs e)
    {
        try
        {
            var response = await FileUploadService.UploadAsync(e, new DtoForFileUpload
            {
                RequestFor = FileRequestFor.Vouchers,
                Value = MasterId.ToString(),
                OfficeId = ScomsConfig.VOfficeId,
                CreatedDateTime = DateTime.UtcNow
            }).ConfigureAwait(false);
            // A null response counts as a failure and is shown with the fallback text when there
            // is no message.
            if (response?.IsSuccess != true)
            {
                ToastService.ShowError(response?.Message ?? "Upload failed.", true);
                return;
            }
            ToastService.ShowSuccess("Document uploaded successfully");
            await GetDocumentsAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
    }
}
