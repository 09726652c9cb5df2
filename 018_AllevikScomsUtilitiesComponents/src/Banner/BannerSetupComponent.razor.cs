/*
 * Manages up to three banner images in a Blazor component: it lists stored banners, uploads new
 * ones and deletes chosen ones through the injected storage client, reporting outcomes with
 * toasts. On start it resolves the sub-menu from the route parameters and loads the banner list.
 * Uploads come either from a captured data URL or from a picked file, and both build the same
 * multipart request before refreshing the list. Deletion is two-step: a button stores the target
 * URL and opens a confirmation dialog, whose answer triggers the removal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Services.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Text.Json;

namespace Allevik.Scoms.Utilities.Components.Banner
{
    public partial class BannerSetupComponent
    {
        [Inject] public IStorageClient StorageClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }


        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }


        /// <summary>
        /// Null until the first fetch completes; the add-button check and the rendered list read
        /// it.
        /// </summary>
        public List<string>? BannerList { get; set; }
        public bool ShowSpinner { get; set; }
        public DtoForSubMenus SubMenu { get; set; }

        public bool ShowDeleteConfirmation { get; set; }
        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
        public string? DeleteConfirmationPrimaryBtnText {get; set;}
        /// <summary>
        /// Holds the URL chosen in OnDeleteBtnClicked until the confirmation dialog answers.
        /// </summary>
        public string? ImageUrlForDelete { get; set; }

        public bool ShowEntryDialog { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Allows exactly one extra pass: an HttpRequestException that escapes the try sets
            // retry, and a second one is reported and ends the loop.
            var hasUnauthorizedRetry = false;
            bool retry;

            do
            {
                retry = false;

                try
                {
                    ShowSpinner = true;

                    // The parameters are passed with a leading slash, so "admin" becomes "/admin".
                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                    await RefreshBannersAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException httpEx)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(httpEx, ToastService);
                        break;
                    }

                    retry = true;
                    hasUnauthorizedRetry = true;

                }
                catch (Exception ex)
                {
                    // Other exceptions are shown without retrying, since retry stays false.
                    ToastService.ShowError(ex.Message, true);
                }
                finally
                {
                    ShowSpinner = false;
                }

            } while (retry == true);
            
        }


        private async Task RefreshBannersAsync()
        {
            try
            {
                ShowSpinner = true;
                BannerList = await StorageClient.FetchFilesAsync("Banner").ConfigureAwait(false);
            }
            catch(HttpRequestException httpReqEx)
            {
                HandleException.HttpRequestException(httpReqEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // The awaits use ConfigureAwait(false), so the re-render is marshalled back to the
                // renderer's dispatcher instead of calling StateHasChanged directly.
                InvokeAsync(StateHasChanged);
            }
        }

        private void OnAddBannerBtnClicked()
        {
            ShowEntryDialog = true;
        }

        private bool DisableAddBannerBtn()
        {
            // A lifted comparison: a null list yields false, so adding stays enabled before
            // loading; three banners yield true and disable it.
            return BannerList?.Count >= 3;
        }

        /// <summary>
        /// Resets the dialog button each time, because a previous failed delete may have left it
        /// relabelled.
        /// </summary>
        private void OnDeleteBtnClicked(string imageUrl)
        {
            ShowDeleteConfirmation = true;
            DisableDeleteConfirmationPrimaryBtn = false;
            DeleteConfirmationPrimaryBtnText = "Delete";
            ImageUrlForDelete = imageUrl;
        }

        private async Task SubmitDeleteConfirmationDialogAsync(bool status)
        {
            // A false status means the user cancelled, so the dialog closes without contacting
            // storage.
            if (!status)
            {
                ShowDeleteConfirmation = false;
                return;
            }

            try
            {
                DisableDeleteConfirmationPrimaryBtn = true;
                DeleteConfirmationPrimaryBtnText = "Deleting...";

                await StorageClient.RemoveFileAsync(ImageUrlForDelete).ConfigureAwait(false);
                // The list is refetched only after removal succeeds, so the page shows what
                // storage now holds.
                await RefreshBannersAsync().ConfigureAwait(false);
                ToastService.ShowSuccess("Banner deleted successfully.");
                // Closing happens only on success; on an exception the dialog stays open and the
                // finally block re-enables the button for another try.
                ShowDeleteConfirmation = false;
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                DisableDeleteConfirmationPrimaryBtn = false;
                DeleteConfirmationPrimaryBtnText = "Delete";
            }
        }

        private async Task OnCaptureAsync(string fileUrl)
        {
            ShowEntryDialog = false;

            try
            {
                var dataContext = new MultipartFormDataContent();

                // Takes the part after the first comma of a data URL, e.g.
                // "data:image/jpeg;base64,/9j/4A" gives "/9j/4A"; a string without a comma throws
                // and is shown as an error toast.
                var base64Payload = fileUrl.Split(',')[1];
                var bytes = Convert.FromBase64String(base64Payload);
                // The last argument makes the buffer publicly visible; the stream wraps the
                // decoded bytes without copying them again.
                var stream = new MemoryStream(bytes, 0, bytes.Length, true, true);

                var fileContent = new StreamContent(stream);

                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");

                // The form field name is passed already quoted, so the header carries
                // name="files".
                dataContext.Add(fileContent, "\"files\"", "banner.png");

                // Each upload gets a fresh GUID as its value, so two uploads never share one.
                var uploadRequest = new DtoForFileUpload
                {
                    RequestFor = FileRequestFor.Banner,
                    Value = Guid.NewGuid().ToString(),
                };

                // The metadata travels as a second form part holding JSON, next to the file part.
                dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

                var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Banner upload successfully!");
                    ShowEntryDialog = false;

                    await RefreshBannersAsync().ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message, true);
                }
            }
            catch (HttpRequestException rex)
            {
                HandleException.HttpRequestException(rex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }

        private async Task UploadImageAsync(InputFileChangeEventArgs e)
        {
            ShowEntryDialog = false;

            try
            {
                // The limit is in bytes, about 10 MB; OpenReadStream throws once a larger file is
                // read, and the general catch turns that into a toast.
                int maxFileSize = 10_240_000;
                // Reading more than ten selected files throws; only the first one is uploaded.
                var file = e.GetMultipleFiles(10).FirstOrDefault();

                var dataContext = new MultipartFormDataContent();

                var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));

                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);

                dataContext.Add(fileContent, "\"files\"", file.Name);

                var uploadRequest = new DtoForFileUpload
                {
                    RequestFor = FileRequestFor.Banner,
                    Value = Guid.NewGuid().ToString(),
                };

                dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

                var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Banner upload successfully!");
                    ShowEntryDialog = false;

                    await RefreshBannersAsync().ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message, true);
                }
            }
            catch (HttpRequestException rex)
            {
                HandleException.HttpRequestException(rex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }

        }
    }
}
