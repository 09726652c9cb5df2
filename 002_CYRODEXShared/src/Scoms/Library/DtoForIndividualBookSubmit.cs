/*
 * Submits copies of a title with a BookStatus, remarks, detail id, copy count, and the CUserId and
 * MUserId values.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms.Library;

public class DtoForIndividualBookSubmit
{
    public int CUserId { get; set; }
    public int MUserId { get; set; }
    public int BookId { get; set; }
    public int NameId { get; set; }
    public BookStatus BookStatus { get; set; }
    public string Remarks { get; set; }
    public int DetailId { get; set; }
    public int NoOfCopies { get; set; }
}
