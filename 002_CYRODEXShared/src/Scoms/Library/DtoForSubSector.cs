/*
 * Carries one sub-sector's numeric id and name as a plain data object.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForSubSector
{
    public int SubSectorId { get; set; }
    public string SubSectorName { get; set; }
}
