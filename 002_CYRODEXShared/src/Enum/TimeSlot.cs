namespace CYRODEX.Shared.Enum
{
    /// <summary>
    ///  Segments of a day 
    /// </summary>
    public enum TimeSlot
    {
        /// <summary>
        /// Morning is 0, so an unset value reads as Morning.
        /// </summary>
        Morning = 0,
        Afternoon = 1,
        Evening = 2,
        Night = 3
    }
}
