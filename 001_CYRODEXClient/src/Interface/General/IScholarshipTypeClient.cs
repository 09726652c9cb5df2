/*
 * Declares async calls to save a scholarship type, list them and fetch one by short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IScholarshipTypeClient
{
    Task<Response> SubmitScholarshipAsync(DtoForScholarshipType scholarship);
    Task<List<DtoForScholarshipType>> GetScholarshipsAsync();
    Task<DtoForScholarshipType> GetScholarshipAsync(short id);
}
