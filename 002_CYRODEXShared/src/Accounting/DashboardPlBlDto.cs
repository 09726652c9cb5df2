namespace CYRODEX.Shared.Accounting;

public class DashboardPlBlDto
{
}
