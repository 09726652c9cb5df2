/*
 * Encrypts text through JavaScript interop by sending a fixed PEM public key and the plain text to
 * rsaEncryption.encrypt, then returning whatever string that function gives back.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services
{
    public class EncryptionService : IEncryptionService
    {
        private IJSRuntime jsRuntime { get; set; }

        /// <summary>
        /// The key text is kept verbatim, with its leading line break and indentation, and the same
        /// text is sent on every call, so any trimming of that whitespace is left to the JavaScript
        /// side.
        /// </summary>
        private const string PublicKeyPem = @"
    -----BEGIN PUBLIC KEY-----
    MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEA0AxVKZSI1zucJZ8PKlRYWZNRPeu3ZHSQ0DB/fSHv/5MXPNODNrM4BLhjWCUwmlMkWd+hWzEijmNN5S7XpETxSfafVgRV+WCYAnVemvvY9orEh3PwrPX5b3fnvb0uobBfnzLM+VFIunf5GhwjklTt2KzuhVTkJ6DJDJJPWMMjLBUKInHGhrqnM4JlN6KcYak/YeV/tZJivKe9YQzA6Z7SN9fItnKhPMRTxnGI0QH4Us1kLWHdpB5YZFbZfBXzL3b/uBJ1ayO+DtYvvLHpiXd8JB2/68wtjpdR25TavJwIw+A2BJVcSJY5C52CBSGkS0R81fTqUlAovONUgSZ+Ossjz7TElyautZ3tAO8uV9ze3zeIdpurHrEf6xG2crEuItX+YPZxAU2s12t6aWUiMvSNPffHQvPuj/omSpXua6GLKkXSA/cyUTBHnAkmLoY53nBaahi0VolTCvFxDoTXjRhNVvR7QijNSFAfBSq/zE/XwqxIQ2IjlTE0L3/4KjHa4zv5mbzrzNvS0W7QsL7MugNhEPslE+QhZ2EoZYqccfvvnKnMFCxd6PCSBU7ZW0f0mFn8YrlWHNjXGe6EJtPN/23+H6sHlQ6Wa1SE5LHH/v2SUQOM5Qcw3AuI6FJbT53jKZU7asPc9WIZGo1zQvJ5yRMuc4FUgzmNpvTvBOeJ54mKSWkCAwEAAQ==
    -----END PUBLIC KEY-----
";

public EncryptionService(IJSRuntime jsRuntime)
    {
        this.jsRuntime = jsRuntime;
    }
    public async Task<string> EncryptAsync(string text)
    {
        // ConfigureAwait(false) lets the continuation run without returning to the captured
        // context.
        var result = await jsRuntime.InvokeAsync<string>("rsaEncryption.encrypt", PublicKeyPem, text).ConfigureAwait(false);
        return result;
    }
}
}
