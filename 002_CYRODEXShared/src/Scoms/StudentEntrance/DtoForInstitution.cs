namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class DtoForInstitution
{
    public short IId { get; set; }
    public string Name { get; set; }
}
