/*
 * Carries one sector's numeric id and display name as a plain data object.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForSector
{
    public int SectorId { get; set; }
    public string SectorName { get; set; }
}
