/*
 * Exposes browser behaviour to .NET code by forwarding each call to a named JavaScript function
 * through the injected IJSRuntime. Every method passes its arguments positionally and awaits with
 * ConfigureAwait(false), so the continuation need not resume on the caller's context. The called
 * functions must exist on the page, or the awaited task fails with a JSException.
 */
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Services;

public class JsInteropService(IJSRuntime jsRuntime)
{
    public async Task RedirectToNewTab(string url) => await jsRuntime.InvokeVoidAsync("redirectToNewTab", url).ConfigureAwait(false);

    public async Task DownloadFile(string fileName, string url)
        => await jsRuntime.InvokeVoidAsync("window.triggerFileDownload", fileName, url).ConfigureAwait(false);

    public async Task DownloadBulkFromUrls(List<string> urls, string folderName)
        => await jsRuntime.InvokeVoidAsync("downloadBulkFromUrls", urls, folderName).ConfigureAwait(false);

    /// <summary>
    /// The JavaScript return value is converted from JSON to int, so it must be an integral number
    /// or the await throws.
    /// </summary>
    public async Task<int> GetDynamicPageSize()
        => await jsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

    public async Task<int> GetScreenWidthAsync()
        => await jsRuntime.InvokeAsync<int>("getScreenWidth").ConfigureAwait(false);

    public async Task PrintSection(string id)
        => await jsRuntime.InvokeVoidAsync("printSection", id).ConfigureAwait(false);

    public async Task<string> HtmlToPdf(string id)
        => await jsRuntime.InvokeAsync<string>("htmlToPdf", id).ConfigureAwait(false);

    /// <summary>
    /// returnBase64 is sent even when left at its false default, so the script always receives both
    /// arguments.
    /// </summary>
    public async Task<string> HtmlStringToPdf(string htmlContent, bool returnBase64 = false)
        => await jsRuntime.InvokeAsync<string>("htmlStringToPdf", htmlContent, returnBase64).ConfigureAwait(false);

    public async Task<string> ImageUrlToBase64Async(string imageUrl)
        => await jsRuntime.InvokeAsync<string>("convertImageToBase64", imageUrl).ConfigureAwait(false);

    public async Task<string> ImagesToPdf(List<string> imageUrls, double imgWidth, double imgHeight, int noOfImagesInRow = 1)
        => await jsRuntime.InvokeAsync<string>("imagesToPdf", imageUrls, imgWidth, imgHeight, noOfImagesInRow).ConfigureAwait(false);

    public async Task ScrollToBottomAsync(string id)
        => await jsRuntime.InvokeVoidAsync("scrollToBottom", id).ConfigureAwait(false);

    public async Task PrintFromUrlAsync(string url)
        => await jsRuntime.InvokeVoidAsync("printFromUrl", url).ConfigureAwait(false);

    /// <summary>
    /// Calls the browser's built-in history.back, moving one entry back in session history without
    /// any page script.
    /// </summary>
    public async Task GoBackAsync()
        => await jsRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
}
