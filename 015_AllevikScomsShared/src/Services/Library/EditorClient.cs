/*
 * Client for the book-editor endpoints: it lists every editor, fetches one by id, or posts one
 * editor and returns the server's Response. All paths are relative to the injected HttpClient's
 * base address.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class EditorClient(HttpClient httpClient) : IEditorClient
    {
        public async Task<List<DtoForBookEditor>> GetEditorsAsync()
        {
            var editors = await httpClient.GetFromJsonAsync<List<DtoForBookEditor>>($"library/api/1/BookEditor/getbookeditors");
            return editors!;
        }

        public async Task<DtoForBookEditor> GetEditorAsync(int editorId)
        {
            // The id goes into the bookEditorId query parameter; a non-success status makes this
            // call throw.
            var editor = await httpClient.GetFromJsonAsync<DtoForBookEditor>($"library/api/1/BookEditor/getbookeditor?bookEditorId={editorId}");
            return editor!;
        }

        public async Task<Response> SubmitEditorAsync(DtoForBookEditor editor)
        {
            var response = await httpClient.PostAsJsonAsync($"library/api/1/BookEditor/submitbookeditor", editor);
            // This read skips ConfigureAwait(false), so it resumes on the caller's context, unlike
            // the borrowing-limits submit.
            var responseContent = await response.Content.ReadFromJsonAsync<Response>();
            return responseContent!;
        }
    }
}
