/*
 * Pairs a FreeId with an active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForFreeTypes
{
    public int FreeId { get; set; }
    public bool IsActive { get; set; }
}
