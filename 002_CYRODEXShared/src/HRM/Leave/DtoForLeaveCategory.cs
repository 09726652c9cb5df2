namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveCategory
{
}
