/*
 * Blazor component that lets a user supply an image or files through a file picker, a
 * host-supplied camera or mobile-upload delegate, or an in-page webcam feed, and hands the result
 * back through callbacks. Picked files either go straight out through FilesChanged and
 * OnFilesChanged or, with cropping enabled, are encoded as a base64 data URL and passed to the
 * page script function processImage. The webcam flow runs startVideo, then getFrame, which calls
 * back ProcessImageAsync to set CapturedImageUrl, then stopVideo, and then an optional preview or
 * cropping dialog. Cropping ends with getCroppedImage and a confirmation dialog before
 * OnPhotoUpload receives the image. The Show flags are state shared by all handlers to open and
 * close dialogs and spinners, and AspectRatio is recomputed whenever the capture size changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using System.Net.Http.Json;
using CYRODEX.UI.Components.Interface;
using Microsoft.AspNetCore.Components.Rendering;
using System.Text.RegularExpressions;

namespace Allevik.Scoms.Shared.Components.FileUpload;

public partial class ScomsFileUpload<T> : ComponentBase
{
	[Inject]
	public IJSRuntime JSRuntime { get; set; } = default!;

	[Inject] public IToastService ToastService { get; set; } = default!;

	/// <summary>
	/// Two-way bindable with FilesChanged; the non-cropping path overwrites it with the picked
	/// files and then raises FilesChanged.
	/// </summary>
	[Parameter] public T? Files { get; set; }
	[Parameter] public EventCallback<T> FilesChanged { get; set; }
	[Parameter] public string? Accept { get; set; }
	[Parameter] public EventCallback<InputFileChangeEventArgs> OnFilesChanged { get; set; }

	/// <summary>
	/// Setting this to true will allow appending multiple files
	/// </summary>
	[Parameter] public bool AppendMultipleFiles { get; set; } = false;
	[Parameter] public RenderFragment<T>? SelectedTemplate { get; set; }
	[Parameter] public string? UploadButtonText { get; set; } = "Upload";
	[Parameter] public string? Id { get; set; }
	[Parameter] public bool Capture { get; set; }
	[Parameter] public EventCallback<string> OnPhotoUpload { get; set; }
	[Parameter] public int CaptureWidth { get; set; }
	[Parameter] public int CaptureHeight { get; set; }
	[Parameter] public int ScannerWidth { get; set; }
	[Parameter] public int ScannerHeight { get; set; }
	[Parameter] public bool ShowImagePreviewDialog { get; set; }
	[Parameter] public bool EnableCropping { get; set; }
	[Parameter] public bool EnableScanner { get; set; }
	[Parameter] public bool EnableCroppingForCapture { get; set; }
	[Parameter] public bool FreeCrop { get; set; }

	/// <summary>
	/// Enable the ability to set width and height for camera capture
	/// </summary>
	[Parameter] public bool EnableCaptureHeightWidthControls { get; set; }
	[Parameter]
	public Func<Task<string>>? StartCamera { get; set; }

	[Parameter]
	public Func<Task<string>>? FileUploadFromMobile { get; set; }

	public bool ShowImageLoadSpinner { get; set; }
	public bool ShowWebCamDialog { get; set; }
	public bool UseFrontCamera { get; set; }
	public bool IsMobile { get; set; }
	public bool ShowCroppingDialog { get; set; }
	public string CapturedImageUrl { get; set; } = string.Empty;
	public string? CroppedImageUrl { get; set; }
	public bool ShowCroppedImageDialog { get; set; }
	/// <summary>
	/// Width over height of the capture, passed to processImage; 640 by 480 gives about 1.333. A
	/// CaptureHeight of 0 makes the float division give Infinity, or NaN if both are 0, rather than
	/// throw.
	/// </summary>
	public float AspectRatio { get; set; }
	public bool ShowWebCamSpinner { get; set; }

	protected override async Task OnInitializedAsync()
	{
		// A blank Id is replaced by a new GUID string so each instance gets a distinct identifier.
		if (string.IsNullOrWhiteSpace(Id))
			Id = Guid.NewGuid().ToString();

		// Asks the page script once, at initialization, whether the browser is on a mobile device.
		IsMobile = await JSRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
		AspectRatio = (float)CaptureWidth / CaptureHeight;
	}

	private async Task HandleFileUploadFromMobileAsync()
	{
		string imageUrl = await FileUploadFromMobile.Invoke();
		// With cropping, the dialog is rendered first so processImage has it to work on, and the
		// spinner covers the script call; without cropping the URL goes straight to OnPhotoUpload.
		if (EnableCropping)
		{
			ShowCroppingDialog = true;
			await InvokeAsync(StateHasChanged).ConfigureAwait(false);

			ShowImageLoadSpinner = true;
			await JSRuntime.InvokeVoidAsync("processImage", imageUrl, AspectRatio, FreeCrop).ConfigureAwait(false);
			ShowImageLoadSpinner = false;
		}
		else
		{
			await OnPhotoUpload.InvokeAsync(imageUrl).ConfigureAwait(false);
		}
	}

	private async Task HandleFileChangeAsync(InputFileChangeEventArgs e)
	{
		
		if (EnableCropping)
		{
			ShowImageLoadSpinner = true;
			// Reads e.File, which requires exactly one picked file; the image is encoded to a data
			// URL before the script gets it.
			var file = e.File;
			ShowCroppingDialog = true;
			var base64String = await ConvertFileToBase64(file);
			await JSRuntime.InvokeVoidAsync("processImage", base64String, AspectRatio, FreeCrop).ConfigureAwait(false);
			ShowImageLoadSpinner = false;
		}
		else
		{
			// GetMultipleFiles is given the picked count, so every picked file is returned. The cast needs T to
			// accept the returned IReadOnlyList<IBrowserFile>, or it throws InvalidCastException.
			Files = (T?)e.GetMultipleFiles(e.FileCount);

			if (FilesChanged.HasDelegate)
				await FilesChanged.InvokeAsync(Files).ConfigureAwait(false);

			// Raised through InvokeAsync so the handler runs on the component's dispatcher.
			if (OnFilesChanged.HasDelegate)
				await InvokeAsync(() => OnFilesChanged.InvokeAsync(e)).ConfigureAwait(false);
		}
	}

	private async Task StartVideoAsync()
	{
		// A host StartCamera delegate replaces the built-in webcam: its image URL goes directly to
		// cropping, and an empty result ends the flow.
		if(StartCamera != null)
		{
			var imageUrl = await StartCamera().ConfigureAwait(false);
			CapturedImageUrl = imageUrl;
			if (string.IsNullOrWhiteSpace(CapturedImageUrl))
				return;

			ShowCroppingDialog = true;
			await InvokeAsync(StateHasChanged).ConfigureAwait(false);
			// The 30 ms pause after requesting a render gives the cropping dialog time to appear
			// before processImage runs on it.
			await Task.Delay(30).ConfigureAwait(false);
			await JSRuntime.InvokeVoidAsync("processImage", CapturedImageUrl, AspectRatio, FreeCrop).ConfigureAwait(false);
		}
		else
		{
			ShowWebCamDialog = true;
			ShowWebCamSpinner = true;
			await JSRuntime.InvokeVoidAsync("startVideo", "videoFeed", CaptureWidth, CaptureHeight, UseFrontCamera).ConfigureAwait(false);
			// Keeps the webcam spinner up for a fixed 800 ms after startVideo returns.
			await Task.Delay(800).ConfigureAwait(false);
			ShowWebCamSpinner = false;
		}
	}
	private async Task ToggleCameraAsync()
	{
		// Flips the facing camera and restarts the feed so the change takes effect.
		UseFrontCamera = !UseFrontCamera;
		await StartVideoAsync().ConfigureAwait(false);
	}

	private async Task StopVideoAsync()
	{
		await JSRuntime.InvokeVoidAsync("stopVideo", "videoFeed").ConfigureAwait(false);
	}

	private async Task CaptureFrameAsync()
	{
		// The returned string is discarded; the frame arrives when the script calls
		// ProcessImageAsync through the passed object reference.
		await JSRuntime.InvokeAsync<string>("getFrame", "videoFeed", CaptureWidth, CaptureHeight, "currentFrame", DotNetObjectReference.Create(this)).ConfigureAwait(false);
	}

	/// <summary>
	/// Callback target for getFrame; stores the captured frame as CapturedImageUrl for the preview
	/// or cropping step.
	/// </summary>
	[JSInvokable]
	public async Task ProcessImageAsync(string imageString)
	{
		CapturedImageUrl = imageString;
	}

	private async Task HandleCapturedImageAsync()
	{
		if (string.IsNullOrWhiteSpace(CapturedImageUrl))
			return;

		if (OnPhotoUpload.HasDelegate)
			await OnPhotoUpload.InvokeAsync(CapturedImageUrl).ConfigureAwait(false);
	}

	private async Task HandleWebCamDialogAsync(bool status)
	{
		// A false status closes the dialog and stops the feed. Otherwise the frame is grabbed
		// before the feed stops, since getFrame reads from the videoFeed element.
		if (!status)
		{
			ShowWebCamDialog = false;
			await StopVideoAsync().ConfigureAwait(false);
			return;
		}

		await CaptureFrameAsync().ConfigureAwait(false);
		await StopVideoAsync().ConfigureAwait(false);
		ShowWebCamDialog = false;

		await InvokeAsync(StateHasChanged).ConfigureAwait(false);

		// Without cropping for captures the preview dialog opens; with it, processImage runs on
		// the captured frame.
		if (!EnableCroppingForCapture)
		{
			ShowImagePreviewDialog = true;
			return;
		}

		ShowCroppingDialog = true;
		await InvokeAsync(StateHasChanged).ConfigureAwait(false);

		ShowImageLoadSpinner = true;

		await JSRuntime.InvokeVoidAsync("processImage", CapturedImageUrl, AspectRatio, FreeCrop).ConfigureAwait(false);
		ShowImageLoadSpinner = false;
	}
	private async Task HandleImagePreviewDialogAsync(bool status)
	{
		// Rejecting the preview restarts the video for a retake; accepting forwards the captured
		// image.
		if (!status)
		{
			ShowImagePreviewDialog = false;
			await StartVideoAsync().ConfigureAwait(false);
			return;
		}

		await HandleCapturedImageAsync().ConfigureAwait(false);
		ShowImagePreviewDialog = false;
	}

	private async Task<string> ConvertFileToBase64(IBrowserFile file)
	{
		// The buffer is sized to the whole file and OpenReadStream's limit is set to that size, so
		// the default 512,000-byte cap does not apply. The prefix always names JPEG whatever the
		// file type.
		byte[] buffer = new byte[file.Size];
		await file.OpenReadStream(file.Size).ReadExactlyAsync(buffer).ConfigureAwait(false);
		return "data:image/jpeg;base64, " + Convert.ToBase64String(buffer);
	}

	private async Task SubmitCroppingDialogAsync(bool status)
	{
		if (!status)
		{
			ShowCroppingDialog = false;
			return;
		}

		// Fetches the cropped result from the script, then swaps the cropping dialog for the
		// cropped-image confirmation.
		CroppedImageUrl = await JSRuntime.InvokeAsync<string>("getCroppedImage").ConfigureAwait(false);

		ShowCroppingDialog = false;
		ShowCroppedImageDialog = true;
	}

	private async Task SubmitCroppedImageAsync(bool status)
	{
		if (!status)
		{
			ShowCroppedImageDialog = false;
			return;
		}

		ShowCroppedImageDialog = false;

		// Only a confirmed crop reaches OnPhotoUpload; declining just closes the dialog.
		if (OnPhotoUpload.HasDelegate)
			await OnPhotoUpload.InvokeAsync(CroppedImageUrl).ConfigureAwait(false);
	}


	private async Task RotateCanvasLeft()
	{
		// Rotation happens in the script; the returned string is ignored.
		await JSRuntime.InvokeAsync<string>("rotateLeft").ConfigureAwait(false);
	}

	private async Task RotateCanvasRight()
	{
		await JSRuntime.InvokeAsync<string>("rotateRight").ConfigureAwait(false);
	}

	private async Task WidthChangedAsync(int width)
	{
		CaptureWidth = width;
		// Each size change recomputes AspectRatio before restarting the video at the new size.
		AspectRatio = (float)CaptureWidth / CaptureHeight;
		await StartVideoAsync().ConfigureAwait(false);
	}

	private async Task HeightChangedAsync(int height)
	{
		CaptureHeight = height;
		AspectRatio = (float)CaptureWidth / CaptureHeight;
		await StartVideoAsync().ConfigureAwait(false);
	}

	private async Task StartVideoForScannerAsync()
	{
		// Scanner dimensions overwrite the capture size and stay in effect for later captures too.
		CaptureWidth = ScannerWidth;
		CaptureHeight = ScannerHeight;
		AspectRatio = (float)CaptureWidth / CaptureHeight;
		await StartVideoAsync().ConfigureAwait(false);
	}
}
