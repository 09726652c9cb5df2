/*
 * Fetches dashboard data from the scomsinfo Dashboards API through one injected HttpClient, whose
 * header is prepared in the constructor. The GET methods let GetFromJsonAsync deserialize the
 * reply, and it throws HttpRequestException on a non-success status. The two POST methods instead
 * read the raw body and deserialize it case-insensitively, whatever the status code. Some calls
 * write any exception to the console and then rethrow it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Dashboard;
using System.Net.Http.Json;
using CYRODEX.Shared.Scoms;
using System.Text.Json;
using CYRODEX.Shared.Tenant;
using CYRODEX.Shared;

namespace CYRODEX.Client.Services.Dashboard
{
	public class DashboardClient : IDashboardClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public DashboardClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			// Runs once per instance against the injected client, before any request is sent.
			// localStorageService is passed on even when it is null, since the parameter defaults
			// to null.
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}

		public async Task<DtoForStudentsDashMatrix?> GetDashMatrixAsync(short yearId, short officeId)
		{
			try
			{
				return await httpClient.GetFromJsonAsync<DtoForStudentsDashMatrix?>($"scomsinfo/api/1/Dashboards/matrix?yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex);
				// A bare throw keeps the original stack trace after the console log, so callers
				// still see the HttpRequestException or JsonException itself.
				throw;
			}
		}
		public async Task<List<DtoForStudentInfoDisplayInDashboard>?> StudentListForDashboardAsync(StudentSearchModel searchModel)
		{
			var response = await httpClient.PostAsJsonAsync("scomsinfo/api/1/Dashboards/studentdashboard", searchModel).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			// A body of JSON null gives a null list, and an empty body makes Deserialize throw
			// JsonException.
			return JsonSerializer.Deserialize<List<DtoForStudentInfoDisplayInDashboard>?>(context, new System.Text.Json.JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
		public async Task<List<DtoForCollectionHistory>?> CollectionHistoryMatrixAsync(DtoForCollectionHistoryRequest request)
		{
			var response = await httpClient.PostAsJsonAsync("scomsinfo/api/1/Dashboards/collectionhistorymatrix", request).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<List<DtoForCollectionHistory>?>(context, new System.Text.Json.JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true			
			});
		}

		public async Task<List<DtoForScomsDashboard>?> ScomsDashboardAsync(short yearId, short officeId)
		{
			return await httpClient.GetFromJsonAsync<List<DtoForScomsDashboard>?>($"scomsinfo/api/1/Dashboards/scomsdashboard?yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
		}

		public async Task<IEnumerable<DtoForTenantBilling>?> GetTotalNoOfStudentsAsync()
		{
			try
			{
				return await httpClient.GetFromJsonAsync<IEnumerable<DtoForTenantBilling>?>($"scomsinfo/api/1/Dashboards/totalstudents").ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}

		public async Task<int> GetTotalNoOfStudentsByYearAsync(short yearId)
		{
			try
			{
				// The body must be a bare JSON number such as 42. A null body throws JsonException
				// because int cannot hold it.
				return await httpClient.GetFromJsonAsync<int>($"scomsinfo/api/1/Dashboards/totalstudentsbyyear?yearId={yearId}").ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}
	}
}
