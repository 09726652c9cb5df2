namespace CYRODEX.Shared.GPS;

public class OverSpeedLogDto
{
}
