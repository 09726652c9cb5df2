/*
 * Declares an async contract to submit, delete, list and fetch zoom app records keyed by a long
 * id, with writes returning a response DTO.
 */
using System.Threading.Tasks;
using CYRODEX.Shared.Meeting;
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Interface.Meeting
{
    public interface IZoomAppService
    {
        Task<DtoForResponse> SubmitZoomAppAsync(DtoForZoomApp zoomApp);
        Task<DtoForResponse> DeleteZoomAppAsync(long zoomAppId);
        Task<IEnumerable<DtoForZoomApp>> GetZoomAppsAsync();
        Task<DtoForZoomApp> GetZoomAppAsync(long zoomAppId);
    }
}
