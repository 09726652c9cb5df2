/*
 * Tax kinds Employment 1, Product 2, Income 3, each labelled by a Description.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum TaxType
{
	[Description("Employment Tax")]
    Employment = 1,
	[Description("Product Tax")]
	Product,
    [Description("Income Tax")]
    Income
}
