/*
 * Saves and loads a student's subject selection through the examination SubjectSelection API,
 * using the injected HttpClient whose header is set up in the constructor.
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
	public class SubjectSelectionClient : ISubjectSelectionClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public SubjectSelectionClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}

		public async Task<Response> SubmitSubjectSelectionAsync(DtoForStudentSubject studentSubject)
		{
			// The leading slash makes this path resolve from the root of the BaseAddress host. The
			// GET below is resolved relative to the BaseAddress path instead.
			var response = await httpClient.PostAsJsonAsync("/examination/api/1/SubjectSelection/submitselection", studentSubject).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}

		public async Task<DtoForStudentSubject?> GetStudentSubjectAsync(int yearId, int officeId, short classId, short subjectId, short sectionId = 0)
		{
			// yearId and officeId are int here while the other ids are short. sectionId defaults
			// to 0 and is always sent.
			return await httpClient.GetFromJsonAsync<DtoForStudentSubject?>($"examination/api/1/SubjectSelection/getstudentselection?yearId={yearId}&officeId={officeId}&classId={classId}&subjectId={subjectId}&sectionId={sectionId}").ConfigureAwait(false);
		}
	}
}
