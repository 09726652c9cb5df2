/*
 * Renders the mobile home screen. It shows a coloured header band, a greeting with the user's
 * first name, an optional banner carousel, today's calendar event, student cards for some user
 * types, the latest notices and a PDF preview dialog. OnInitializedAsync reads the saved
 * organisation info and loads banners and today's event in parallel. Meanwhile ShowSpinner makes
 * BuildRenderTree draw skeleton placeholders instead. A notice's PDF export sets PdfUrl and opens
 * the dialog, and closing the dialog with a true status downloads that URL and passes the bytes to
 * the device file saver.
 */
using System.Net;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Mobile.Shared;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Utilities.Components.Notices;

namespace Allevik.Scoms.Mobile.Components.Component;

public class HomeComponent : ComponentBase
{
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public ICalenderClient CalenderClient { get; set; }
    [Inject] public IStorageClient StorageClient { get; set; }

    /// <summary>
    /// Banner file list for the carousel. It starts empty so the Any() check in BuildRenderTree has
    /// a list before loading finishes.
    /// </summary>
    private List<string> Images { get; set; } = [];
    /// <summary>
    /// Organisation login data read from local storage under "orgnInfo". It supplies the greeting
    /// name and the UseSlider flag that gates the carousel.
    /// </summary>
    DtosForOrgnAuthResponse? AuthResponse { get; set; }
    /// <summary>
    /// While true, BuildRenderTree draws only the header band and skeletons, then returns early.
    /// </summary>
    private bool ShowSpinner { get; set; }
    /// <summary>
    /// Null when the calendar returns 404 for today or loading failed, and the event alert is then
    /// left out.
    /// </summary>
    private DtoForOfficeCalender? TodayEvents { get; set; } = default!;
    private bool ShowPdfPreviewerDialog { get; set; }
    private string PdfUrl { get; set; }

    /// <summary>
    /// Loads the home data in at most two passes. The first HttpRequestException from any awaited
    /// call sets retry and runs the whole body again, and a second one goes to
    /// HandleException.HttpRequestException and stops the loop. Any other exception shows its
    /// message as a toast without retrying.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);

                // Banner files and today's event are started together so the two requests overlap.
                var imagesTask = Task.Run(async () => await StorageClient.FetchFilesAsync("Banner"));

                var todayEventsTask = Task.Run(async () =>
                {
                    try
                    {
                        // The key is today's local date converted to the Nepali calendar, in its
                        // string form.
                        return await CalenderClient.TodayEventAsync(DateTime.Now.ToNepaliDate().ToString())
                            .ConfigureAwait(false);
                    }
                    catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 from the calendar means no event today, so it becomes null instead
                        // of failing the load and triggering the retry.
                        return null;
                    }
                });

                // Once WhenAll completes, the Result reads below do not block. If either task
                // faulted, WhenAll rethrows and the catch blocks run instead.
                await Task.WhenAll(imagesTask, todayEventsTask).ConfigureAwait(false);

                Images = imagesTask.Result;
                TodayEvents = todayEventsTask.Result;
            }
            catch (HttpRequestException responseEx)
            {
                if (hasUnauthorizedRetry == true)
                {
                    HandleException.HttpRequestException(responseEx, ToastService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Reset on every pass, including one that requests a retry, and the next pass sets
                // it again at the top.
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Picks the greeting from the local hour: 0–11 morning, 12–15 afternoon, 16–23 evening. For
    /// example, 15:59 gives Good Afternoon and 16:00 gives Good Evening.
    /// </summary>
    private static string GetGreetingMessage()
    {
        var now = DateTime.Now;

        return now.Hour switch
        {
            >= 0 and < 12 => "Good Morning",
            >= 12 and < 16 => "Good Afternoon",
            _ => "Good Evening"
        };
    }

    /// <summary>
    /// Passed to NoticeViewComponent as OnPdfExport. It remembers the chosen PDF URL, opens the
    /// preview dialog and schedules a re-render through InvokeAsync on the component's dispatcher.
    /// </summary>
    private async Task PdfExportAsync(string pdfUrl)
    {
        try
        {
            PdfUrl = pdfUrl;

            ShowPdfPreviewerDialog = true;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Handles the dialog's OnClose: false just closes it, while true downloads PdfUrl and saves it
    /// through the MAUI file saver as export.pdf, with a toast for the result. A non-success HTTP
    /// status saves nothing and shows no toast. On every true path the finally block closes the
    /// dialog.
    /// </summary>
    private async Task OnPdfExportSubmitAsync(bool status)
    {
        if (status == false)
        {
            ShowPdfPreviewerDialog = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            return;
        }

        try
        {
            {
                using (var http = new HttpClient())
                {
                    var response = await http.GetAsync(PdfUrl).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                        // Create a MemoryStream from the downloaded bytes
                        var stream = new MemoryStream(responseBytes);

                        var fileSaverResult =
                            await CommunityToolkit.Maui.Storage.FileSaver.Default
                                .SaveAsync("export.pdf", stream, CancellationToken.None).ConfigureAwait(false);
                        if (fileSaverResult.IsSuccessful)
                        {
                            ToastService.ShowSuccess("PDF downloaded successfully.");
                        }
                        else
                        {
                            ToastService.ShowError("Failed to download.");
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowPdfPreviewerDialog = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor's diff can match frames between renders.
    /// The spinner branch uses 2–24 and returns, and the full layout continues from 25.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style",
            "\n     position: absolute;\n     width: 100%;\n     height: 130px;\n     background: " +
            ScomsConfig.ColorPalette?.Primary +
            ";\n     top: 40px;\n     left: 0;\n     border-radius: 0% 0% 45% 45%;");
        builder.CloseElement();

        if (ShowSpinner)
        {
            builder.OpenElement(2, "div");
            builder.OpenComponent<ScomsSkeleton>(3);
            builder.AddComponentParameter(4, "Height", "200px");
            builder.CloseComponent();
            builder.CloseElement();
            // Each AddSkeleton call takes five sequence numbers, from sequence−1 to sequence+3, so
            // starting at 6, 11, 16 and 21 covers 5–24 without overlap.
            AddSkeleton(builder, 6, "mt-2", "80px");
            AddSkeleton(builder, 11, "mt-2", "160px");
            AddSkeleton(builder, 16, "mt-1", "160px");
            AddSkeleton(builder, 21, "mt-1", "160px");
            return;
        }

        builder.OpenElement(25, "h4");
        builder.AddAttribute(26, "style",
            "\n     font-family: 'Montserrat', sans-serif;\n     font-size: 30px;\n     color: white;\n     font-weight: bold;\n     position: relative;\n     padding-bottom: 10px;");
        builder.AddContent(27, GetGreetingMessage());
        builder.AddContent(28, " ");
        builder.AddContent(29, AuthResponse?.FirstName);
        builder.AddMarkupContent(30, ",\n    ");
        builder.CloseElement();

        // The carousel appears only when the organisation profile enables the slider and at least
        // one banner file was loaded.
        if (AuthResponse?.TenantOfficesProfile?.UseSlider == true && Images?.Any() == true)
        {
            builder.OpenComponent<CarouselComponent>(31);
            builder.AddComponentParameter(32, "Images", Images);
            builder.CloseComponent();
        }

        if (TodayEvents != null)
        {
            // Only an explicit true counts as closed, which switches the alert to alert-danger and
            // adds the Office Close marker.
            var isClosed = TodayEvents.IsClosed == true;

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class",
                "d-flex justify-content-between align-items-center alert " +
                (isClosed ? "alert-danger" : "alert-primary"));
            builder.AddAttribute(35, "role", "alert");
            builder.OpenElement(36, "div");
            builder.AddContent(37, TodayEvents.EventName);
            builder.AddMarkupContent(38, " <br>\n                ");
            builder.OpenElement(39, "span");
            builder.AddAttribute(40, "style", "color:black; font-size:small");
            builder.AddContent(41, TodayEvents.DateVS);
            builder.CloseElement();
            if (isClosed)
            {
                builder.AddMarkupContent(42,
                    "<span style=\"color:darkred; font-size:small\"> | Office Close</span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n            ");
            builder.AddMarkupContent(44, "<div><i class=\"bi bi-bell-fill\"></i></div>");
            builder.CloseElement();
        }

        if (ScomsMobileConfig.MobileUserType is MobileUserType.Student or MobileUserType.Parent)
        {
            builder.OpenComponent<StudentCardsComponent>(45);
            builder.CloseComponent();
        }

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "style", "margin-top: 15px; position: relative;");
        builder.AddAttribute(48, "id", "notice-container");
        builder.OpenComponent<NoticeViewComponent>(49);
        // The notice list is limited to five, and its PDF export hook feeds PdfExportAsync.
        builder.AddComponentParameter(50, "TotalNotices", 5);
        builder.AddComponentParameter(51, "OnPdfExport", new Func<string, Task>(PdfExportAsync));
        builder.AddComponentParameter(52, "ShowHeader", true);
        builder.CloseComponent();
        builder.CloseElement();

        // These fragments render through their own builders, so their sequence numbers 60, 62 and
        // 63 are separate from those of the outer tree.
        RenderFragment title = titleBuilder => titleBuilder.AddContent(60, "Pdf Previewer");
        RenderFragment childContent = contentBuilder =>
        {
            contentBuilder.OpenComponent<ScomsPdfPreviewer>(62);
            contentBuilder.AddComponentParameter(63, "PdfUrl", PdfUrl);
            contentBuilder.CloseComponent();
        };

        builder.OpenComponent<ScomsDialog>(53);
        builder.AddComponentParameter(54, "ShowDialog", ShowPdfPreviewerDialog);
        builder.AddComponentParameter(55, "ShowFooter", false);
        builder.AddComponentParameter(56, "Width", "500px");
        builder.AddComponentParameter(57, "PrimaryButtonText", "Download");
        // Closing the dialog reports a bool to OnPdfExportSubmitAsync, which decides between
        // closing and downloading.
        builder.AddComponentParameter(58, "OnClose", EventCallback.Factory.Create<bool>(this, OnPdfExportSubmitAsync));
        builder.AddAttribute(59, "Title", title);
        builder.AddAttribute(61, "ChildContent", childContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a whitespace markup node and a div with the given CSS class wrapping a ScomsSkeleton
    /// of the given height. Callers must leave five free sequence numbers around sequence.
    /// </summary>
    private static void AddSkeleton(RenderTreeBuilder builder, int sequence, string cssClass, string height)
    {
        builder.AddMarkupContent(sequence - 1, "\n    ");
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.OpenComponent<ScomsSkeleton>(sequence + 2);
        builder.AddComponentParameter(sequence + 3, "Height", height);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
