namespace CYRODEX.Shared.GPS;

public class OverSpeedLogDto
{
    public DateTime Date { get; set; }
    public double? Speed { get; set; }
    public string Timestamp { get; set; }
}
