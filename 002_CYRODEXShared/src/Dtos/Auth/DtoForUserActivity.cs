namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserActivity
{
    public string UserActivities { get; set; }
}
