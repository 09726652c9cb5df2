/*
 * Talks to the general API's TemplateDesign endpoints to list, save and copy template masters,
 * read and save their detail rows, fetch data-type lists, and manage message templates. Query
 * methods append requestedTenant to the query string, empty by default, and return the
 * deserialized JSON. Save methods post a DTO and read the reply into a Response. The
 * default-template reads turn a 404 HttpRequestException into an empty object, and the
 * message-template reads do the same for a 404 or 204. Other failures still throw. The constructor
 * only stores the HttpClient and does no header setup.
 */
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.General
{
    public class TemplateDesignClient : ITemplateDesignClient
    {
        private readonly HttpClient httpClient;
        public TemplateDesignClient(HttpClient httpClient) 
        {
            this.httpClient = httpClient;
        }

        public async Task<List<TemplateMasterDto>> GetTemplateDesignListAsync(short officeId, string requestedTenant = "")
        {
            // requestedTenant is interpolated without URL escaping, so it must hold only
            // characters that are valid in a query value. With the default, the query ends in
            // requestedTenant= with an empty value.
            return await httpClient.GetFromJsonAsync<List<TemplateMasterDto>>($"general/api/1/TemplateDesign/list?officeId={officeId}&requestedTenant={requestedTenant}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitTemplateDesignAsync(TemplateMasterDto tempDsn)
        {
            var response = await httpClient.PostAsJsonAsync("/general/api/1/TemplateDesign/save",tempDsn).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            
        }

        public async Task<List<TemplateDetailDto>> GetTemplateDetailByMasterIdAsync(short masterId, string requestedTenant = "")
        {
            // masterId is a short here, while GetDefaultTemplateAsync's master-id overload takes
            // an int.
            return await httpClient.GetFromJsonAsync<List<TemplateDetailDto>>($"general/api/1/TemplateDesign/detail?masterId={masterId}&requestedTenant={requestedTenant}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitTemplateDetailAsync(TemplateDetailDto detail)
        {
            var response = await httpClient.PostAsJsonAsync("/general/api/1/TemplateDesign/detailsave", detail).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<TemplateData>> GetTemplateDataTypeAsync(short type, short typeId, string requestedTenant = "")
        {
            // Both type and typeId are passed straight into the query, and their meaning is left
            // to the server.
            return await httpClient.GetFromJsonAsync<List<TemplateData>>($"general/api/1/TemplateDesign/getdatatype?type={type}&typeId={typeId}&requestedTenant={requestedTenant}").ConfigureAwait(false);
        }

        public async Task<TransactionTemplate> GetDefaultTemplateAsync(short officeId, TemplateType templateType, string requestedTenant = "")
        {
            try
            {
                // templateType is an enum, so interpolation writes its member name rather than its
                // number. An undefined enum value would be written as digits.
                return await httpClient.GetFromJsonAsync<TransactionTemplate>($"general/api/1/TemplateDesign/defaulttemplate?officeId={officeId}&templateType={templateType}&requestedTenant={requestedTenant}").ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx) when (httpEx.StatusCode == HttpStatusCode.NotFound)
            {
                return new TransactionTemplate();
            }
        }

        public async Task<TransactionTemplate> GetDefaultTemplateAsync(short officeId, int masterId, string requestedTenant = "")
        {
            try
            {
                // This overload uses the same 404 fallback as the TemplateType overload but
                // selects the template by master id.
                return await httpClient.GetFromJsonAsync<TransactionTemplate>($"general/api/1/TemplateDesign/defaulttemplatebymasterid?officeId={officeId}&masterId={masterId}&requestedTenant={requestedTenant}").ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx) when (httpEx.StatusCode == HttpStatusCode.NotFound)
            {
                return new TransactionTemplate();
            }
        }

        public async Task<Response> SubmitMessageTemplateAsync(DtoForMessageTemplate messageTemplate)
        {
            var response = await httpClient.PostAsJsonAsync("/general/api/1/TemplateDesign/submitmessagetemplate",messageTemplate).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForMessageTemplate>> GetMessageTemplatesAsync()
        {
            try
            {
                // GetFromJsonOrAsync is given an empty list as its fallback. The catch below also
                // maps a 404 or 204 HttpRequestException to an empty list, so those two statuses
                // never reach the caller as exceptions.
                return await httpClient.GetFromJsonOrAsync<List<DtoForMessageTemplate>>("general/api/1/TemplateDesign/messagetemplates", new List<DtoForMessageTemplate>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)  when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
            {
                return new List<DtoForMessageTemplate>();
            }
        }

        public async Task<DtoForMessageTemplate> GetMessageTemplateAsync(int id)
        {
            try
            {
                // This follows the same pattern for one template: a fresh DtoForMessageTemplate is
                // both the fallback value and the result on 404 or 204.
                return await httpClient.GetFromJsonOrAsync<DtoForMessageTemplate>($"general/api/1/TemplateDesign/messagetemplate?id={id}", new DtoForMessageTemplate()).ConfigureAwait(false);
            } catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
            {
                return new DtoForMessageTemplate();
            }
        }

        public async Task<Response> CopyTemplateDesignAsync(TemplateMasterDto templateDesign)
        {
            // The whole master DTO is posted, and the server creates the copy from it.
            var response = await httpClient.PostAsJsonAsync("/general/api/1/TemplateDesign/copytemplate", templateDesign).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
