namespace CYRODEX.Shared.HRM;

public class FundAllowAcListDto
{
    public string Type { get; set; }
    public int AccountId { get; set; }
    public string Name { get; set; }
}
