namespace CYRODEX.Shared.GPS;

public class GpsOverviewDto
{
}
