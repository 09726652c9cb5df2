namespace CYRODEX.Shared.Accounting;

public class DashboardCbDto
{
}
