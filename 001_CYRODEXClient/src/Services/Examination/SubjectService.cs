/*
 * Manages subjects through the examination Subjects API: saving one, listing all or by level,
 * fetching one by id, listing subjects with marks for entry, and moving subjects to the next year.
 * The reads rely on GetFromJsonAsync, which throws HttpRequestException on a non-success status.
 * The two POSTs deserialize whatever body comes back into a Response.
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
	public class SubjectService : ISubjectService
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public SubjectService(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}

		public async Task<Response> SubmitSubjectAsync(DtoForSubject subject)
		{
			// Like the move below, this POST path starts with a slash. It therefore resolves from
			// the host root of BaseAddress, unlike the relative GET paths.
			var response = await httpClient.PostAsJsonAsync("/examination/api/1/Subjects/submitsubject", subject).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
		public async Task<List<DtoForSubject>?> SubjectsAsync()
		{
			return await httpClient.GetFromJsonAsync<List<DtoForSubject>?>($"examination/api/1/Subjects/subjects").ConfigureAwait(false);
		}
		/// <summary>
		/// Overloads the parameterless SubjectsAsync; passing a levelId switches to the
		/// subjectsbylevel endpoint.
		/// </summary>
		public async Task<List<DtoForSubject>?> SubjectsAsync(short levelId)
		{
			return await httpClient.GetFromJsonAsync<List<DtoForSubject>?>($"examination/api/1/Subjects/subjectsbylevel?levelId={levelId}").ConfigureAwait(false);
		}
		public async Task<DtoForSubject?> SubjectAsync(short id)
		{
			return await httpClient.GetFromJsonAsync<DtoForSubject?>($"examination/api/1/Subjects/subject?Id={id}").ConfigureAwait(false);
		}

		public async Task<List<DtoForSubjectsWithMark>> SubjectsForMarkEntryAsync(short classId, short examTypeId, short yearId)
		{
			// The return type is not nullable, yet a JSON null body still yields null.
			return await httpClient.GetFromJsonAsync<List<DtoForSubjectsWithMark>>($"examination/api/1/Subjects/subjectsbymarkentry?classId={classId}&examTypeId={examTypeId}&yearId={yearId}").ConfigureAwait(false);
		}

		public async Task<Response> MoveSubjectsToNextYearAsync(DtoForMoveRecords moveRecords)
		{
			var result = await httpClient.PostAsJsonAsync("/examination/api/1/Subjects/movesubjectstonextyear", moveRecords).ConfigureAwait(false);
			var context = await result.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}

	}
}
