namespace CYRODEX.Shared.HRM;

public class DtoForStaffFA
{
}
