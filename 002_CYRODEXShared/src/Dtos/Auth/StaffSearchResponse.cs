namespace CYRODEX.Shared.Dtos.Auth;

public class StaffSearchResponse
{
    public string PhotoUrl { get; set; }
    public string FullName { get; set; }
    public int Id { get; set; }
}
