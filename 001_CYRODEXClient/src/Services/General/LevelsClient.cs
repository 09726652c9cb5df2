/*
 * Fetches level records from the general API, either all of them or those of one type, through the
 * injected HttpClient. Both reads catch only a 404 or 204 HttpRequestException; the full list then
 * comes back empty, while the by-type read returns null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.Client.Helpers;

namespace CYRODEX.Client.Services.General
{
    public class LevelsClient: ILevelsClient
    {
        private readonly HttpClient httpClient;

        public LevelsClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Get all levels
        /// </summary>
        /// <returns></returns>
        public async Task<List<DtoForLevels>> GetLevelsAsync()
        {
            try
            {
                return await httpClient.GetFromJsonOrAsync<List<DtoForLevels>>("general/api/1/Levels/levels", new List<DtoForLevels>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Return empty list when endpoint not found or no content
                return new List<DtoForLevels>();
            }
        }

        /// <summary>
        /// Get levels by type
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public async Task<List<DtoForLevels>> GetLevelByTypeAsync(short typeId)
        {
            try
            {
                // Although it returns a list, this read passes null as its fallback and returns
                // null from the catch, so callers must handle null here where GetLevelsAsync gives
                // an empty list; typeId 3 gives level?typeId=3.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLevels>>($"general/api/1/Levels/level?typeId={typeId}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Return null when endpoint not found or no content
                return null;
            }
        }
    }
}
