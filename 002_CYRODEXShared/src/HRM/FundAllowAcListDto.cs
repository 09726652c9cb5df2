/*
 * Lists one account by its short id, its name and its type text.
 */
namespace CYRODEX.Shared.HRM;

public class FundAllowAcListDto
{
    public string Type { get; set; }
    public short AccountId { get; set; }
    public string Name { get; set; }
}
