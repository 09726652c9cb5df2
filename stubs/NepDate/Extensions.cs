// Stand-in for the NepDate package (not served): the DateTime and string extensions this tree calls.
namespace NepDate.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The Bikram Sambat date of the given day (its time of day is ignored).
        /// </summary>
        public static NepaliDate ToNepaliDate(this DateTime englishDate) => new NepaliDate(englishDate);
        public static NepaliDate ToNepaliDate(this string nepaliDate) => NepaliDate.Parse(nepaliDate);
    }
}
