/*
 * A book currently with a member: member type, id, name and picture, the book's title, volume,
 * edition and category, and days left.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookFlow
{
    public CYRODEX.Shared.Enum.MemberType MemberType { get; set; }
    public int BookId { get; set; }
    public string ProfilePictureUrl { get; set; }
    public string MemberFirstName { get; set; }
    public string MemberLastName { get; set; }
    public int MemberId { get; set; }
    public string BookTitle { get; set; }
    public string Volume { get; set; }
    public string Edition { get; set; }
    public string CategoryName { get; set; }
    /// <summary>
    /// A plain int with no range limit set here.
    /// </summary>
    public int DaysLeft { get; set; }
}
