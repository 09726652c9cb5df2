// Stand-in for the Microsoft.AspNetCore.Components.WebView.Maui package, which is not served here:
// MAUI's web view cannot run on this build, so the control only holds the host page and the root
// components that its page declares; a separate host serves the page and renders them.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebView : View
{
    public static readonly BindableProperty HostPageProperty =
        BindableProperty.Create(nameof(HostPage), typeof(string), typeof(BlazorWebView));

    public string? HostPage
    {
        get => (string?)GetValue(HostPageProperty);
        set => SetValue(HostPageProperty, value);
    }

    public RootComponentsCollection RootComponents { get; } = new();
}

public class RootComponentsCollection : ObservableCollection<RootComponent>
{
}

public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }
}
