/*
 * Declares async note calls; saving and deleting return a plain Task, giving callers no result
 * object to check.
 */
using CYRODEX.Shared.Note;

namespace CYRODEX.Client.Interface.General;

public interface INoteClient
{
    Task SubmitNoteAsync(DtoForOwnNote note);
    Task DeleteNoteAsync(int id);
    Task<DtoForOwnNote> GetNoteAsync(int id);
    Task<List<DtoForOwnNote>> GetNotesAsync();
    Task<List<DtoForOwnNote>> GetNotesAsync(string userId);

}
