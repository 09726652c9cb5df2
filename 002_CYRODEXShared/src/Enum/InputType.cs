/*
 * Field data kinds 1 to 8, from Int to Phone; zero unnamed.
 */
namespace CYRODEX.Shared.Enum;

public enum InputType
{
	Int = 1,
	String = 2,
	Price = 3,
	DateTime = 4,
	Bool = 5,
	Guid = 6,
	Email = 7,
	Phone = 8
}
