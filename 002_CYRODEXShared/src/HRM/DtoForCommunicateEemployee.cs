/*
 * Pairs a staff id with a display name, which is enough to list one employee.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForCommunicateEemployee
{
    public int StaffId { get; set; }
    public string DisplayName { get; set; }
}
