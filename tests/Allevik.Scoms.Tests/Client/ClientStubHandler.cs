/*
 * Lets client tests run without a network: clients from Client() send through this handler, which
 * records each request as method, path with query and any bearer token, then returns whatever the
 * given function builds.
 */
using System.Net;
using System.Text;

namespace Allevik.Scoms.Tests;

/// <summary>Answers every request with the given function and records what was sent.</summary>
internal sealed class ClientStubHandler(Func<HttpRequestMessage, HttpResponseMessage> respond) : HttpMessageHandler
{
    public List<string> Sent { get; } = [];

    public static HttpResponseMessage Json(HttpStatusCode status, string json) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    /// <summary>
    /// The base address ends in a slash, so relative request paths are added under it.
    /// </summary>
    public HttpClient Client() => new(this) { BaseAddress = new Uri("http://school.test/") };

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // TrimEnd removes the trailing space left when there is no Authorization header, giving
        // lines such as "GET /path".
        Sent.Add($"{request.Method} {request.RequestUri!.PathAndQuery} {request.Headers.Authorization?.Parameter}".TrimEnd());
        return Task.FromResult(respond(request));
    }
}
