namespace CYRODEX.Shared.Scoms;

public class DtoForBusCard
{
    public string PrintData { get; set; }
    public CYRODEX.Shared.Scoms.DtoForPhotoUpdate CacheUpdates { get; set; }
}
