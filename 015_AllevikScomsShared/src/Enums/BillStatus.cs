namespace Allevik.Scoms.Shared.Enums
{
    /// <summary>
    /// Starts at 1, so zero never names a status.
    /// </summary>
    public enum BillStatus
    {
        /// <summary>
        /// This enum is used for bill status of student 
        /// </summary>
        None = 0,
        Advance = 1,
        Dues,
        Nil,
        UnPaid
    }
}
