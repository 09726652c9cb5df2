/*
 * Contract to list publishers, read one by int id and submit a publisher; the reads are nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IPublisherClient
{
    Task<List<DtoForPublisher>?> GetPublishersAsync();
    Task<DtoForPublisher?> GetPublisherAsync(int publisherId);
    Task<Response> SubmitPublisherAsync(DtoForPublisher publisher);
}
