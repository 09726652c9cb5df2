/*
 * Pay periods 1 to 6, matching DateRange's first six values.
 */
namespace CYRODEX.Shared.Enum
{
	public enum PayTypes
	{
		Weekly = 1,
		Biweekly = 2,
		Monthly = 3,
		Quarterly = 4,
		HalfYearly = 5,
		Yearly = 6
	}
}
