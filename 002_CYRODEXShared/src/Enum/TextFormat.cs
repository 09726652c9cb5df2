/*
 * Default is 0; LowerCase (2) and Lower (4) are separate, as are the other pairs.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum TextFormat
{
	Default,
	[Description("Uper Case")]
	UpperCase,
	[Description("Lower Case")]
	LowerCase,
	[Description("Title Case")]
	TitleCase,
	Lower,
	None,
	Title,
	Upper
}
