/*
 * Encrypts a string asynchronously and returns the encrypted text as a string.
 */
namespace Allevik.Scoms.Shared.Interface
{
    public interface IEncryptionService
    {
        Task<string> EncryptAsync(string text);
    }
}
