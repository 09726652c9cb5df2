/*
 * Pairs a section with a shift and the shift-section text.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForShiftSection
{
	public short SectionId { get; set; }
	public short ShiftId { get; set; }
	public string ShiftSection { get; set; }
}
