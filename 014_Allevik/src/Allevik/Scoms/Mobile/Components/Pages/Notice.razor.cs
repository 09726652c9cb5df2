/*
 * Shows notices to a signed-in user and lets them preview and save a notice PDF.
 * NoticeViewComponent hands a URL to PdfExportAsync, which stores it and opens a ScomsDialog
 * holding a ScomsPdfPreviewer for that URL. When the dialog closes, OnPdfExportSubmitAsync either
 * just hides it or, on Download, fetches the PDF over HTTP and saves it through the MAUI file
 * saver, reporting the result with toasts.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Utilities.Components.Notices;

namespace Allevik.Scoms.Mobile.Components.Pages
{
    [Authorize]
    [Route("/notice")]

    public class Notice : ComponentBase
    {
        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Inject]
        public SetTitleState TitleState { get; set; } = default!;

        #region Properties
        /// <summary>
        /// Read by BuildRenderTree to show or hide the previewer dialog; PdfExportAsync sets it and
        /// OnPdfExportSubmitAsync clears it on each of its paths.
        /// </summary>
        public bool ShowPdfPreviewerDialog { get; set;} = false;

        /// <summary>
        /// Read both by the previewer and by the download request, so the download always uses the
        /// last URL passed to PdfExportAsync.
        /// </summary>
        public string PdfUrl { get; set; }

        #endregion

        protected override void OnInitialized()
        {
            this.TitleState.SetTitle("Notice");
        }

        private async Task PdfExportAsync(string pdfUrl)
        {
            try
            {
                // The URL is stored before the dialog flag so the render that opens the dialog
                // already hands it to the previewer.
                this.PdfUrl = pdfUrl;
                this.ShowPdfPreviewerDialog = true;
                // Awaits in this class use ConfigureAwait(false), so re-renders go back through
                // InvokeAsync rather than a direct StateHasChanged call.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }catch(Exception e)
            {
                this.ToastService.ShowError(e.Message, true);
            }
        }

        private async Task OnPdfExportSubmitAsync(bool status)
        {
            // A false status closes the dialog without downloading; this path returns before the
            // try, so it hides the dialog itself.
            if (!status)
            {
                ShowPdfPreviewerDialog = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                return;
            }

            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(PdfUrl).ConfigureAwait(false);

                // A non-success status shows no toast; the finally block still closes the dialog.
                if (response.IsSuccessStatusCode)
                {
                    byte[] pdf = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    MemoryStream stream = new MemoryStream(pdf);
                    // The suggested file name is always export.pdf, whatever the URL.
                    var result = await CommunityToolkit.Maui.Storage.FileSaver.Default.SaveAsync("export.pdf", stream, new CancellationToken()).ConfigureAwait(false);

                    if (result.IsSuccessful)
                    {
                        this.ToastService.ShowSuccess("PDF downloaded successfully.");
                    }
                    else
                    {
                        this.ToastService.ShowError("Failed to download.", true);
                    }
                }

            }catch (Exception e)
            {
                this.ToastService.ShowError(e.Message, true);
            }
            finally
            {
                // Runs after success, failure or an exception, so the dialog does not stay open
                // after a Download click.
                ShowPdfPreviewerDialog = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Notice - Allevik Quabetec")));
            builder.CloseComponent();

            builder.OpenComponent<NoticeViewComponent>(3);
            builder.AddComponentParameter(4, "OnPdfExport", (Func<string, Task>)PdfExportAsync);
            builder.AddComponentParameter(5, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
            builder.CloseComponent();

            builder.OpenComponent<ScomsDialog>(6);
            builder.AddComponentParameter(7, "ShowDialog", ShowPdfPreviewerDialog);
            builder.AddComponentParameter(8, "Width", "500px");
            builder.AddComponentParameter(9, "PrimaryButtonText", "Download");
            builder.AddComponentParameter(10, "OnClose", EventCallback.Factory.Create<bool>(this, OnPdfExportSubmitAsync));
            builder.AddAttribute(11, "Title", (RenderFragment)(title => title.AddContent(12, "Pdf Previewer")));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ScomsPdfPreviewer>(14);
                content.AddComponentParameter(15, "PdfUrl", PdfUrl);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
