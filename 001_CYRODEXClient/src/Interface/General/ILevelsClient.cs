/*
 * Declares async calls that list all levels or only those for a short type id.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface ILevelsClient
{
    Task<List<DtoForLevels>> GetLevelsAsync();
    Task<List<DtoForLevels>> GetLevelByTypeAsync(short typeId);
}
