/*
 * Declares async calls to save a relation, list relations and fetch one by short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IRelationClient
{
    Task<Response> SubmitRelationAsync(DtoForRelation relation);
    Task<List<DtoForRelation>> GetRelationsAsync();
    Task<DtoForRelation> GetRelationAsync(short Id);
}
