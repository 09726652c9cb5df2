/*
 * Loads and saves evaluation templates through the examination Templates API over the injected
 * HttpClient. One template is fetched by id, and all templates come back in one list. A save posts
 * the template and deserializes the reply into a Response case-insensitively, whatever the status
 * code.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
	public class TemplateClient : ITemplateClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public TemplateClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}

		public async Task<DtoForEvaluationTemplate?> GetEvaluationTemplateAsync(int templateId)
		{
			// A JSON null body returns null, matching the nullable return type. A non-success
			// status throws HttpRequestException.
			return await httpClient.GetFromJsonAsync<DtoForEvaluationTemplate>($"examination/api/1/Templates/gettemplate?templateId={templateId}").ConfigureAwait(false);
		}

		public async Task<List<DtoForEvaluationTemplate>?> GetEvaluationTemplatesAsync()
		{
			return await httpClient.GetFromJsonAsync<List<DtoForEvaluationTemplate>?>($"examination/api/1/Templates/gettemplates").ConfigureAwait(false);
		}

		public async Task<Response> SaveEvaluationTemplateAsync(DtoForEvaluationTemplate evaluationTemplate)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/Templates/savetemplate", evaluationTemplate).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			// An empty body throws JsonException rather than returning null.
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
	}
}
