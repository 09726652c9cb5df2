/*
 * Creates and reads application menus through the general API using the injected HttpClient.
 * Creation posts the DTO as JSON and deserializes any reply body into a Response; the read fetches
 * one menu for a product.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Menu;

namespace CYRODEX.Client.Services.General
{
    public class MenusClient : IMenusClient
    {
        private readonly HttpClient httpClient;
        public MenusClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

      


        /// <summary>
        /// Post an APPLICATIONMENU
        /// </summary>
        /// <param name="applicationMenu"></param>
        /// <returns></returns>
        public async Task<Response> CreateMenuAsync(DtoForMenu applicationMenu)
        {
            // The body is read without a status check, so an error reply is also deserialized as a
            // Response, and a non-JSON body throws JsonException.
            var response = await httpClient.PostAsJsonAsync("/general/api/1/Menus/createapplicationmenu", applicationMenu)
                                          .ConfigureAwait(false);
            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }


        public async Task<DtoForMenu> GetApplicationMenuAsync(ProductList product)
        {
            // The product enum is sent by member name; nothing catches errors, so a non-success
            // status throws HttpRequestException.
            return await httpClient.GetFromJsonAsync<DtoForMenu>($"/general/api/1/Menus/getmenus?productId={product}").ConfigureAwait(false);
        }
    }
}
