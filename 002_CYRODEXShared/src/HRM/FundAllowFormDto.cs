namespace CYRODEX.Shared.HRM;

public class FundAllowFormDto
{
    public bool IsPc { get; set; }
    public double AValue { get; set; }
    public bool Applicable { get; set; }
    public string Type { get; set; }
    public bool AllowTypes { get; set; }
    public int AccountId { get; set; }
    public int mUserId { get; set; }
    public DateTime mDate { get; set; }
    public string AccountNo { get; set; }
}
