/*
 * Single-method contract that returns client information as a nullable DTO, so callers must handle
 * null.
 */
using Allevik.Scoms.Shared.Dtos.ClientInfoDetector;

namespace Allevik.Scoms.Shared.Interface.ClientInfoDetector;

public interface IClientInfoDetector
{
   Task<ClientInfoDetectorDto?> GetClientInfoAsync();
}
