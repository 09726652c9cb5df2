// Stand-in for BlazorWebView's part on a device: MAUI's web view cannot run on this build, so this host
// serves the app's wwwroot at the site root, registers the app's own services (MauiProgram.ConfigureServices,
// which CreateMauiApp calls too) and renders Routes interactively in a browser (HostPage.razor).
// Start the API stand-in first (the app reads the client list from it at startup), then:
// dotnet run --project stubs/WebViewHost -- --urls http://127.0.0.1:5090
using Allevik.Scoms.Mobile;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui;
using WebViewHost;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

var builder = WebApplication.CreateBuilder(args);
// The app's wwwroot and the libraries' _content folders, in any environment.
builder.WebHost.UseStaticWebAssets();
// App name, platform and network, which the app reads from the device.
DeviceSettings.Use(builder.Configuration.GetSection("Device"));
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
// Registered after the Blazor services, as on a device after AddMauiBlazorWebView, so the app's own
// registrations (its AuthenticationStateProvider) are the ones resolved.
MauiProgram.ConfigureServices(builder);
// Authorization runs in the browser, in Routes' AuthorizeRouteView, as in the web view; the server
// endpoints only hand out the host page.
builder.Services.Configure<RouteOptions>(o => o.SuppressCheckForUnhandledSecurityMetadata = true);
// The app's Application and its window, as a device's MAUI host creates them (after the settings MainPage reads).
((IApplication)new App()).CreateWindow(null);

var app = builder.Build();
// The web view serves the app's wwwroot at the root of the page's address: css/app.css and the like.
app.Use((context, next) =>
{
    var path = "/_content/Allevik.Scoms.Mobile" + context.Request.Path;
    if (app.Environment.WebRootFileProvider.GetFileInfo(path).Exists)
    {
        context.Request.Path = path;
    }
    return next();
});
app.UseStaticFiles();
// The styles a device's web view ships with the app (package.json, installed by start.sh), under /lib.
var packages = Path.Combine(app.Environment.ContentRootPath, "node_modules");
if (Directory.Exists(packages))
{
    app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(packages), RequestPath = "/lib" });
}
app.UseRouting();
app.UseAntiforgery();
app.MapRazorComponents<HostPage>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(MauiProgram).Assembly, typeof(Allevik.Scoms.Auth.Pages.Login).Assembly);
// The device's camera: the code a tester shows it goes to the scanner page open on top of the app's window.
app.MapPost("/camera/barcode", (string code, BarcodeFormat format = BarcodeFormat.Code128) =>
    Camera.Show(new BarcodeResult(code, format)) ? Results.Accepted() : Results.NotFound("No scanner is open."));
app.Run();
