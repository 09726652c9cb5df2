namespace CYRODEX.Shared.Dtos.Auth;

public class StaffSearchResponse
{
}
