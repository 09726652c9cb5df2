namespace Allevik.Scoms.Shared.Enums
{
    /// <summary>
    /// Backend services. Values start at 1 and jump to 10 at Library, so 9 is unused; Document
    /// through StorageApi take 11 to 15.
    /// </summary>
    public enum Apis
    {
        Auth = 1,
        Info,
        ScomsBilling,
        Accounting,
        General,
        Notification,
        Examination,
        Hrm,
        Library = 10,
        Document,
        Inventory,
        BusTracker,
        BaseUrl,
        StorageApi
    }
}
