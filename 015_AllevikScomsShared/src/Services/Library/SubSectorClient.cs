/*
 * Lists, fetches and submits sub-sector records as JSON against the library API over an injected
 * HttpClient. The two reads deserialize the response body directly; the submit posts a record and
 * reads the reply as a Response. The class keeps no state besides the client.
 */
#region Header
using Allevik.Scoms.Shared.Interface.Library;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Services.Library;
#endregion Header

public class SubSectorClient : ISubSectorClient
{
    #region Instance Variables
    private readonly HttpClient httpClient;
    #endregion Instance Variables

    #region Constructors
    /// <summary>
    /// Every request path here is relative, so the client must have its BaseAddress set.
    /// </summary>
    public SubSectorClient(HttpClient httpClient)
        => this.httpClient = httpClient;
    #endregion Constructors

    #region Methods
    public async Task<List<DtoForSubSector>> GetSubSectorsAsync()
    {
        var subSectors = await httpClient.GetFromJsonAsync<List<DtoForSubSector>>(
                    "library/api/1/SubSector/getsubsectors");

        return subSectors;
    }
    #endregion Methods

    #region Methods
    public async Task<DtoForSubSector> GetSubSectorAsync(int subSectorId)
    {
        // The id goes into the query string. A non-success status makes GetFromJsonAsync throw
        // HttpRequestException.
        var subSector = await httpClient.GetFromJsonAsync<DtoForSubSector>(
                    $"library/api/1/SubSector/getsubsector?subSectorId={subSectorId}");

        return subSector;
    }
    #endregion Methods

    #region Methods
    public async Task<Response> SubmitSubSectorAsync(DtoForSubSector subSector)
    {
        HttpResponseMessage message = await httpClient.PostAsJsonAsync(
            "library/api/1/SubSector/submitsubsector",
            subSector);

        // PostAsJsonAsync does not throw on an error status, so this line reads the reply body as
        // a Response whatever the status code is.
        var response = await message.Content.ReadFromJsonAsync<Response>();

        return response;
    }
    #endregion Methods
}
