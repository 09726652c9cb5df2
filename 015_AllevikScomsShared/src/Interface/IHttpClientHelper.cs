/*
 * Gives an HttpClient for one backend, chosen by the Apis enum.
 */
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IHttpClientHelper
    {
        Task<HttpClient> GetHttpClient(Allevik.Scoms.Shared.Enums.Apis apis);
    }
}
