/*
 * Calls Zoom endpoints under communication/api/1/zoom on the injected HttpClient for a staff
 * member: one turns an authorization code into a token DTO, the other returns the
 * connectzoomaccount reply as a raw string. Both write any exception to the console and rethrow
 * it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Shared.Meeting;
using Allevik.Scoms.Shared.Interface.Meeting;

namespace Allevik.Scoms.Shared.Services.Meeting
{
    public class TokenService : ITokenService
    {
        HttpClient httpClient;

        public TokenService(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForTokenResponse> GetTokenAsync(string authorizationCode, int staffId)
        {
            try
            {
                // GetFromJsonAsync throws on a non-success status code, so error replies reach the
                // catch instead of returning a DTO.
                return await httpClient.GetFromJsonAsync<DtoForTokenResponse>($"communication/api/1/zoom/gettoken?authorizationCode={authorizationCode}&staffId={staffId}").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            
        }
        public async Task<string> ConnectZoomAccountAsync(int staffId)
        {
            try
            {
                return await httpClient.GetStringAsync($"communication/api/1/zoom/connectzoomaccount?staffId={staffId}").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
