/*
 * Calls the rule-engine endpoints: submitting, reading, filtering and soft-deleting rules,
 * rendering a request into defined text, and listing placeholders. The POST calls and the DELETE
 * read the response text and deserialize it themselves, whatever the status. The plain GETs use
 * GetFromJsonAsync, which throws on a non-success status.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Rules;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class RuleEngineClient : IRuleEngineClient
    {
        private readonly HttpClient httpClient;

        public RuleEngineClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<Response> SubmitRuleAsync(DtoForRule rule)
        {
            var response = await httpClient.PostAsJsonAsync($"general/api/1/RuleEngine/submitrule", rule).ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }

        public async Task<DtoForRule> GetRuleAsync(Guid ruleId)
        {
            // The Guid goes into the route path in its default hyphenated form. That form holds
            // only hex digits and hyphens, so it needs no escaping.
            return await httpClient.GetFromJsonAsync<DtoForRule>($"general/api/1/RuleEngine/rule/{ruleId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForRule>> GetRulesAsync(RuleFilter filter)
        {
            // Filtered and unfiltered lookups share the getrules route. This overload POSTs the
            // filter as JSON, while the overload below issues a GET with no body.
            var response = await httpClient.PostAsJsonAsync($"general/api/1/RuleEngine/getrules", filter).ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize <IEnumerable<DtoForRule>>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }

        public async Task<IEnumerable<DtoForRule>> GetRulesAsync()
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForRule>>($"general/api/1/RuleEngine/getrules").ConfigureAwait(false);
        }

        public async Task<Response> SoftDeleteOfRuleAsync(Guid ruleId, int updatedBy)
        {
            // ruleId and updatedBy travel in the query string of the DELETE, not in a request
            // body.
            var response = await httpClient.DeleteAsync($"general/api/1/RuleEngine/deleterule?ruleId={ruleId}&updatedBy={updatedBy}").ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }

        public async Task<string> GetDefinedTextAsync(DtoForRuleRequest request)
        {
            var response = await httpClient.PostAsJsonAsync($"general/api/1/RuleEngine/getdefinedtext", request).ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync();
            // The body must be a JSON string literal: a quoted "Hello" yields Hello, while
            // unquoted plain text throws JsonException.
            return JsonSerializer.Deserialize<string>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }

        public async Task<IEnumerable<DtoForPlaceHolder>> GetPlaceHoldersAsync()
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForPlaceHolder>>($"general/api/1/RuleEngine/getplaceholders").ConfigureAwait(false);
        }
    }
}
