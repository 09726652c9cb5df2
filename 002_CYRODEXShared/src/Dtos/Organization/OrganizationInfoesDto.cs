/*
 * An outer class with no members of its own; it only nests OrganizationResponse, which reports
 * whether a create succeeded along with a message.
 */
namespace CYRODEX.Shared.Dtos.Organization;

public class OrganizationInfoesDto
{
    public class OrganizationResponse
    {
        public bool IsCreateSuccessful { get; set; }
        public string Message { get; set; }
    }
}
