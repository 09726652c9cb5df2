/*
 * Declares async rule calls: save, fetch by Guid, list all or through a RuleFilter,
 * SoftDeleteOfRuleAsync with an updatedBy id, text from a request, and placeholders.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Rules;

namespace CYRODEX.Client.Interface.General;

public interface IRuleEngineClient
{
    Task<Response> SubmitRuleAsync(DtoForRule rule);
    /// <summary>
    /// The nullable return means a lookup can yield null, which callers must check before use.
    /// </summary>
    Task<DtoForRule?> GetRuleAsync(Guid ruleId);
    Task<IEnumerable<DtoForRule>> GetRulesAsync(RuleFilter filter);
    Task<IEnumerable<DtoForRule>> GetRulesAsync();
    Task<Response> SoftDeleteOfRuleAsync(Guid ruleId, int updatedBy);
    Task<string> GetDefinedTextAsync(DtoForRuleRequest request);
    Task<IEnumerable<DtoForPlaceHolder>> GetPlaceHoldersAsync();
}
