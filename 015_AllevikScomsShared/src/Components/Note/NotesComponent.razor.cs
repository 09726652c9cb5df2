/*
 * Code-behind for a Blazor component that lists, adds, edits and deletes the signed-in user's
 * notes. On initialization it reads the organization auth info, office id and year id from browser
 * local storage, then loads the notes through the note client. Each save or delete reloads the
 * whole list from the server. Adding a note only appends an unsaved entry to the local list; it
 * reaches the server when it is submitted through UpdateNoteAsync.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Note;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Components.Note
{
    public partial class NotesComponent
    {
        /// <summary>
        /// Component reference that both AddNoteAsync and MakeNoteEditableAsync focus after
        /// changing the list or edit state.
        /// </summary>
        ScomsTextBox NoteTextBox;

        [Inject] public INoteClient NoteClient { get; set; }

        [Inject] public IToastService ToastService { get; set; }

        [Inject] public ILocalStorageService LocalStorageService { get; set; }

        public DtosForOrgnAuthResponse AuthResponse { get; set; }

        public List<DtoForOwnNote> Notes { get; set; }
        public DtoForOwnNote Note { get; set; }

        public short OfficeId { get; set; }

        public short YearId { get; set; }

        // Spinner
        public bool ShowSpinner { get; set; } = false;

        protected async override Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // AuthResponse must be read before LoadNotesAsync, which passes its UserId to the
                // note client.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

                await LoadNotesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        private async Task LoadNotesAsync()
        {
            try
            {
                ShowSpinner = true;

                // Notes is replaced wholesale, so unsaved entries added by AddNoteAsync vanish on
                // any reload; if this call throws, Notes keeps its previous value, which is null
                // on first load.
                Notes = await NoteClient.GetNotesAsync(AuthResponse.UserId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// -1 means no note is in edit mode.
        /// </summary>
        public int EditableNoteId { get; set; } = -1;

        private async Task AddNoteAsync()
        {
            try
            {
                // If the initial load failed, Notes is null, and the resulting exception is caught
                // and shown as a toast.
                Notes.Add(new DtoForOwnNote
                {
                    UserID = AuthResponse?.UserId,
                    CreatedDateTime = DateTime.UtcNow,
                    UpdateDateTime = DateTime.UtcNow,
                    StaffId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                    OfficeId = OfficeId,
                    YearId = YearId
                });

                // The short pause gives the component a chance to re-render before focus is
                // requested.
                await Task.Delay(10).ConfigureAwait(false);

                await NoteTextBox.FocusAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        private async Task MakeNoteEditableAsync(int noteId)
        {
            EditableNoteId = noteId;

            await Task.Delay(10).ConfigureAwait(false);

            await NoteTextBox.FocusAsync().ConfigureAwait(false);
        }

        private async Task UpdateNoteAsync(DtoForOwnNote note)
        {
            Note = note;

            // There is no catch here, so a failed submit propagates to the caller and
            // EditableNoteId stays unchanged.
            await NoteClient.SubmitNoteAsync(Note).ConfigureAwait(false);
            await LoadNotesAsync().ConfigureAwait(false);

            EditableNoteId = -1;
        }

        private async Task DeleteNoteAsync(int noteId)
        {
            try
            {
                await NoteClient.DeleteNoteAsync(noteId).ConfigureAwait(false);

                await LoadNotesAsync().ConfigureAwait(false);

                // LoadNotesAsync handles its own errors, so this success toast also appears when
                // only the reload failed.
                ToastService.ShowSuccess("Note deleted successfully.");
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }
    }
}
