/*
 * Level entry whose TypeId is an AcademicOfficeType enum rather than a plain number.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForLevels
{
    public short LevelId { get; set; }
    public string LevelName { get; set; }
    public CYRODEX.Shared.Enum.AcademicOfficeType TypeId { get; set; }
    public bool IsActive { get; set; }
}
