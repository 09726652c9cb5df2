// Stand-in for the Microsoft.AspNetCore.Components.WebView.Maui package, which is not served here:
// the web view's own services are not registered, since the host that renders the root components
// brings the Blazor services it runs them with.
namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services;
}
