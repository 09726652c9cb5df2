/*
 * The most books a member type may borrow, with creator and updater ids.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookBorrowingLimits
{
    public CYRODEX.Shared.Enum.MemberType MemberType { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int MaxBorrowLimit { get; set; }
}
