/*
 * Reads and saves school attendance through the examination Attendance API. Two
 * GetSchoolAttendanceAsync overloads fetch lists, one by exam type and one by a date range. Both
 * filter by class, office and year, plus an optional section. SubmitAttendanceAsync posts the
 * edited list back and deserializes the reply into a Response, whatever the status code.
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
	public class SchoolAttendanceClient : ISchoolAttendanceClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public SchoolAttendanceClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}

		public async Task<List<DtoForSchoolAttendance>?> GetSchoolAttendanceAsync(short yearId, short examTypeId, short classId, short officeId, short sectionId = 0)
		{
			// sectionId defaults to 0 and is always sent, so the query ends in sectionId=0 when
			// the caller omits it.
			return await httpClient.GetFromJsonAsync<List<DtoForSchoolAttendance>?>($"examination/api/1/Attendance/schoolattendance?yearId={yearId}&examTypeId={examTypeId}&classId={classId}&officeId={officeId}&sectionId={sectionId}").ConfigureAwait(false);
		}

		public async Task<Response> SubmitAttendanceAsync(List<DtoForSchoolAttendance> attendanceList)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/Attendance/submitattendance", attendanceList).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}

		public async Task<List<DtoForSchoolAttendance>?> GetSchoolAttendanceAsync(string fromDate, string toDate, short classId, 
			short officeId, short yearId, short sectionId = 0)
		{
			// fromDate and toDate are inserted exactly as given, with no URL escaping. They must
			// already be in a form the server parses and must contain no & or spaces.
			return await httpClient.GetFromJsonAsync<List<DtoForSchoolAttendance>?>($"examination/api/1/Attendance/schoolattendancefromdailyattendance?" +
				$"fromDate={fromDate}&toDate={toDate}&classId={classId}&officeId={officeId}&yearId={yearId}&sectionId={sectionId}").ConfigureAwait(false);
		}
	}
}
