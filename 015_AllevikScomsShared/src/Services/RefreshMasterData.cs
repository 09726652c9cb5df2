namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Scoped service the layout takes for refreshing the cached master data; the layout calls none of
/// its members yet, so it holds none.
/// </summary>
public class RefreshMasterData
{
}
