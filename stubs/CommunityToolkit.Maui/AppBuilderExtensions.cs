// Stand-in for the CommunityToolkit.Maui package, which is not served here: the builder extension
// that registers the toolkit's services.
using CommunityToolkit.Maui.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
    {
        builder.Services.TryAddSingleton<IFileSaver>(FileSaver.Default);
        return builder;
    }
}
