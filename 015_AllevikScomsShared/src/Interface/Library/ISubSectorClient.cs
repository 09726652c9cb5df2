/*
 * Contract to list sub-sectors, read one by int id and submit a sub-sector; the reads are
 * nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface ISubSectorClient
{
    Task<List<DtoForSubSector>?> GetSubSectorsAsync();
    Task<DtoForSubSector?> GetSubSectorAsync(int subSectorId);
    Task<Response> SubmitSubSectorAsync(DtoForSubSector subSector);
}
