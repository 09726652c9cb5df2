/*
 * Wraps the examination MarkProcessing API for entering, reading, deleting and moving subject
 * marks, and for creating and tracking mark-processing requests. The writes post or put a DTO and
 * deserialize whatever body comes back into a Response, matching property names
 * case-insensitively. The reads build query strings from short ids. The two request-tracking reads
 * go through GetFromJsonOrAsync and turn NotFound or NoContent into null or an empty sequence
 * instead of an error. Every method shares the one HttpClient, so the header set in the
 * constructor applies to each call.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
	public class MarkProcessingClient : IMarkProcessingClient
	{
		private readonly HttpClient httpClient;
		private readonly ILocalStorageService localStorageService;
		public MarkProcessingClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
		{
			this.httpClient = httpClient;
			this.localStorageService = localStorageService;
			HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
		}
		public async Task<Response> SubmitMarkAsync(DtoForStudentMarkEntry markEntry)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/MarkProcessing/submitmarkprocessing", markEntry).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			// Deserialize returns null for a body of JSON null despite the non-nullable Response
			// type. It throws JsonException on an empty or non-JSON body.
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
		
		public async Task<DtoForStudentMarkEntry?> GetMarksAsync(
			short classId, short sectionId, short examTypeId, short subjectId, short yearId, short officeId, bool isOptional = false, bool fromEvaluation = false)
		{
			// The bools interpolate as True or False, so the defaults send
			// isOptional=False&fromEvaluation=False. A non-success status throws
			// HttpRequestException from GetFromJsonAsync.
			return await httpClient.GetFromJsonAsync<DtoForStudentMarkEntry>($"examination/api/1/MarkProcessing/getmarkprocessing?classId={classId}&sectionId={sectionId}&examTypeId={examTypeId}&subjectId={subjectId}&yearId={yearId}&officeId={officeId}&isOptional={isOptional}&fromEvaluation={fromEvaluation}").ConfigureAwait(false);
		}

		public async Task<Response> MarkProcessingAsync(DtoForMarkProcessing markProcessing)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/MarkProcessing/markprocessing", markProcessing).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}

		public async Task<Response> DeleteSubjectMarksAsync(DtoForDeleteMark markProcessing)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/MarkProcessing/deletesubjectmark", markProcessing).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}

		public async Task<Response> MoveStudentSubjectMarkAsync(DtoForMoveSubjectMark moveSubjectMark)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/MarkProcessing/movemarks", moveSubjectMark).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}

		public async Task<List<MarkSheetProcessNotificationsDto>> GetMarkSheetProcessNotifications(short yearId, short officeId)
		{
			// Unlike the request-tracking reads, a NotFound here is not caught and surfaces as
			// HttpRequestException.
			return await httpClient.GetFromJsonAsync<List<MarkSheetProcessNotificationsDto>>($"examination/api/1/MarkProcessing/getmarksheetnotifications?yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
		}

		public async Task<DtoForMarkProcessing?> GetMarkProcessingStatusAsync(Guid requestId)
		{
			try
			{
				// requestId is interpolated in the Guid's default form of 32 hex digits with
				// hyphens.
				return await httpClient.GetFromJsonOrAsync<DtoForMarkProcessing>($"examination/api/1/MarkProcessing/processingrequeststatus?requestId={requestId}", null).ConfigureAwait(false);
			}
			catch(HttpRequestException ex)
			{
				// NotFound and NoContent both map to null, so callers can treat a missing status
				// as an ordinary result.
				if (ex.StatusCode == HttpStatusCode.NotFound ||
					ex.StatusCode == HttpStatusCode.NoContent)
				{	
					return null;
				}
				else
				{
					// The wrapper has an empty message and no StatusCode of its own. The original
					// status and message are only on InnerException.
					throw new HttpRequestException("", ex);
				}
			}			
		}

		public async Task<IEnumerable<DtoForMarkProcessing>> MarkProcessingRequestsAsync(short yearId, short officeId, short examTypeId)
		{
			try
			{
				// Passes an empty sequence as the helper's second argument, which matches what the
				// catch block returns for NotFound or NoContent.
				return await httpClient.GetFromJsonOrAsync<IEnumerable<DtoForMarkProcessing>>($"examination/api/1/MarkProcessing/processingrequests?yearId={yearId}&officeId={officeId}&examTypeId={examTypeId}", Enumerable.Empty<DtoForMarkProcessing>()).ConfigureAwait(false);
			}
			catch (HttpRequestException ex)
			{
				if (ex.StatusCode == HttpStatusCode.NotFound ||
					ex.StatusCode == HttpStatusCode.NoContent)
				{
					// Handle the case where no content is found
					return Enumerable.Empty<DtoForMarkProcessing>();
				}
				else
				{
					// As above, the status code lives only on the InnerException of the thrown
					// wrapper.
					throw new HttpRequestException("An error occurred while processing the request.", ex);
				}
			}
		}

		public async Task<Response> MarkProcessingStatusUpdateAsync(DtoForMarkProcessing markProcessing)
		{
			// This is the only write in the class sent as PUT. Its reply body is handled like the
			// POSTs.
			var response = await httpClient.PutAsJsonAsync("examination/api/1/MarkProcessing/updatestatus", markProcessing).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
		public async Task<Response> MarkProcessIndividualStudentAsync(DtoForMarkProcessing markProcessing)
		{
			var response = await httpClient.PostAsJsonAsync("examination/api/1/MarkProcessing/processindividualstudent", markProcessing).ConfigureAwait(false);
			var context = await response.Content.ReadAsStringAsync();
			return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
			{
				PropertyNameCaseInsensitive = true
			});
		}
	}
}
