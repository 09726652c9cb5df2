/*
 * A Blazor component that lets the user pick files through a hidden InputFile, or get an image
 * from a web cam, a host-supplied native camera or a mobile upload delegate, optionally crop it,
 * and hand the result to the parent. Picked files without cropping are cast to T and pushed
 * through FilesChanged and OnFilesChanged, while image flows the user confirms end by raising
 * OnPhotoUpload with an image string. C# flags open and close four CYRODEXDialog instances, and
 * named JavaScript functions work on the elements with ids videoFeed, currentFrame and canvas
 * rendered here. CaptureWidth and CaptureHeight feed AspectRatio, the video size and the frame
 * grab, and the methods here that change them also recompute AspectRatio before restarting the
 * camera.
 */
using CYRODEX.UI.Components.Interface;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Configuration;
using CYRODEX.UI.Components.Components.Dialog;
using CYRODEX.UI.Components.Components.NumericTextBox;
using CYRODEX.UI.Components.Components.Spinner;

namespace CYRODEX.UI.Components.Components.FileUpload
{
    /// <summary>
    /// T must be a type that the IReadOnlyList&lt;IBrowserFile&gt; from GetMultipleFiles can be
    /// cast to, because HandleFileChangeAsync stores the picked files through a cast via object;
    /// any other T compiles but throws InvalidCastException on a non-cropping pick.
    /// </summary>
    public class CYRODEXFileUpload<T> : ComponentBase
    {
        /// <summary>
        /// Every JavaScript function this component uses is invoked by name through this runtime:
        /// device detection, camera start and stop, frame grabbing, canvas rotation and cropping.
        /// </summary>
        [Inject]
        public IJSRuntime JSRuntime { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }


        /// <summary>
        /// Overwritten by HandleFileChangeAsync on the non-cropping path and, when non-null, passed
        /// to SelectedTemplate during rendering.
        /// </summary>
        [Parameter]
        public T Files { get; set; }

        /// <summary>
        /// Raised with the new Files value so a parent can bind to Files; it runs before
        /// OnFilesChanged.
        /// </summary>
        [Parameter]
        public EventCallback<T> FilesChanged { get; set; }


        [Parameter]
        public string? Accept { get; set; }


        /// <summary>
        /// Passed straight to the InputFile "multiple" attribute, so true lets the browser picker
        /// return several files at once.
        /// </summary>
        [Parameter]
        public bool AppendMultipleFiles { get; set; }

        /// <summary>
        /// Receives the raw change event after FilesChanged, and only when cropping is off.
        /// </summary>
        [Parameter]
        public EventCallback<InputFileChangeEventArgs> OnFilesChanged { get; set; }


        [Parameter]
        public RenderFragment<T>? SelectedTemplate { get; set; }


        /// <summary>
        /// Used both as the InputFile id and as the label's "for" target; when blank,
        /// OnInitializedAsync replaces it with a new GUID so the label still opens the picker.
        /// </summary>
        [Parameter]
        public string? Id { get; set; }

        /// <summary>
        /// When true, a camera button is rendered that runs StartVideoAsync.
        /// </summary>
        [Parameter]
        public bool Capture { get; set; } = false;

        [Parameter]
        public string UploadButtonText { get; set; } = "Upload";

        /// <summary>
        /// Receives the final image string from mobile upload without cropping, from the preview
        /// dialog's confirm and from the cropped-image dialog's confirm.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnPhotoUpload { get; set; }

        /// <summary>
        /// Together with CaptureHeight this sets the video element size, the frame size passed to
        /// getFrame, the crop container's max width and AspectRatio; a width of 0 also makes
        /// DialogWidth fall back to 400px.
        /// </summary>
        [Parameter]
        public int CaptureWidth { get; set; }

        [Parameter]
        public int CaptureHeight { get; set; }

        /// <summary>
        /// Copied over CaptureWidth and CaptureHeight by StartVideoForScannerAsync before the
        /// camera starts.
        /// </summary>
        [Parameter]
        public int ScannerWidth { get; set; }

        [Parameter]
        public int ScannerHeight { get; set; }

        /// <summary>
        /// Although a parameter, it is also set and cleared by this component to open and close the
        /// preview dialog after a web cam capture.
        /// </summary>
        [Parameter]
        public bool ShowImagePreviewDialog { get; set; }

        /// <summary>
        /// Governs the file-picker and mobile-upload paths: when true the image goes to the
        /// cropping dialog instead of straight to FilesChanged or OnPhotoUpload.
        /// </summary>
        [Parameter]
        public bool EnableCropping { get; set; }

        [Parameter]
        public bool EnableScanner { get; set; }

        /// <summary>
        /// Governs only web cam captures: true sends the frame to the cropping dialog, false to the
        /// preview dialog. The native camera path crops regardless of this flag.
        /// </summary>
        [Parameter]
        public bool EnableCroppingForCapture { get; set; }

        /// <summary>
        /// Passed as the third argument of every processImage call, next to AspectRatio.
        /// </summary>
        [Parameter]
        public bool FreeCrop { get; set; }

        /// <summary>
        /// Shows width and height number boxes in the web cam dialog; editing either one restarts
        /// the camera with the new size.
        /// </summary>
        [Parameter]
        public bool EnableCaptureHeightWidthControls { get; set; }

        /// <summary>
        /// Defaults to UiConfig.Color's ThemeColor, or null when UiConfig.Color is null, and is
        /// forwarded to all four dialogs.
        /// </summary>
        [Parameter]
        public string ThemeColor { get; set; } = UiConfig.Color?.ThemeColor;

        /// <summary>
        /// When set, StartVideoAsync calls it instead of opening the web cam and treats the
        /// returned string as the captured image; a null or blank result abandons the capture.
        /// </summary>
        [Parameter]
        public Func<Task<string>> StartCamera { get; set; }

        /// <summary>
        /// When set, the upload label is replaced by a button that calls this delegate; that button
        /// is rendered only for a non-null delegate and is the only caller of
        /// HandleFileUploadFromMobileAsync.
        /// </summary>
        [Parameter]
        public Func<Task<string>> FileUploadFromMobile { get; set; }

        // Public Properties
        public bool ShowImageLoadSpinner { get; set; } = false;
        /// <summary>
        /// Each of these flags drives one dialog's ShowDialog; the handlers switch them in
        /// sequence, for example closing the web cam dialog before opening the preview or cropping
        /// dialog.
        /// </summary>
        public bool ShowWebCamDialog { get; set; } = false;
        /// <summary>
        /// Flipped by ToggleCameraAsync and passed to startVideo to choose which camera streams.
        /// </summary>
        public bool UseFrontCamera { get; set; } = false;
        /// <summary>
        /// Set once from the isMobileDevice JavaScript check; it only decides whether the
        /// camera-switch button appears over the video.
        /// </summary>
        public bool IsMobile { get; set; } = false;

        public bool ShowCroppingDialog { get; set; } = false;

        /// <summary>
        /// Filled from getCroppedImage when the crop is confirmed, then shown in and raised from
        /// the cropped-image dialog.
        /// </summary>
        public string CroppedImageUrl { get; set; } = string.Empty;

        public bool ShowCroppedImageDialog { get; set; } = false;

        /// <summary>
        /// Width divided by height, or 0 when either is not positive; for 640 by 480 it is about
        /// 1.333. It is sent to every processImage call.
        /// </summary>
        public float AspectRatio { get; set; }

        /// <summary>
        /// Filled by the native camera delegate or by ProcessImageAsync, and read by the preview
        /// dialog, the cropping step and HandleCapturedImageAsync.
        /// </summary>
        public string CapturedImageUrl { get; set; } = string.Empty;

        /// <summary>
        /// True during the fixed wait after startVideo; it hides the video, shows a spinner and
        /// disables the Capture button.
        /// </summary>
        public bool ShowWebCamSpinner { get; set; } = false;

        #region Capture Methods
        /// <summary>
        /// Runs once before the first render: ensures an id, asks JavaScript whether the device is
        /// mobile and derives the initial AspectRatio.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (string.IsNullOrWhiteSpace(Id))
            {
                    Id = Guid.NewGuid().ToString();
            }

            // After ConfigureAwait(false) the rest of this method may continue off the renderer's
            // synchronization context; it only assigns fields here.
            this.IsMobile = await JSRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);

            AspectRatio = CaptureWidth > 0 && CaptureHeight > 0 ? (float)CaptureWidth / (float)CaptureHeight : 0;

        }

        /// <summary>
        /// The delegate supplies an image string that is either raised directly or first sent
        /// through the cropping dialogs.
        /// </summary>
        private async Task HandleFileUploadFromMobileAsync()
        {
            var imageUrl = await FileUploadFromMobile();

            if (EnableCropping)
            {
                // The cropping dialog is opened and rendered first so its canvas is in the markup
                // when processImage draws into it.
                this.ShowCroppingDialog = true;
                await this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                this.ShowImageLoadSpinner = true;
                await this.JSRuntime.InvokeVoidAsync("processImage", imageUrl, AspectRatio, FreeCrop).ConfigureAwait(false);
                this.ShowImageLoadSpinner = false;
            }
            else
            {
                // Without cropping the string is raised as is; an EventCallback with no delegate
                // makes this call do nothing.
                await OnPhotoUpload.InvokeAsync(imageUrl).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles the hidden InputFile's change event. With cropping on, only e.File is used, and
        /// that property throws when more than one file was chosen, so cropping works with a single
        /// pick.
        /// </summary>
        private async Task HandleFileChangeAsync(InputFileChangeEventArgs e)
        {
            if (EnableCropping)
            {
                this.ShowImageLoadSpinner = true;

                var file = e.File;

                this.ShowCroppingDialog = true;

                // The file is turned into a data URL here so processImage can load it the same way
                // as a camera image.
                var base64String = await ConvertFileToBase64(file);

                await this.JSRuntime.InvokeVoidAsync("processImage", base64String, AspectRatio, FreeCrop).ConfigureAwait(false);

                this.ShowImageLoadSpinner = false;


            }
            else
            {
                // Passing FileCount as the limit means GetMultipleFiles never rejects the
                // selection for exceeding its default maximum of 10 files.
                Files = (T)(object)e.GetMultipleFiles(e.FileCount);

                if (FilesChanged.HasDelegate)
                {
                    await FilesChanged.InvokeAsync(Files);
                }

                if (OnFilesChanged.HasDelegate)
                {
                    await OnFilesChanged.InvokeAsync(e).ConfigureAwait(false);
                }
            }
        }

        #endregion

        #region Camera Methods


        /// <summary>
        /// With StartCamera set, the native result goes straight to cropping; otherwise the web cam
        /// dialog opens and the video stream starts.
        /// </summary>
        private async Task StartVideoAsync()
        {
            if (StartCamera != null)
            {
                // Native Camera
                CapturedImageUrl = await StartCamera().ConfigureAwait(false);

                if (string.IsNullOrWhiteSpace(CapturedImageUrl))
                {
                    return;
                }

                this.ShowCroppingDialog = true;
                // Rendering and the 30 ms delay give the cropping dialog time to put its canvas in
                // place before processImage uses it.
                await this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                await Task.Delay(30).ConfigureAwait(false);
                await this.JSRuntime.InvokeVoidAsync("processImage", CapturedImageUrl, AspectRatio, FreeCrop).ConfigureAwait(false);
            }
            else
            {
                // Web Camera
                this.ShowWebCamDialog = true;
                // The spinner covers the fixed 800 ms wait after startVideo; while it is on, the
                // video element is hidden and Capture is disabled.
                this.ShowWebCamSpinner = true;
                // "videoFeed" must match the id of the video element built in BuildWebCamContent,
                // which is rendered even while the spinner shows so JavaScript can find it.
                await this.JSRuntime.InvokeVoidAsync("startVideo", "videoFeed", CaptureWidth, CaptureHeight, UseFrontCamera).ConfigureAwait(false);
                await Task.Delay(800).ConfigureAwait(false);
                this.ShowWebCamSpinner = false;
            }
        }

        /// <summary>
        /// Restarting through StartVideoAsync calls startVideo again with the flipped camera choice
        /// and shows the spinner again.
        /// </summary>
        private async Task ToggleCameraAsync()
        {
            UseFrontCamera = !UseFrontCamera;
            await StartVideoAsync().ConfigureAwait(false);
        }

        private async Task StopVideoAsync()
        {
            // Called after a capture and when the web cam dialog is dismissed without capturing.
            await this.JSRuntime.InvokeVoidAsync("stopVideo", "videoFeed").ConfigureAwait(false);
        }

        private async Task CaptureFrameAsync()
        {
            // The frame is taken from videoFeed at the capture size using the hidden currentFrame
            // canvas. The returned string is discarded; the object reference passed last lets
            // JavaScript call the JSInvokable ProcessImageAsync, the only method here that stores
            // a web cam frame in CapturedImageUrl.
            await this.JSRuntime.InvokeAsync<string>("getFrame", "videoFeed", CaptureWidth, CaptureHeight, "currentFrame", DotNetObjectReference.Create(this)).ConfigureAwait(false);
        }

        /// <summary>
        /// Callable from JavaScript through a DotNetObjectReference; it only stores the image
        /// string and does not trigger a render.
        /// </summary>
        [JSInvokable]
        public async Task ProcessImageAsync(string imageString)
        {
            CapturedImageUrl = imageString;
        }



        /// <summary>
        /// Raises OnPhotoUpload with the captured image and does nothing when no image is stored.
        /// </summary>
        private async Task HandleCapturedImageAsync()
        {
            if (string.IsNullOrWhiteSpace(CapturedImageUrl))
            {
                return;
            }

            if (OnPhotoUpload.HasDelegate)
            {
                await OnPhotoUpload.InvokeAsync(CapturedImageUrl).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// True means capture: the frame is grabbed before the stream is stopped, since it is read
        /// from the live video element; false just hides the dialog and stops the stream.
        /// </summary>
        private async Task HandleWebCamDialogAsync(bool status)
        {
            if (status)
            {
                await CaptureFrameAsync().ConfigureAwait(false);
                await StopVideoAsync().ConfigureAwait(false);

                this.ShowWebCamDialog = false;
                // The web cam dialog is closed and rendered before the next dialog opens.
                await this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);

                if (!EnableCroppingForCapture)
                {
                    // Without cropping, the preview dialog shows the frame and its close is
                    // handled by HandleImagePreviewDialogAsync.
                    this.ShowImagePreviewDialog = true;
                }
                else
                {
                    this.ShowCroppingDialog = true;
                    await this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                    // The spinner disables the Crop button while processImage runs.
                    this.ShowImageLoadSpinner = true;
                    await this.JSRuntime.InvokeVoidAsync("processImage", CapturedImageUrl, AspectRatio, FreeCrop).ConfigureAwait(false);
                    this.ShowImageLoadSpinner = false;
                }
            }
            else
            {
                this.ShowWebCamDialog = false;
                await StopVideoAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// True sends the captured image to OnPhotoUpload; false closes the preview and restarts
        /// the camera so the user can take another frame.
        /// </summary>
        private async Task HandleImagePreviewDialogAsync(bool status)
        {
            if (status)
            {
                await HandleCapturedImageAsync().ConfigureAwait(false);
                this.ShowImagePreviewDialog = false;
            }
            else
            {
                this.ShowImagePreviewDialog = false;
                await StartVideoAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the whole file into memory and returns it as a base64 data URL with a fixed
        /// image/jpeg prefix. Passing file.Size as the maximum stops OpenReadStream from rejecting
        /// files above its default limit, and ReadExactlyAsync throws if fewer bytes arrive than
        /// Size. A 3-byte file gives four base64 characters after the prefix.
        /// </summary>
        private async Task<string> ConvertFileToBase64(IBrowserFile file)
        {
            var buffer = new byte[file.Size];
            await using var stream = file.OpenReadStream(file.Size);
            await stream.ReadExactlyAsync(buffer).ConfigureAwait(false);

            var base64String = Convert.ToBase64String(buffer);

            return "data:image/jpeg;base64, " + base64String;
        }

        /// <summary>
        /// True fetches the crop result from getCroppedImage and swaps to the cropped-image dialog;
        /// false closes the dialog and drops the image.
        /// </summary>
        private async Task SubmitCroppingDialogAsync(bool status)
        {
            if (status)
            {
                this.CroppedImageUrl = await this.JSRuntime.InvokeAsync<string>("getCroppedImage").ConfigureAwait(false);
                this.ShowCroppingDialog = false;
                this.ShowCroppedImageDialog = true;
            }
            else
            {
                this.ShowCroppingDialog = false;
            }
        }


        /// <summary>
        /// True closes the dialog and raises OnPhotoUpload with CroppedImageUrl; false closes it
        /// without raising anything.
        /// </summary>
        private async Task SubmitCroppedImageAsync(bool status)
        {
            if (status)
            {
                this.ShowCroppedImageDialog = false;

                if (OnPhotoUpload.HasDelegate)
                {
                    await OnPhotoUpload.InvokeAsync(CroppedImageUrl).ConfigureAwait(false);
                }
            }
            else
            {
                this.ShowCroppedImageDialog = false;
            }
        }

        /// <summary>
        /// Rotates the crop canvas through JavaScript; the returned string is not used.
        /// </summary>
        private async Task RotateCanvasLeft()
        {
            await this.JSRuntime.InvokeAsync<string>("rotateLeft").ConfigureAwait(false);
        }

        private async Task RotateCanvasRight()
        {
            await this.JSRuntime.InvokeAsync<string>("rotateRight").ConfigureAwait(false);
        }

        /// <summary>
        /// Bound to the width box; it recomputes AspectRatio with the new width and restarts the
        /// camera so the video uses it. For 800 with a height of 600 the ratio becomes about 1.333.
        /// </summary>
        private async Task WidthChangedAsync(int width)
        {
            this.CaptureWidth = width;

            this.AspectRatio = this.CaptureWidth > 0 && this.CaptureHeight > 0 ? (float)this.CaptureWidth / (float)this.CaptureHeight : 0;

            await this.StartVideoAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Same steps as WidthChangedAsync, applied to the height.
        /// </summary>
        private async Task HeightChangedAsync(int height)
        {
            this.CaptureHeight = height;

            this.AspectRatio = this.CaptureWidth > 0 && this.CaptureHeight > 0 ? (float)this.CaptureWidth / (float)this.CaptureHeight : 0;

            await this.StartVideoAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Applies the scanner size in place of the capture size, then starts the camera like the
        /// camera button; the capture size keeps the scanner values afterwards.
        /// </summary>
        private async Task StartVideoForScannerAsync()
        {

            this.CaptureWidth = ScannerWidth;
            this.CaptureHeight = ScannerHeight;

            AspectRatio = CaptureWidth > 0 && CaptureHeight > 0 ? (float)CaptureWidth / (float)CaptureHeight : 0;

            await StartVideoAsync().ConfigureAwait(false);
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Shared class and style strings for the action buttons and for the round overlay buttons
        /// on the video and the crop canvas.
        /// </summary>
        private const string ActionButtonClass = "border-0 d-block text-center cursor-pointer p-1 px-2 upload_label rounded-2";
        private const string OverlayBarStyle = "bottom: 0px;left: 50%; transform: translate(-50%, -50%);";
        private const string RoundButtonStyle = "background-color: rgba(255, 255, 255, 0.4)!important; width: 40px; height: 40px";
        private const string RoundButtonClass = "rounded-circle p-1 d-flex align-items-center justify-content-center";

        /// <summary>
        /// When no capture width is set, the cropping dialogs get a fixed 400px width instead of
        /// sizing to their content.
        /// </summary>
        private string DialogWidth => CaptureWidth == 0 ? "400px" : "auto";

        /// <summary>
        /// Sequence numbers are fixed per source location; the helper methods use the ranges 40–78
        /// and 103–125, which sit between the surrounding numbers, so new frames need unused
        /// numbers to keep diffing stable.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Hidden canvas whose id is passed to getFrame when a web cam frame is grabbed.
            builder.AddMarkupContent(0, "<canvas class=\"d-none\" id=\"currentFrame\"></canvas>\n");

            // The InputFile is hidden and opened through the label below, whose "for" matches Id.
            builder.OpenComponent<InputFile>(1);
            builder.AddAttribute(2, "id", Id);
            builder.AddAttribute(3, "accept", Accept);
            builder.AddAttribute(4, "multiple", AppendMultipleFiles);
            builder.AddAttribute(5, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleFileChangeAsync));
            builder.AddAttribute(6, "class", "d-none");
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\n");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1");

            if (Capture)
            {
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartVideoAsync));
                builder.AddAttribute(12, "class", ActionButtonClass);
                builder.AddMarkupContent(13, "<span><i class=\"fa fa-camera\"></i></span>");
                builder.CloseElement();
            }

            if (EnableScanner)
            {
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartVideoForScannerAsync));
                builder.AddAttribute(16, "class", ActionButtonClass);
                builder.AddMarkupContent(17, "<span><i class=\"fa fa-print\"></i></span>");
                builder.CloseElement();
            }

            // With a mobile-upload delegate a button replaces the label, so the hidden InputFile
            // is then not opened from this markup.
            if (FileUploadFromMobile != null)
            {
                builder.OpenElement(18, "button");
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleFileUploadFromMobileAsync));
                builder.AddAttribute(20, "class", "cursor-pointer d-block w-100 text-center p-1 px-2 upload_label rounded-2 text-black");
                builder.OpenElement(21, "span");
                builder.AddMarkupContent(22, "<i class=\"fa fa-cloud-upload\"></i> ");
                builder.AddContent(23, UploadButtonText);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(24, "label");
                builder.AddAttribute(25, "for", Id);
                builder.AddAttribute(26, "class", "cursor-pointer d-block w-100 text-center upload_label p-1 px-2 rounded-2 text-black");
                builder.OpenElement(27, "span");
                builder.AddMarkupContent(28, "<i class=\"fa fa-cloud-upload\"></i> ");
                builder.AddContent(29, UploadButtonText);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(30, "\n\n");

            // Web cam dialog
            builder.OpenComponent<CYRODEXDialog>(31);
            // The Capture button stays disabled while the web cam spinner runs.
            builder.AddAttribute(32, "ShowDialog", ShowWebCamDialog);
            builder.AddAttribute(33, "PrimaryButtonText", "Capture");
            builder.AddAttribute(34, "ThemeColor", ThemeColor);
            builder.AddAttribute(35, "DisablePrimaryButton", ShowWebCamSpinner);
            builder.AddAttribute(36, "OnClose", EventCallback.Factory.Create<bool>(this, HandleWebCamDialogAsync));
            builder.AddAttribute(37, "Title", (RenderFragment)(title => title.AddContent(38, "Web Cam")));
            builder.AddAttribute(39, "ChildContent", (RenderFragment)BuildWebCamContent);
            builder.CloseComponent();
            builder.AddMarkupContent(79, "\n\n");

            // Image preview dialog
            builder.OpenComponent<CYRODEXDialog>(80);
            builder.AddAttribute(81, "ShowDialog", ShowImagePreviewDialog);
            builder.AddAttribute(82, "PrimaryButtonText", "Proceed");
            builder.AddAttribute(83, "ThemeColor", ThemeColor);
            builder.AddAttribute(84, "SecondaryButtonText", "Retake");
            // Closing this dialog runs HandleImagePreviewDialogAsync, which either sends the image
            // or restarts the camera.
            builder.AddAttribute(85, "OnClose", EventCallback.Factory.Create<bool>(this, HandleImagePreviewDialogAsync));
            builder.AddAttribute(86, "Title", (RenderFragment)(title => title.AddContent(87, "Image Preview")));
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(89, "img");
                content.AddAttribute(90, "src", CapturedImageUrl);
                content.AddAttribute(91, "alt");
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(92, "\n\n");

            // Cropping dialog
            builder.OpenComponent<CYRODEXDialog>(93);
            builder.AddAttribute(94, "ShowDialog", ShowCroppingDialog);
            // Crop is disabled while processImage is still loading the image.
            builder.AddAttribute(95, "DisablePrimaryButton", ShowImageLoadSpinner);
            builder.AddAttribute(96, "PrimaryButtonText", "Crop");
            builder.AddAttribute(97, "ThemeColor", ThemeColor);
            builder.AddAttribute(98, "Width", DialogWidth);
            builder.AddAttribute(99, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitCroppingDialogAsync));
            builder.AddAttribute(100, "Title", (RenderFragment)(title => title.AddContent(101, "Crop Image")));
            builder.AddAttribute(102, "ChildContent", (RenderFragment)BuildCroppingContent);
            builder.CloseComponent();
            builder.AddMarkupContent(126, "\n\n");

            // Cropped image dialog
            builder.OpenComponent<CYRODEXDialog>(127);
            builder.AddAttribute(128, "ShowDialog", ShowCroppedImageDialog);
            builder.AddAttribute(129, "PrimaryButtonText", "Save");
            builder.AddAttribute(130, "ThemeColor", ThemeColor);
            builder.AddAttribute(131, "Width", DialogWidth);
            builder.AddAttribute(132, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitCroppedImageAsync));
            builder.AddAttribute(133, "Title", (RenderFragment)(title => title.AddContent(134, "Cropped Image")));
            builder.AddAttribute(135, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(136, "div");
                content.AddAttribute(137, "class", "text-center");
                // The cropped image is capped to the capture size.
                content.AddAttribute(138, "style", $"max-width: {CaptureWidth}px; max-height: {CaptureHeight}px;");
                content.OpenElement(139, "img");
                content.AddAttribute(140, "src", CroppedImageUrl);
                content.AddAttribute(141, "alt");
                content.AddAttribute(142, "class", "w-100");
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();

            // SelectedTemplate only renders once a non-cropping file pick has set Files.
            if (Files != null && SelectedTemplate != null)
            {
                builder.AddContent(143, SelectedTemplate(Files));
            }

            builder.AddMarkupContent(144, "<style>\n\n    .upload_label {\n        box-shadow: rgba(0, 0, 0, 0.16) 0px 1px 4px;\n    }\n\n    .upload_label:hover {\n        background-color: #e9ecef;\n        transition: .3s ease-in-out;\n    }\n</style>");
        }

        /// <summary>
        /// While the spinner is on, a placeholder of the capture size replaces the size controls,
        /// and the video is hidden rather than removed so startVideo still finds videoFeed.
        /// </summary>
        private void BuildWebCamContent(RenderTreeBuilder content)
        {
            if (ShowWebCamSpinner)
            {
                content.OpenElement(40, "div");
                content.AddAttribute(41, "style", $"width: {CaptureWidth}px!important; height: {CaptureHeight}px!important;");
                content.OpenComponent<CYRODEXSpinner>(42);
                content.CloseComponent();
                content.CloseElement();
            }
            else if (EnableCaptureHeightWidthControls)
            {
                // Size controls appear only when enabled and the spinner is off.
                content.OpenElement(43, "div");
                content.AddAttribute(44, "class", "d-flex gap-1 mb-1");

                content.OpenElement(45, "div");
                content.AddAttribute(46, "class", "flex-grow-1");
                content.OpenComponent<CYRODEXNumericTextBox<int>>(47);
                content.AddAttribute(48, "FloatingLabel", true);
                content.AddAttribute(49, "Label", "Width");
                content.AddAttribute(50, "Placeholder", "Width");
                content.AddAttribute(51, "Value", CaptureWidth);
                content.AddAttribute(52, "OnChanged", EventCallback.Factory.Create<int>(this, WidthChangedAsync));
                content.CloseComponent();
                content.CloseElement();

                content.AddMarkupContent(53, "\n                ");

                content.OpenElement(54, "div");
                content.AddAttribute(55, "class", "flex-grow-1");
                content.OpenComponent<CYRODEXNumericTextBox<int>>(56);
                content.AddAttribute(57, "FloatingLabel", true);
                content.AddAttribute(58, "Label", "Height");
                content.AddAttribute(59, "Placeholder", "Height");
                content.AddAttribute(60, "Value", CaptureHeight);
                content.AddAttribute(61, "OnChanged", EventCallback.Factory.Create<int>(this, HeightChangedAsync));
                content.CloseComponent();
                content.CloseElement();

                content.CloseElement();
            }

            content.OpenElement(62, "div");
            content.AddAttribute(63, "class", "position-relative");

            content.OpenElement(64, "video");
            content.AddAttribute(65, "id", "videoFeed");
            content.AddAttribute(66, "class", ShowWebCamSpinner ? "d-none" : "d-block");
            content.AddAttribute(67, "width", CaptureWidth);
            content.AddAttribute(68, "height", CaptureHeight);
            content.AddAttribute(69, "style", $"object-fit: cover; width:{CaptureWidth}px; height:{CaptureHeight}px;");
            content.CloseElement();

            // The camera-switch button appears only on mobile and not during the spinner; clicking
            // it calls ToggleCameraAsync.
            if (IsMobile && !ShowWebCamSpinner)
            {
                content.OpenElement(70, "div");
                content.AddAttribute(71, "class", "d-flex align-items-center justify-content-center position-absolute");
                content.AddAttribute(72, "style", OverlayBarStyle);
                content.OpenElement(73, "span");
                content.AddAttribute(74, "title", "Rotate Left");
                content.AddAttribute(75, "style", RoundButtonStyle);
                content.AddAttribute(76, "class", RoundButtonClass);
                content.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCameraAsync));
                content.AddMarkupContent(78, "<i class=\"fa fa-camera-rotate\"></i>");
                content.CloseElement();
                content.CloseElement();
            }

            content.CloseElement();
        }

        /// <summary>
        /// The canvas container is hidden with d-none while the image loads, not removed, so the
        /// "canvas" element that processImage draws on stays in the markup throughout.
        /// </summary>
        private void BuildCroppingContent(RenderTreeBuilder content)
        {
            if (ShowImageLoadSpinner)
            {
                content.OpenComponent<CYRODEXSpinner>(103);
                content.CloseComponent();
            }

            content.OpenElement(104, "div");
            content.AddAttribute(105, "class", "position-relative " + (ShowImageLoadSpinner ? "d-none" : "d-block"));

            content.OpenElement(106, "div");
            content.AddAttribute(107, "style", $"max-width: {CaptureWidth}px;");
            content.AddMarkupContent(108, "<canvas id=\"canvas\" class=\"w-100\"></canvas>");
            content.CloseElement();

            content.AddMarkupContent(109, "\n            ");

            content.OpenElement(110, "div");
            content.AddAttribute(111, "class", "d-flex gap-3 align-items-center justify-content-center position-absolute");
            content.AddAttribute(112, "style", OverlayBarStyle);

            content.OpenElement(113, "span");
            content.AddAttribute(114, "title", "Rotate Left");
            content.AddAttribute(115, "style", RoundButtonStyle);
            content.AddAttribute(116, "class", RoundButtonClass);
            content.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RotateCanvasLeft));
            content.AddMarkupContent(118, "<i class=\"fa fa-arrow-left-rotate\"></i>");
            content.CloseElement();

            content.AddMarkupContent(119, "\n                ");

            content.OpenElement(120, "span");
            content.AddAttribute(121, "title", "Rotate Right");
            content.AddAttribute(122, "style", RoundButtonStyle);
            content.AddAttribute(123, "class", RoundButtonClass);
            content.AddAttribute(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RotateCanvasRight));
            content.AddMarkupContent(125, "<i class=\"fa fa-arrow-right-rotate\"></i>");
            content.CloseElement();

            content.CloseElement();
            content.CloseElement();
        }

        #endregion

    }
}
