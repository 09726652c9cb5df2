namespace CYRODEX.Shared.Accounting;

public class DashboardFeesDto
{
}
