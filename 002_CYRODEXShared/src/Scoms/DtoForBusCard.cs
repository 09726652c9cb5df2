/*
 * Bundles bus card print data with photo updates; both start as null.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBusCard
{
    public DtoForBusCardPdf PrintData { get; set; }
    public CYRODEX.Shared.Scoms.DtoForPhotoUpdate CacheUpdates { get; set; }
}
