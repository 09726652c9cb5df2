namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookBorrowingLimits
{
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int MaxBorrowLimit { get; set; }
}
