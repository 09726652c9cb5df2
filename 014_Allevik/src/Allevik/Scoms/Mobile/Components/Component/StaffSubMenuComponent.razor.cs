// Ignore Spelling: Blazored

using Blazored.LocalStorage;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.HRM.Components.Profile;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using Allevik.Scoms.Utilities.Components.Conversation;
using Allevik.Scoms.Utilities.Components.Meeting;
using System.Net.Http;
using System.Reflection;

namespace Allevik.Scoms.Mobile.Components.Component
{
	public partial class StaffSubMenuComponent : ComponentBase
	{
		#region Injectables

		/// <summary>
		/// Used only to delete the temporary PDF file after the user cancels the preview.
		/// </summary>
		[Inject]
		public IStorageClient StorageClient { get; set; } = default!;

		[Inject]
		public NavigationManager NavigationManager { get; set; } = default!;

		[Inject]
		public IToastService ToastService { get; set; } = default!;

		[Inject]
		public ILocalStorageService LocalStorageService { get; set; } = default!;

		[Inject]
		public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;

		#endregion Injectables

		#region Parameters

		/// <summary>
		/// When not blank, this must parse as a Guid; otherwise Guid.Parse throws during
		/// initialization, and the exception message is shown as an error toast.
		/// </summary>
		[Parameter]
		public string? SubMenuId { get; set; }

		#endregion Parameters

		#region Properties

		private DtosForOrgnAuthResponse? AuthResponse { get; set; }
		private bool ShowSpinner { get; set; }
		private DtoForSubMenus? SubMenu { get; set; }
		private string? ApplicationUrl { get; set; }
		private string? MainMenuUrl { get; set; }
		private bool ShowPdfPreviewerDialog { get; set; }
		private string? PdfUrl { get; set; }

		#endregion Properties

		/// <summary>
		/// Loads the organisation info from local storage and resolves the "hr" application URL and
		/// its "staffProfile" main menu URL, which then select the sub menu. The spinner is turned
		/// off in finally, so it clears even when a step throws.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			try
			{
				ShowSpinner = true;

				AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

				ApplicationUrl = MenuService.GetApplicationUrl("hr");
				MainMenuUrl = MenuService.GetMainMenuUrl("hr", "staffProfile");

				// With SubMenuId blank or null, the first sub menu of the main menu is used, or
				// null when that list is null or empty. Otherwise the sub menu with that Guid is
				// looked up.
				SubMenu = !string.IsNullOrWhiteSpace(SubMenuId) ? MenuService.GetSubMenu(ApplicationUrl, MainMenuUrl, Guid.Parse(SubMenuId)) : MenuService.GetSubMenus(ApplicationUrl, MainMenuUrl)?.FirstOrDefault();
			}
			catch (Exception ex)
			{
				ToastService.ShowError(ex.Message);
			}
			finally
			{
				ShowSpinner = false;
			}
		}

		/// <summary>
		/// Joins the namespace and the component name with a dot, so "A.B" and "C" resolve the type
		/// "A.B.C".
		/// </summary>
		private static Type? GetType(string type, string componentName) => ResolveType($"{type}.{componentName}");

		private static Type? ResolveType(string typeName)
		{
			// The module assembly is named by the longest namespace prefix of the type name; it is
			// loaded first, since a module whose types nothing has used yet is not loaded.
			for (var name = typeName; name.Contains('.'); name = name[..name.LastIndexOf('.')])
				try { Assembly.Load(name); break; } catch (IOException) { }
			// For "A.B.C", the loop above tries to load "A.B.C" and then "A.B"; a name without a
			// dot is never tried. Only IOException is swallowed, so any other load failure
			// propagates. The first loaded assembly that defines the full name wins, and null is
			// returned when none does.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			return assemblies.Select(assembly => assembly.GetType(typeName)).FirstOrDefault(type => type != null);
		}

		/// <summary>
		/// Keeps the parameters that the resolved type declares.
		/// </summary>
		private static Dictionary<string, object?> DeclaredParameters(Type? type, Dictionary<string, object?> parameters)
			=> parameters.Where(p => type?.GetProperties().Any(x => x.Name == p.Key && x.IsDefined(typeof(ParameterAttribute))) == true).ToDictionary(p => p.Key, p => p.Value);

		/// <summary>
		/// Stores the URL and opens the previewer dialog. The user's choice in that dialog arrives
		/// later through OnPdfExportSubmitAsync, which reads the same PdfUrl.
		/// </summary>
		private async Task PdfExportAsync(string pdfUrl)
		{
			try
			{
				PdfUrl = pdfUrl;
				ShowPdfPreviewerDialog = true;
				// The rerender is routed through InvokeAsync so the dialog flag reaches the UI
				// from whatever context this continues on.
				await InvokeAsync(StateHasChanged).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				ToastService.ShowError(ex.Message);
			}
		}

		/// <summary>
		/// A false status means the preview was cancelled. A true status downloads the PDF at
		/// PdfUrl and offers it to the user as "export.pdf".
		/// </summary>
		private async Task OnPdfExportSubmitAsync(bool status)
		{
			if (!status)
			{
				ShowPdfPreviewerDialog = false;
				// A cancelled preview closes the dialog at once, and the file at PdfUrl is removed
				// about 5 seconds later in the background. PdfUrl is read when the dialog closes,
				// not when that delay ends.
				var cancelledPdfUrl = PdfUrl;
				_ = Task.Run(async () =>
				{
					await Task.Delay(5000);
					await StorageClient.RemoveFileAsync(cancelledPdfUrl).ConfigureAwait(false);
				});
				await InvokeAsync(StateHasChanged).ConfigureAwait(false);
				return;
			}
			try
			{
				var httpClient = new HttpClient();
				// A non-success HTTP status shows no toast; the dialog simply closes in the
				// finally block.
				if ((await httpClient.GetAsync(PdfUrl).ConfigureAwait(false)) is HttpResponseMessage response && response.IsSuccessStatusCode)
				{
					var pdfBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					MemoryStream stream = new(pdfBytes);
					// The save result decides the toast, so a user who dismisses the save picker
					// sees the failure message.
					if ((await FileSaver.Default.SaveAsync("export.pdf", stream).ConfigureAwait(false)) is FileSaverResult result && result.IsSuccessful)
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
				// Runs after a success, a failed save or an exception, so the dialog always closes
				// on this path.
				ShowPdfPreviewerDialog = false;
				await InvokeAsync(StateHasChanged).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Returns null when permission is not granted, without any toast. Permission checks and
		/// requests are made on the main thread, while the location fix itself is not.
		/// </summary>
		private async Task<GeolocationPosition?> GetCurrentLocationAsync()
		{
			try
			{
				var status = await MainThread.InvokeOnMainThreadAsync(async () =>
				{
					var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
					if (status != PermissionStatus.Granted)
					{
						status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
					}
					return status;
				});
				if (status == PermissionStatus.Granted)
				{
					if ((await Geolocation.GetLocationAsync().ConfigureAwait(false)) is Location location)
					{
						// Location.Timestamp is converted to milliseconds since the Unix epoch, so
						// 1 second past the epoch becomes 1000.
						return new GeolocationPosition
						{
							TimeStamp = location.Timestamp.ToUnixTimeMilliseconds(),
							Coordinates = new GeolocationCoordinates
							{
								Latitude = location.Latitude,
								Longitude = location.Longitude,
								Altitude = location.Altitude,
								Accuracy = location.Accuracy,
								Speed = location.Speed,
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

		/// <summary>
		/// Only full Internet access counts as online; constrained, local-only or unknown access
		/// all return false.
		/// </summary>
		private async Task<bool> CheckInternetAsync()
		{
			var current = Connectivity.NetworkAccess;
			return current == NetworkAccess.Internet;
		}

		/// <summary>
		/// Opens the URL through the platform launcher, outside this component's navigation.
		/// </summary>
		private static async Task NavigateToAsync(string url) => await Launcher.OpenAsync(url).ConfigureAwait(false);
	}
}
