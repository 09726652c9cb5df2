/*
 * A Gpa range for filtering, from FromGpa to ToGpa, as decimals.
 */
namespace CYRODEX.Shared.Scoms;

public class GpaFilter
{
    public decimal FromGpa { get; set; }
    public decimal ToGpa { get; set; }
}
