using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// The product the signed-in app runs as.
/// </summary>
public static class ProductHelper
{
    /// <summary>
    /// The organisation's sign-in answer names no product, so this is the app's configured one.
    /// </summary>
    public static string? GetCurrentProductId(DtosForOrgnAuthResponse authResponse) => ScomsConfig.CurrentProductId;
}
