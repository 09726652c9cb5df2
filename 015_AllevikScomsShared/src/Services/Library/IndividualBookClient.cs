/*
 * Typed HTTP client for a library service's individual-book endpoints. It uses only the injected
 * HttpClient, so calls are independent and can run in any order. Each method builds a relative
 * URL, sends a GET, POST or PUT, and deserializes the JSON reply.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Library;

public class IndividualBookClient(HttpClient httpClient) : IIndividualBookClient
{
    public async Task<List<DtoForIndividualBook>?> GetIndividualBooksAsync(int nameId)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status, and returns null
        // when the body is the JSON literal null.
        return await httpClient.GetFromJsonAsync<List<DtoForIndividualBook>>($"library/api/1/IndividualBook/getindividualbooksbynameid?nameId={nameId}");
    }

    public async Task<List<DtoForIndividualBook>?> GetIndividualBooksByDetailIdAsync(int detailId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForIndividualBook>>($"library/api/1/IndividualBook/getindividualbooksbydetailid?detailId={detailId}");
    }

    /// <summary>
    /// Sends the filter as the JSON body of a POST rather than as query parameters.
    /// </summary>
    public async Task<IEnumerable<DtoForIndividualBook>?> GetIndividualBooksAsync(IndividualBookFilter individualBookFilter)
    {
        var httpResponseMessage = await httpClient.PostAsJsonAsync("library/api/1/IndividualBook/getindividualbooks", individualBookFilter).ConfigureAwait(false);
        // A non-success status does not throw here, unlike the GET methods; the body is parsed
        // whatever the status code.
        return await httpResponseMessage.Content.ReadFromJsonAsync<IEnumerable<DtoForIndividualBook>>();
    }

    public async Task<DtoForIndividualBook?> GetIndividualBookAsync(int bookId)
    {
        return await httpClient.GetFromJsonAsync<DtoForIndividualBook>($"library/api/1/IndividualBook/getindividualbooksbybookid?bookId={bookId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Looks a book up by the identifier string, which the URL maps to a barcode query, rather than
    /// by numeric id.
    /// </summary>
    public async Task<DtoForIndividualBook?> GetIndividualBookAsync(string identifier)
    {
        return await httpClient.GetFromJsonAsync<DtoForIndividualBook>($"library/api/1/IndividualBook/getindividualbooksbybarcode?identifier={identifier}").ConfigureAwait(false);
    }

    public async Task<List<DtoForIndividualBook>?> GetIndividualBooksAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForIndividualBook>>("library/api/1/IndividualBook/getindividualbooks").ConfigureAwait(false);
    }

    public async Task<Response> SubmitIndividualBookAsync(DtoForIndividualBookSubmit individualBook)
    {
        var httpResponseMessage = await httpClient.PostAsJsonAsync("library/api/1/IndividualBook/submitindividualbook", individualBook);
        // The Response is read from the body without checking the status code, so a JSON error
        // body of matching shape is returned as a normal result.
        return await httpResponseMessage.Content.ReadFromJsonAsync<Response>();
    }

    public async Task<Response> UpdateIndividualBookAsync(DtoForIndividualBookSubmit individualBook)
    {
        var httpResponseMessage = await httpClient.PutAsJsonAsync("library/api/1/IndividualBook/updateindividualbook", individualBook);
        return await httpResponseMessage.Content.ReadFromJsonAsync<Response>();
    }

    public async Task<IEnumerable<DtoForTodayBookEntry>?> GetTodayBookEntriesAsync()
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForTodayBookEntry>>("library/api/1/IndividualBook/gettodaybookentries").ConfigureAwait(false);
    }

    public async Task<Response> GenerateBarCodeForExistingBooksAsync()
    {
        // Passing null content sends the POST with an empty body; the server acts on existing
        // books without any input.
        var httpResponseMessage = await httpClient.PostAsync("library/api/1/IndividualBook/generatebarcodeforexistingbooks", null).ConfigureAwait(false);
        return await httpResponseMessage.Content.ReadFromJsonAsync<Response>();
    }
}
