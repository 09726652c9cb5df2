/*
 * Declares asynchronous reads of shift records: all of them, one by short id, or those for a given
 * class.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General
{
    public interface IShiftClient
    {
        Task<List<DtoForShift>> GetShftsAsync();
        Task<DtoForShift> GetShiftAsync(short id);
        Task<List<DtoForShift>> GetShiftsByClassAsync(short classId);
    }
}
