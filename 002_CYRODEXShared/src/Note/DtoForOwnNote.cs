/*
 * Holds a staff member's personal note text for an office and year, with its id and its creation
 * and update times.
 */
namespace CYRODEX.Shared.Note;

public class DtoForOwnNote
{
    public string UserID { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime UpdateDateTime { get; set; }
    public int StaffId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string Note { get; set; }
    public int NoteId { get; set; }
}
