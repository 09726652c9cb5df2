/*
 * Backs a staff sub-menu page in the mobile app. On initialization it reads the stored
 * organisation auth response, loads the staff member's HRM record through an employee-info client,
 * and picks the sub-menu to show from the HR staff-profile menu, retrying once with a rebuilt
 * client after an HTTP failure. PDF handling takes two calls: PdfExportAsync opens the previewer
 * for a URL, then OnPdfExportSubmitAsync either saves the downloaded file through the device file
 * saver or closes the dialog and removes the file from storage after a delay. Static helpers
 * resolve a type by name across loaded assemblies and keep only the parameters that type declares,
 * and device helpers read the location behind a permission prompt and check connectivity.
 */
using Blazored.LocalStorage;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Services.General;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.HRM;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Reflection;
using Allevik.Scoms.Students.Components.Students;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Mobile.Config;

namespace Allevik.Scoms.Mobile.Components.Component;

public partial class SubMenuSelectorOfStaffComponent : ComponentBase
{
    /// <summary>
    /// Replaced by a newly built StorageClient whenever a preview is dismissed in
    /// OnPdfExportSubmitAsync.
    /// </summary>
    [Inject] public CYRODEX.Client.Interface.General.IStorageClient StorageClient { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IHttpClientHelper HttpClientHelper { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    /// <summary>
    /// Overwritten on the first initialization pass with a client built on the HRM HttpClient, and
    /// overwritten again after an HTTP failure.
    /// </summary>
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
    [Inject] public SetTitleState TitleState { get; set; }
    /// <summary>
    /// When not blank, this must parse as a Guid; otherwise Guid.Parse throws FormatException,
    /// which the general catch turns into a toast.
    /// </summary>
    [Parameter] public string SubMenuId { get; set; }

    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public StaffMainDto EmployeeInfo { get; set; }
    public bool ShowSpinner { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public string ApplicationUrl { get; set; }
    public string MainMenuUrl { get; set; }
    /// <summary>
    /// Set together with PdfUrl by PdfExportAsync; OnPdfExportSubmitAsync reads PdfUrl and clears
    /// this flag on every path.
    /// </summary>
    public bool ShowPdfPreviewerDialog { get; set; }
    public string PdfUrl { get; set; }
    protected override async Task OnInitializedAsync()
    {
        // Caps the loop at two passes: the first HttpRequestException sets this and retry, and the
        // second reports the error and breaks. On the retry pass it also stops the helper's client
        // from replacing the rebuilt one.
        bool hasUnauthorizedRetry = false;
        bool retry = false;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                if (!hasUnauthorizedRetry)
                {
                    var client = await HttpClientHelper.GetHttpClient(Apis.Hrm).ConfigureAwait(false);
                    EmployeeInfoClient = new EmployeeInfoClient(client);
                }
                // If the stored profile or its StaffId is null, .Value throws
                // InvalidOperationException, which goes to the general catch as a toast and is not
                // retried.
                EmployeeInfo = await EmployeeInfoClient.EmployeeInfoAsync((AuthResponse?.ScomsStaffProfile?.StaffId).Value).ConfigureAwait(false);
                ApplicationUrl = MenuService.GetApplicationUrl("hr");
                MainMenuUrl = MenuService.GetMainMenuUrl("hr", "staffProfile");
                // With a blank SubMenuId this takes the first of the HR staffProfile sub-menus, or
                // null when that list is null or empty.
                SubMenu = !string.IsNullOrWhiteSpace(SubMenuId) ? MenuService.GetSubMenu(ApplicationUrl, MainMenuUrl, Guid.Parse(SubMenuId)) : MenuService.GetSubMenus(ApplicationUrl, MainMenuUrl)?.FirstOrDefault();
            }
            catch (HttpRequestException ex)
            {
                // The break leaves the loop without checking retry; finally still runs first.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
                // The rebuilt client sends the stored token as a Bearer header against the HRM
                // base URL, and the next pass uses it.
                HttpClient client = new HttpClient();
                client.BaseAddress = new(ScomsMobileConfig.ApiUrls.HrmApi);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthResponse?.Token);
                EmployeeInfoClient = new EmployeeInfoClient(client,LocalStorageService);
            }
            catch (Exception ex)
            {
                // Any non-HTTP error is shown once and never retried, because retry stays false.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every pass, so the spinner goes off between a failed pass and the retry,
                // then back on when the retry starts.
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// For example, type "A.B" and componentName "C" resolve "A.B.C".
    /// </summary>
    internal static Type GetType(string type, string componentName)
    {
        string typeName = $"{type}.{componentName}";
        return ResolveType(typeName);
    }

    /// <summary>
    /// Loads the module assembly named by the longest namespace prefix of the type name, then
    /// searches every loaded assembly and takes the first one that defines the full type name.
    /// Returns null when none does.
    /// </summary>
    private static Type ResolveType(string typeName)
    {
        // For "A.B.C" this tries to load "A.B.C", then "A.B", then "A", stopping at the first
        // success. An IOException, which includes a missing file, moves on to the shorter prefix,
        // and other exceptions propagate.
        for (var name = typeName; name.Contains('.'); name = name[..name.LastIndexOf('.')])
            try { Assembly.Load(name); break; } catch (IOException) { }
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();

        // The result is the first non-null match in the order GetAssemblies returns.
        return assemblies
            .Select(assembly => assembly.GetType(typeName))
            .FirstOrDefault(type => type != null);
    }

    /// <summary>
    /// Keeps the parameters that the resolved type declares.
    /// </summary>
    internal static Dictionary<string, object> DeclaredParameters(Type type, Dictionary<string, object> parameters)
        => parameters.Where(p => type.GetProperties().Any(x => x.Name == p.Key && x.IsDefined(typeof(ParameterAttribute)))).ToDictionary(p => p.Key, p => p.Value);
    
    /// <summary>
    /// Only sets state and re-renders; the download or removal waits for the dialog's answer in
    /// OnPdfExportSubmitAsync.
    /// </summary>
    private async Task PdfExportAsync(string pdfUrl)
    {
        try
        {
            PdfUrl = pdfUrl;
            ShowPdfPreviewerDialog = true;
            // InvokeAsync runs StateHasChanged on the component's dispatcher.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// A false status means the preview was dismissed: the dialog closes and the stored file is
    /// scheduled for removal.
    /// </summary>
    private async Task OnPdfExportSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPdfPreviewerDialog = false;
            var httpClient = await HttpClientHelper.GetHttpClient(Apis.StorageApi).ConfigureAwait(false);
            StorageClient = new StorageClient(httpClient);
            // The locals capture the client and URL now, so the delayed removal is unaffected if
            // PdfUrl or StorageClient change later.
            var storageClient = StorageClient;
            var pdfUrlToRemove = PdfUrl;
            // Not awaited, so the method returns at once and the removal runs about five seconds
            // later; its outcome does not reach the toast service.
            Task.Run(async () =>
            {
                await Task.Delay(5000);
                await storageClient.RemoveFileAsync(pdfUrlToRemove).ConfigureAwait(false);
            });
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            return;
        }

        try
        {
            // This client has no base address, so PdfUrl must be an absolute URL.
            HttpClient client = new HttpClient();
            var pdfResponse = await client.GetAsync(PdfUrl).ConfigureAwait(false);

            // A non-success status shows no toast; only the finally block closes the dialog.
            if (pdfResponse.IsSuccessStatusCode)
            {
                var pdfBytes = await pdfResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                using var stream = new MemoryStream(pdfBytes);
                // The file saver lets the user choose where to save, with "export.pdf" as the
                // suggested name.
                var saveResult = await FileSaver.Default.SaveAsync("export.pdf", stream).ConfigureAwait(false);

                if (saveResult.IsSuccessful)
                {
                    ToastService.ShowSuccess("PDF downloaded successfully.");
                }
                else
                {
                    ToastService.ShowError("Failed to download.");
                }
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Closes the dialog whether the save succeeded, failed or threw.
            ShowPdfPreviewerDialog = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns null when permission is not granted, no location is returned, or any exception is
    /// caught; only the last two cases show a toast.
    /// </summary>
    private async Task<GeolocationPosition> GetCurrentLocationAsync()
    {
        try
        {
            // The permission check and request run on the main thread, which MAUI requires for
            // permission prompts.
            var locationStatus = await MainThread.InvokeOnMainThreadAsync(async () =>
             {
                 var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                 if (status != PermissionStatus.Granted)
                 {
                     status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                 }
                 return status;
             });
            if (locationStatus == PermissionStatus.Granted)
            {
                var location = await Geolocation.GetLocationAsync().ConfigureAwait(false);
                if (location != null)
                {
                    return new GeolocationPosition()
                    {
                        TimeStamp = location.Timestamp.ToUnixTimeMilliseconds(),
                        Coordinates = new GeolocationCoordinates()
                        {
                            Latitude = location.Latitude,
                            Longitude = location.Longitude,
                            Altitude = location.Altitude,
                            Accuracy = location.Accuracy,
                            Speed = location.Speed
                        }
                    };
                }
                else
                {
                    ToastService.ShowError("Failed to get current location. Please ensure that location services are enabled.");
                }
            }
        }
        catch (FeatureNotEnabledException)
        {
            ToastService.ShowError("Location services are not enabled. Please enable it in your device settings.");
        }
        catch (PermissionException)
        {
            ToastService.ShowError("Location permission is denied. Please enable it in your device settings.");
        }
        catch (Exception)
        {
            ToastService.ShowError("Failed to get current location. Please ensure that location services are enabled.");
        }

        return null;
    }

    private async Task<bool> CheckInternetAsync()
    {
        // Only full Internet access counts; constrained, local-only or no access all return false.
        return Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}
