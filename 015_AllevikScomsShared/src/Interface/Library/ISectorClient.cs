/*
 * Contract to list sectors, read one by int id and submit a sector; the reads are nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface ISectorClient
{
    Task<List<DtoForSector>?> GetSectorsAsync();
    Task<DtoForSector?> GetSectorAsync(int sectorId);
    Task<Response> SubmitSectorAsync(DtoForSector sector);
}
