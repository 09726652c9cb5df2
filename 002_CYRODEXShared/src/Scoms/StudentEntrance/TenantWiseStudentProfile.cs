namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class TenantWiseStudentProfile
{
    public string StudentEntranceForms { get; set; }
}
