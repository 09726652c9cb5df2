/*
 * Keys for sorting individual book records, numbered implicitly from BookId at 0 to BookVolume at
 * 16.
 */
namespace CYRODEX.Shared.Scoms.Library;
public enum IndividualBookSortBy
{
    BookId,
    BarCode,
    BookTitle,
    Location,
    BookStatus,
    Edition,
    PublishedYear,
    Volume,
    SaveDate,
    BillNo,
    Authors,
    Price,
    PublisherName,
    SupplierName,
    SectorName,
    SubSectorName,
    BookVolume
}
