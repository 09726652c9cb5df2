/*
 * Loads notices once when the component starts and shows them as a list of cards. It keeps only
 * published notices, then picks those whose audience matches the signed-in user's roles, and
 * optionally keeps just the first few. Each card shows the title, how long ago it was created, the
 * HTML body and one attachment. A PDF attachment opens a preview on desktop or is exported or
 * downloaded on mobile; an image attachment opens a dialog. Image clicks and the dialog, which is
 * always rendered, share the ImageForPreview and ShowImagePreviewDialog state.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Validation;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
namespace Allevik.Scoms.Utilities.Components.Notices;

public class NoticeViewComponent : ComponentBase
{
    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    public AuthenticationStateProvider AuthStateProvider { get; set; }

    [Inject]
    public IPreviewer Previewer { get; set; }

    [Inject]
    public IAuthService AuthService { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public INoticeService NoticeService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Parameter]
    public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;

    /// <summary>
    /// Receives the PDF URL and is used only on mobile when
    /// ScomsConfig.UseServerStorageInMobileForExport is true; when it is null, the PDF is
    /// downloaded in the browser through JavaScript instead.
    /// </summary>
    [Parameter]
    public Func<string, Task> OnPdfExport { get; set; }

    /// <summary>
    /// Applied after role filtering, so it limits only the notices this user may see, in the order
    /// the service returned them; null means no limit, and 0 leaves an empty list, so no cards are
    /// drawn.
    /// </summary>
    [Parameter]
    /// <summary>
    /// Total notice count to be displayed.
    /// </summary>
    public int? TotalNotices { get; set; }

    [Parameter]
    /// <summary>
    /// Show header 
    /// </summary>
    public bool ShowHeader { get; set; } = false;

    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    /// <summary>
    /// Starts as an empty list, so rendering before or after a failed load shows no cards instead
    /// of throwing.
    /// </summary>
    public List<DtoForNotice?>? Notices { get; set; } = new();

    public bool ShowSpinner { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Any render that happens while the awaits below are pending shows the spinner instead
            // of the list.
            ShowSpinner = true;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

            // Needs a global isMobileDevice JavaScript function on the page; the result decides
            // which PDF button each card gets.
            IsMobileDevice = await JsRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
            UserRoles = await AuthService.GetRolesFromClaimAsync(AuthStateProvider).ConfigureAwait(false);
            List<DtoForNotice?>? notices = await NoticeService.NoticesAsync("", "").ConfigureAwait(false);
            // The service result is filtered for IsPublished here on the client before any role
            // check.
            var publishedNotices = notices.Where(x => x.IsPublished).ToList();

            // Branch order matters: admins are tested first, so an admin who also holds other
            // roles sees every published notice. The combined employee-and-parent case must come
            // before the single-role cases. For example, roles ["Employee", "Parent"] see Orgn,
            // All, School, Employee and Parents notices, not just one role's set.
            if (UserRoles.Contains("Orgn Admin") || UserRoles.Contains("School Admin"))
            {
                this.Notices = publishedNotices;
            }
            else if ((UserRoles.Contains("General Employee") || UserRoles.Contains("Employee")) && (UserRoles.Contains("Parents") || UserRoles.Contains("Parent")))
            {
                this.Notices = publishedNotices.Where(x => x.Audience == CYRODEX.Shared.Enum.Audience.Orgn || x.Audience == CYRODEX.Shared.Enum.Audience.All || x.Audience == CYRODEX.Shared.Enum.Audience.School || x.Audience == CYRODEX.Shared.Enum.Audience.Employee || x.Audience == CYRODEX.Shared.Enum.Audience.Parents)
                    .ToList();
            }
            else if (UserRoles.Contains("General Employee") || UserRoles.Contains("Employee"))
            {
                this.Notices = publishedNotices.Where(x => x.Audience == CYRODEX.Shared.Enum.Audience.Orgn || x.Audience == CYRODEX.Shared.Enum.Audience.All || x.Audience == CYRODEX.Shared.Enum.Audience.Employee)
                    .ToList();
            }
            else if (UserRoles.Contains("Parents") || UserRoles.Contains("Parent"))
            {
                this.Notices = publishedNotices.Where(x => x.Audience == CYRODEX.Shared.Enum.Audience.School || x.Audience == CYRODEX.Shared.Enum.Audience.All || x.Audience == CYRODEX.Shared.Enum.Audience.Parents)
                    .ToList();
            }
            else
            {
                // Role names are compared exactly and are case-sensitive, so a user with none of
                // the listed names sees no notices.
                this.Notices = new List<DtoForNotice?>();
            }

            if (TotalNotices.HasValue)
            {
                // For example, TotalNotices = 3 with 10 matching notices keeps the first 3.
                this.Notices = this.Notices.Take(TotalNotices.Value).ToList();
            }

        }
        catch (HttpRequestException ex)
        {
            // Failed HTTP calls go to the shared helper, which reports them through the toast
            // service. Other exceptions show their message as an error toast. In both cases
            // Notices keeps whatever it held before the failure.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on success and failure alike, so the spinner never stays up once loading ends.
            ShowSpinner = false;
        }


    }
    /// <summary>
    /// Filled once during initialization and read only by the audience filter.
    /// </summary>
    public List<string> UserRoles { get; set; } = new List<string>();

    public string? ImageForPreview { get; set; }
    public bool ShowImagePreviewDialog { get; set; } = false;
    public bool IsMobileDevice { get; set; } = false;

    /// <summary>
    /// Stores the URL before raising the flag, so the dialog's img already has its source when the
    /// event callback triggers a re-render.
    /// </summary>
    private void OpenImageForPreview(string imageUrl)
    {
        ImageForPreview = imageUrl;
        ShowImagePreviewDialog = true;
    }

    private async Task DownloadPdfAsync(string? pdfUrl, string? fileName)
    {
        // Both conditions must hold to hand the URL to the parent. Otherwise the browser download
        // path below runs.
        if (ScomsConfig.UseServerStorageInMobileForExport && OnPdfExport != null)
        {
            await OnPdfExport(pdfUrl).ConfigureAwait(false);
            return;
        }

        // Calls a page-level triggerFileDownload function, passing the notice title as the file
        // name and then the URL.
        await JsRuntime.InvokeVoidAsync("triggerFileDownload", fileName, pdfUrl).ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Three render states: the spinner while loading, the cards when any notice is visible,
        // and nothing between them when the list is empty. The dialog after them is emitted in
        // every state.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else if (Notices?.Any() == true)
        {
            if (ShowHeader)
            {
                builder.OpenElement(1, "h6");
                builder.AddAttribute(2, "class", "p-2 mb-1 text-white");
                // Uses the palette primary rather than the ThemeColor parameter, so the header
                // ignores a custom theme colour.
                builder.AddAttribute(3, "style", "background-color: " + ScomsConfig.ColorPalette?.Primary);
                builder.AddMarkupContent(4, "<i class=\"fa fa-file\"></i> Latest Notices:");
                builder.CloseElement();
            }

            foreach (var notice in Notices)
            {
                builder.OpenElement(5, "div");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "text-black d-flex flex-column px-2 py-3 gap-3 rounded-2 mb-2 bg-white");
                builder.AddAttribute(8, "style", "border: 1px solid #e0e0e0; box-shadow: rgba(0, 0, 0, 0.15) 1.95px 1.95px 2.6px;");

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex gap-3 align-items-center");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", " d-flex align-items-center justify-content-center");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "style", "width: 50px; height: 50px; background-color: " + ThemeColor);
                builder.AddAttribute(15, "class", "d-flex align-items-center justify-content-center text-white rounded-circle p-2");
                builder.AddMarkupContent(16, "<i class=\"fas fa-bullhorn\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(18, "div");
                builder.OpenElement(19, "h6");
                builder.AddContent(20, notice?.Title);
                builder.CloseElement();
                builder.OpenElement(22, "p");
                // CreatedDateTime is treated as UTC, converted to local time, and then formatted
                // relative to now by DateTimeHelper.
                builder.AddContent(23, DateTimeHelper.TimeCalculation(TimeZoneHelper.GetLocalTimeFromUtc((notice?.CreatedDateTime).Value)));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "notice-view-container");
                // Casting to MarkupString makes Blazor insert the notice body as raw HTML instead
                // of encoding it as text.
                builder.AddContent(27, (MarkupString)notice?.Notice);
                builder.CloseElement();

                builder.OpenElement(29, "div");
                // Only the first URL in ImageUrls is ever shown. With no URLs, the card ends after
                // its body.
                if (notice.ImageUrls?.Any() == true)
                {
                    // The type comes from the text after the last dot of the first URL, compared
                    // exactly with "pdf". For example, "a/b.pdf" takes the PDF branch, while
                    // "b.PDF" or "b.pdf?x=1" yields a different string and is shown as an image.
                    var extension = notice.ImageUrls.FirstOrDefault()?.Split('.').LastOrDefault();
                    if (extension == "pdf")
                    {
                        // Mobile devices get the export-or-download path through DownloadPdfAsync;
                        // desktop opens the shared previewer inside the page.
                        if (IsMobileDevice)
                        {
                            builder.OpenComponent<ScomsButton>(30);
                            builder.AddComponentParameter(31, "TooltipPosition", TooltipPosition.Bottom);
                            builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadPdfAsync(notice?.ImageUrls?.FirstOrDefault(), notice?.Title)));
                            builder.AddAttribute(33, "ChildContent", (RenderFragment)(buttonBuilder =>
                            {
                                buttonBuilder.AddMarkupContent(34, "<i class=\"fa fa-file-pdf\"></i> View PDF");
                            }));
                            builder.CloseComponent();
                        }
                        else
                        {
                            builder.OpenComponent<ScomsButton>(35);
                            builder.AddComponentParameter(36, "TooltipPosition", TooltipPosition.Bottom);
                            // Opens the first attachment in the injected previewer under the title
                            // "PDF Previewer".
                            builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Previewer.OpenPreviewer(notice?.ImageUrls?.FirstOrDefault(), "PDF Previewer", null, false)));
                            builder.AddAttribute(38, "ChildContent", (RenderFragment)(buttonBuilder =>
                            {
                                buttonBuilder.AddMarkupContent(39, "<i class=\"fa fa-file-pdf\"></i> View PDF");
                            }));
                            builder.CloseComponent();
                        }
                    }
                    else
                    {
                        builder.OpenElement(40, "img");
                        // Clicking the image copies its URL into the shared preview state and
                        // opens the dialog below.
                        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenImageForPreview(notice?.ImageUrls?.FirstOrDefault())));
                        builder.AddAttribute(42, "src", notice?.ImageUrls?.FirstOrDefault());
                        builder.AddAttribute(43, "width", "100%");
                        builder.AddAttribute(44, "height", "auto");
                        builder.AddAttribute(45, "style", "object-fit: cover; object-position: center; cursor: pointer;");
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // Emitted on every render, including while loading; whether it is visible depends only on
        // ShowDialog.
        builder.OpenComponent<ScomsDialog>(46);
        builder.AddComponentParameter(47, "ShowDialog", ShowImagePreviewDialog);
        builder.AddComponentParameter(48, "ShowFooter", false);
        builder.AddComponentParameter(49, "Width", "1000px");
        // Clears the flag when the dialog closes, so the next image click can open it again;
        // ImageForPreview keeps the old URL until it is replaced.
        builder.AddComponentParameter(50, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowImagePreviewDialog = false));
        builder.AddAttribute(51, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(52, "Image");
        }));
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(54, "div");
            contentBuilder.AddAttribute(55, "class", "d-flex justify-content-center");
            contentBuilder.OpenElement(56, "img");
            contentBuilder.AddAttribute(57, "src", ImageForPreview);
            contentBuilder.AddAttribute(58, "alt", "Image Preview");
            contentBuilder.AddAttribute(59, "width", "100%");
            contentBuilder.AddAttribute(60, "height", "auto");
            contentBuilder.AddAttribute(61, "style", "object-fit: cover; object-position: center;");
            contentBuilder.CloseElement();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }
}
