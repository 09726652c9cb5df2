/*
 * Dashboard row for one book movement: the book and member, the flow, due and return dates,
 * location and publication details.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookFlowDashboard
{
    public string ReturnedDate { get; set; }
    public int BookId { get; set; }
    public string BookTitle { get; set; }
    public string Edition { get; set; }
    public string Location { get; set; }
    /// <summary>
    /// A string here, not the MemberType enum that DtoForBookFlow uses.
    /// </summary>
    public string MemberType { get; set; }
    public int MemberId { get; set; }
    public string MemberFirstName { get; set; }
    public string MemberLastName { get; set; }
    public string DateOfFlow { get; set; }
    public string DueDate { get; set; }
    /// <summary>
    /// An int here but a string in DtoForIndividualBook.
    /// </summary>
    public int BookVolume { get; set; }
    public string PlaceOfPublication { get; set; }
    public string PublishedYear { get; set; }
}
