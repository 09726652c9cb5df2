/*
 * Declares async calls to list evaluation templates, fetch one by its int id and save one, with
 * the save reporting back through a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface ITemplateClient
{
    Task<DtoForEvaluationTemplate> GetEvaluationTemplateAsync(int templateId);
    Task<List<DtoForEvaluationTemplate>> GetEvaluationTemplatesAsync();
    Task<Response> SaveEvaluationTemplateAsync(DtoForEvaluationTemplate evaluationTemplate);
}
