/*
 * Identifies who reports an issue, by string Id, Name and Email.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForIssueReporter
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
}
