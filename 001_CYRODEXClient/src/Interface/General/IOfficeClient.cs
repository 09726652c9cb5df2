/*
 * Declares async calls to list office details, optionally for a requested tenant id string, fetch
 * one by short office id, and save one.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IOfficeClient
{
    Task<List<DtoForOfficeDetail>> GetOfficesAsync(string requestedTenantId = "");
    Task<DtoForOfficeDetail> GetOfficeDetailAsync(short officeId);
    Task<Response> SubmitOfficeDetailAsync(DtoForOfficeDetail office);
}
