/*
 * Wraps the note endpoints of a versioned HTTP API: each method sends one request through the
 * injected HttpClient, serializing notes to JSON on submit and deserializing them on reads.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Note;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.General
{
    public class NoteClient : INoteClient
    {
        /// <summary>
        /// Relative paths below resolve against this client's BaseAddress, so it must be set by
        /// whoever creates it.
        /// </summary>
        private readonly HttpClient httpClient;

        public NoteClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task SubmitNoteAsync(DtoForOwnNote note)
        {
            await httpClient.PostAsJsonAsync("general/api/1/OwnNote/submitnote", note).ConfigureAwait(false);
        }

        public async Task DeleteNoteAsync(int id)
        {
            await httpClient.DeleteAsync($"general/api/1/OwnNote/deletenote?id={id}").ConfigureAwait(false);
        }

        public async Task<DtoForOwnNote> GetNoteAsync(int id)
        {
            // GetFromJsonAsync throws HttpRequestException when the response status is not
            // successful.
            return await httpClient.GetFromJsonAsync<DtoForOwnNote>($"general/api/1/OwnNote/note?id={id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForOwnNote>> GetNotesAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForOwnNote>>("general/api/1/OwnNote/notes").ConfigureAwait(false);
        }
        /// <summary>
        /// Overload that filters by user, sending userId as a query parameter.
        /// </summary>
        public async Task<List<DtoForOwnNote>> GetNotesAsync(string userId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForOwnNote>>("general/api/1/OwnNote/notebyuser?userId=" + userId).ConfigureAwait(false);
        }
    }
}
