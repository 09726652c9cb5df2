using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Blazored.LocalStorage;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Shared.Services.Library
{
    /// <summary>
    /// Every method awaits with ConfigureAwait(false), so code after an await may run off the
    /// Blazor synchronization context.
    /// </summary>
    public class BookRequestClient : IBookRequestClient
    {

        /// <summary>
        /// Relative URLs below resolve against this client's BaseAddress, which must be set by
        /// whoever supplies the HttpClient.
        /// </summary>
        HttpClient httpClient;

        public BookRequestClient(HttpClient httpClient) => this.httpClient = httpClient;

        /// <summary>
        /// Retrieves a collection of book requests for a specific member by utilizing an HTTP GET request to the API's BookRequest/GetBookRequests endpoint.
        /// </summary>
        public async Task<IEnumerable<DtoForBookRequest>> GetBookRequestsAsync(int memberId, MemberType memberType)
        {
            // Connect to the backend component and GET BookRequests
            string url = $"library/api/1/BookRequest/GetBookRequests?memberId={memberId}&memberType={memberType}";
            // GetFromJsonAsync throws HttpRequestException on a non-success status, while a JSON
            // null body yields null, which the null-forgiving operator below does not guard
            // against.
            var bookRequest = await httpClient.GetFromJsonAsync<IEnumerable<DtoForBookRequest>>(url).ConfigureAwait(false);
            return bookRequest!;
        }

        /// <summary>
        /// Retrieves the details for a book request by utilizing an HTTP GET request to the API's BookRequest/GetBookRequest endpoint.
        /// </summary>
        public async Task<DtoForBookRequest> GetBookRequestAsync(int requestId)
        {
            // Connect to the backend component and GET BookRequest details
            var response = await httpClient.GetFromJsonAsync<DtoForBookRequest>($"library/api/1/BookRequest/GetBookRequest?requestId={requestId}").ConfigureAwait(false);
            return response!;
        }

        /// <summary>
        /// Retrieves a collection of book requests by utilizing an HTTP POST request to the API's BookRequest/GetBookRequests endpoint.
        /// </summary>
        public async Task<IEnumerable<DtoForBookRequest>> GetBookRequestsAsync(BookRequestFilter requestFilter)
        {
            // Connect to the backend component and POST BookRequests
            var response = await httpClient.PostAsJsonAsync("library/api/1/BookRequest/GetBookRequests", requestFilter).ConfigureAwait(false);
            // The reply body is read without checking the status code, so an error reply is parsed
            // as a request list, and a JSON null comes back as null despite the non-null return
            // type.
            var result = await response.Content.ReadFromJsonAsync<IEnumerable<DtoForBookRequest>>().ConfigureAwait(false);
            return result!;
        }

        /// <summary>
        /// Submits a new book request by utilizing an HTTP POST request to the API's BookRequest/SubmitBookRequest endpoint.
        /// </summary>
        public async Task<Response> SubmitBookRequestAsync(DtoForBookRequest bookRequest)
        {
            // Connect to the backend component and POST BookRequest
            var response = await httpClient.PostAsJsonAsync("library/api/1/BookRequest/SubmitBookRequest", bookRequest).ConfigureAwait(false);
            // The status code is not checked before parsing, so a failed submit still yields
            // whatever Response the error body deserializes to, or a JsonException if the body is
            // not JSON.
            var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
            return result!;
        }

        /// <summary>
        /// Updates the status of a book request by utilizing an HTTP POST request to the API's BookRequest/UpdateBookRequestStatus endpoint.
        /// </summary>
        public async Task<Response> UpdateBookRequestStatusAsync(DtoForUpdateBookRequestStatus bookRequestStatus)
        {
            // Connect to the backend component and POST BookRequestStatus for update
            var response = await httpClient.PostAsJsonAsync("library/api/1/BookRequest/UpdateBookRequestStatus", bookRequestStatus).ConfigureAwait(false);
            // As with submit, success depends on the parsed Response rather than the HTTP status.
            var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
            return result!;
        }

    }
}
