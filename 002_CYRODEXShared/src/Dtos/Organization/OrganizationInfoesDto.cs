namespace CYRODEX.Shared.Dtos.Organization;

public class OrganizationInfoesDto
{
    public class OrganizationResponse
    {
    }
}
