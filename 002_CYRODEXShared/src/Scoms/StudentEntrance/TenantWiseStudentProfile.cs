/*
 * Wraps a list of student entrance forms that stays null until assigned.
 */
namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class TenantWiseStudentProfile
{
    public List<DtoForStudentEntranceForm> StudentEntranceForms { get; set; }
}
