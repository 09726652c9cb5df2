/*
 * Wraps the library borrowing-limit HTTP endpoints: two GET calls read all limits or one member
 * type's limit, and a POST sends a list back and returns the server's Response. Relative paths
 * need the HttpClient's BaseAddress set.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class BorrowingLimitsClient(HttpClient httpClient) : IBorrowingLimitsClient
    {
        public async Task<IEnumerable<DtoForBookBorrowingLimits>> GetBorrowingLimitsAsync()
        {
            // A non-success status throws here; a JSON null body still comes back as null despite
            // the ! operator.
            var borrowingLimits = await httpClient.GetFromJsonAsync<List<DtoForBookBorrowingLimits>>($"library/api/1/BorrowingLimits/getborrowinglimits");
            return borrowingLimits!;
        }

        public async Task<DtoForBookBorrowingLimits> GetBorrowingLimitAsync(MemberType memberType)
        {
            // Interpolation uses the enum's ToString, so the query carries the member's name, not
            // its number.
            var borrowingLimit = await httpClient.GetFromJsonAsync<DtoForBookBorrowingLimits>($"library/api/1/BorrowingLimits/getborrowinglimit?memberType={memberType}");
            return borrowingLimit!;
        }

        public async Task<Response> SubmitBorrowingLimitsAsync(List<DtoForBookBorrowingLimits> borrowingLimits)
        {
            // The status code is not checked, so an error body is still parsed as a Response.
            var response = await httpClient.PostAsJsonAsync($"library/api/1/BorrowingLimits/submitborrowinglimits", borrowingLimits);
            var responseContent = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
            return responseContent!;
        }
    }
}
