namespace CYRODEX.Shared.Scoms.Library;

public class DtoForIndividualBookSubmit
{
    public int CUserId { get; set; }
    public int MUserId { get; set; }
    public int BookId { get; set; }
}
