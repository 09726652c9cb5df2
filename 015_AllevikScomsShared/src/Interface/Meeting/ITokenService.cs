/*
 * Contract to exchange an authorization code for a token for a staff member, and to connect that
 * member's Zoom account, which returns a nullable string.
 */
using CYRODEX.Shared.Meeting;

namespace Allevik.Scoms.Shared.Interface.Meeting;

public interface ITokenService
{
    Task<DtoForTokenResponse?> GetTokenAsync(string authorizationCode, int staffId);
    Task<string?> ConnectZoomAccountAsync(int staffId);
}
