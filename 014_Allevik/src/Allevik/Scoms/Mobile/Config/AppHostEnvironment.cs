using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace Allevik.Scoms.Mobile.Config;

/// <summary>
/// The app's environment for screens written for the browser build that inject IWebAssemblyHostEnvironment
/// (the dues report): the host's environment name and the web view's base address.
/// </summary>
public sealed class AppHostEnvironment(string environment) : IWebAssemblyHostEnvironment
{
    public string Environment { get; } = environment;

    public string BaseAddress => "/";
}
