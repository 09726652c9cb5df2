/*
 * Contract to list book editors, read one by int id and submit an editor; the reads are nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IEditorClient
{
    Task<List<DtoForBookEditor>?> GetEditorsAsync();
    Task<DtoForBookEditor?> GetEditorAsync(int editorId);
    Task<Response> SubmitEditorAsync(DtoForBookEditor editor);
}
