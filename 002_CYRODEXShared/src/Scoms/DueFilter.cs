/*
 * A due amount range for filtering, from StartAmount to EndAmount, as doubles.
 */
namespace CYRODEX.Shared.Scoms;

public class DueFilter
{
    public double StartAmount { get; set; }
    public double EndAmount { get; set; }
}
