/*
 * One physical copy of a title, keyed by BookId under NameId, with barcode, status, remarks,
 * location, price, bill, publication details, authors, and sector and supplier names.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForIndividualBook
{
    public int BookId { get; set; }
    public string BookTitle { get; set; }
    public string BookVolume { get; set; }
    public string Edition { get; set; }
    public int NameId { get; set; }
    public CYRODEX.Shared.Enum.BookStatus BookStatus { get; set; }
    public string Remarks { get; set; }
    public string BarCode { get; set; }
    public string SaveDate { get; set; }
    public string BillNo { get; set; }
    /// <summary>
    /// Null until assigned, and each entry is a DtoForAuthor.
    /// </summary>
    public List<DtoForAuthor> Authors { get; set; }
    public string Location { get; set; }
    public string PublishedYear { get; set; }
    public decimal Price { get; set; }
    public string PublisherName { get; set; }
    public string SupplierName { get; set; }
    public string SectorName { get; set; }
    public string SubSectorName { get; set; }
    /// <summary>
    /// Carried on each copy row rather than held once for the whole set.
    /// </summary>
    public int TotalCount { get; set; }
}
