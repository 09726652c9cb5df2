/*
 * Carries an access token and a refresh token as strings.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForTokenResponse
{
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
}
