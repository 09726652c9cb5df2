/*
 * Wraps a list of UserActivity records; the list is null until assigned.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserActivity
{
    public List<UserActivity> UserActivities { get; set; }
}
