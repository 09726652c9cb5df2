/*
 * Acquisition record for copies of one title: receipt date, bill, publisher, supplier, price and
 * currency symbol, publication facts, location, copy counts and authors.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookDetail
{
    public int NameId { get; set; }
    public string RecDate { get; set; }
    public string CurSymbol { get; set; }
    public int DetailId { get; set; }
    /// <summary>
    /// Null until assigned, and each author is a DtoForAuthor.
    /// </summary>
    public List<DtoForAuthor> Authors { get; set; }
    public string BillNo { get; set; }
    public int PublisherId { get; set; }
    public bool InternalBook { get; set; }
    public int SupplierId { get; set; }
    public int NoOfAvailableCopies { get; set; }
    public int NoOfCopies { get; set; }
    public int NoOfUnavailableCopies { get; set; }
    public int Pages { get; set; }
    /// <summary>
    /// Price is a decimal, while RecDate and PublishedYear are strings.
    /// </summary>
    public decimal Price { get; set; }
    public string PublishedYear { get; set; }
    public string PublisherName { get; set; }
    public string BookTitle { get; set; }
    public string Volume { get; set; }
    public string Edition { get; set; }
    public string IsbnNo { get; set; }
    public string PlaceOfPublication { get; set; }
    public string Location { get; set; }
}
