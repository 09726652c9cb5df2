/*
 * Submits and fetches symbol numbers through the examination SymbolNo API. A submit posts the list
 * and deserializes whatever body comes back into a Response. A fetch maps NotFound to null and
 * rethrows any other HTTP failure as a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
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
	public class SymbolNoClient : ISymbolNoClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public SymbolNoClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}
		public async Task<Response> SubmitSymbolNoAsync(List<DtoForSymbolNo> symbolNos)
		{
			var response = await httpClient.PostAsJsonAsync("/examination/api/1/SymbolNo/submitsymbolno", symbolNos).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
		public async Task<List<DtoForSymbolNo>?> GetSymbolNoAsync(
			short yearId, short officeId, short examTypeId, short classId, short sectionId = 0)
		{
			try
			{
				// The section key is sent in lowercase as sectionid, unlike the other keys.
				// sectionId defaults to 0.
				return await httpClient.GetFromJsonAsync<List<DtoForSymbolNo>?>($"examination/api/1/SymbolNo/getsymbolno?yearId={yearId}&officeId={officeId}&examTypeId={examTypeId}&classId={classId}&sectionid={sectionId}").ConfigureAwait(false);
			}
			catch (HttpRequestException ex)
			{
				// Only HttpRequestException is caught. A malformed body's JsonException passes
				// through unchanged.
				if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
				{
					return null;
				}
				else
				{
					// The new Exception keeps only the message, so callers cannot catch
					// HttpRequestException or read its StatusCode from this method.
					throw new Exception(ex.Message);
				}
			}
		}
	}
}
