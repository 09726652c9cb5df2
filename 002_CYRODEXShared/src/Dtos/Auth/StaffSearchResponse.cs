/*
 * A staff search hit that adds a type, photo URL, full name and integer Id to SearchResult.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class StaffSearchResponse : CYRODEX.Shared.Scoms.SearchResult
{
    public string Type { get; set; }
    public string PhotoUrl { get; set; }
    public string FullName { get; set; }
    public int Id { get; set; }
}
