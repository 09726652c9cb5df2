/*
 * Posts result-publishing and grade-sheet-issue requests to the examination Published API over the
 * injected, header-prepared HttpClient. Each method serializes its DTO as JSON, reads the reply
 * body as a string whatever the status code, and deserializes it case-insensitively into a
 * Response.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
	public class PublishedClient : IPublishedClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public PublishedClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}
		

		public async Task<Response> PublishResultAsync(DtoForResultPublish resultPublish)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/Published/publishresult", resultPublish).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			// Case-insensitive matching lets camelCase JSON fields fill PascalCase Response
			// properties. An empty body throws JsonException, and a JSON null returns null.
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
		public async Task<Response> GradeSheetIssueAsync(DtoForGradeSheetIssue gradeSheetIssue)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/Published/issuegradesheet", gradeSheetIssue).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
	}
}
