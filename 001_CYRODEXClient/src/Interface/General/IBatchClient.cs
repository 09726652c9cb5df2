/*
 * Declares async calls to save one batch, fetch one by int id and list all batches.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IBatchClient
{
    Task<Response> SubmitBatchAsync(DtoForBatch batch);
    Task<DtoForBatch> GetBatchAsync(int id);
    Task<IEnumerable<DtoForBatch>> GetBatchesAsync();
}
