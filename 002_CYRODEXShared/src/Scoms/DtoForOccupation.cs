/*
 * Carries one occupation record: a short identifier, its text and an active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForOccupation
{
    public short OccupationID { get; set; }
    public string Occupation { get; set; }
    public bool IsActive { get; set; }
}
