/*
 * Declares three parameterless async screen share operations, each returning a plain Task.
 */
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Interface.ScreenShare;

public interface IScreenShareService
{
    Task StartScreenShareAsync();

    Task ReceiveScreenShareAsync();
    
    Task ScreenShareAndPreview();
}
