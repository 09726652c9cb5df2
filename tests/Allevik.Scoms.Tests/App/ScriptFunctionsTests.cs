using System.Text.RegularExpressions;

namespace Allevik.Scoms.Tests;

/// <summary>The JavaScript functions that the tree's C# and Razor code invokes, against those the app's page defines.</summary>
public class ScriptFunctionsTests
{
    // A call on an IJSRuntime, its name a literal or a string constant, the call possibly spread over lines.
    private static readonly Regex Call = new(@"\w*[Rr]untime!?\s*\.\s*Invoke(?:Void)?Async\s*(?:<[^()]*?>)?\s*\(\s*(?:""(?<name>[^""]+)""|(?<constant>[A-Za-z_]\w*)\s*[,)])");
    // The browser's own objects and functions that the code calls.
    private static readonly string[] Browser = ["history", "URL", "navigator", "localStorage", "sessionStorage", "open"];

    [Fact]
    public void EveryInvokedFunctionIsDefinedByThePagesScripts()
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Allevik.Scoms.sln"))) root = root.Parent!;
        var wwwroot = Path.Combine(root.FullName, "014_Allevik", "wwwroot");
        // The app's scripts, its page, and the host stand-in's page that plays the device's.
        var scripts = string.Join("\n", Directory.GetFiles(wwwroot, "*.js", SearchOption.AllDirectories).Append(Path.Combine(wwwroot, "index.html"))
            .Append(Path.Combine(root.FullName, "stubs", "WebViewHost", "HostPage.razor")).Select(File.ReadAllText));

        var invoked = new SortedSet<string>();
        foreach (var file in root.EnumerateFiles("*.*", SearchOption.AllDirectories).Where(f => f.Extension is ".cs" or ".razor"
                     && !Regex.IsMatch(Path.GetRelativePath(root.FullName, f.FullName), @"(^|[\\/])(bin|obj|tests|node_modules)[\\/]")))
        {
            var code = File.ReadAllText(file.FullName);
            foreach (Match m in Call.Matches(code))
            {
                var name = m.Groups["name"].Success ? m.Groups["name"].Value
                    : Regex.Match(code, $@"const\s+string\s+{m.Groups["constant"].Value}\s*=\s*""([^""]+)""").Groups[1].Value;
                if (name.Length > 0) invoked.Add(name);
            }
        }

        Assert.Contains("generateBarCode", invoked);
        Assert.Contains("QuillFunctions.createQuill", invoked);
        var missing = invoked.Where(name => !Defines(scripts, name)).ToList();
        Assert.True(missing.Count == 0, "Not defined by the page's scripts: " + string.Join(", ", missing));
    }

    private static bool Defines(string scripts, string name)
    {
        var parts = (name.StartsWith("window.") ? name["window.".Length..] : name).Split('.');
        if (Browser.Contains(parts[0])) return true;
        var head = Regex.Escape(parts[0]);
        // window.name = ..., a global function, or a name of a list that is put on window one by one.
        var definition = Regex.Match(scripts, $@"window\.{head}\s*=\s*|\bfunction\s+{head}\s*\(|'{head}'[^\]]*\]\.forEach\(\s*\w+\s*=>\s*window\[");
        if (!definition.Success) return false;
        if (parts.Length == 1) return true;
        // A member: a proxy answers every member; an object literal names it as a method or a property.
        var rest = scripts[(definition.Index + definition.Length)..];
        if (rest.StartsWith("new Proxy")) return true;
        if (!rest.StartsWith('{')) return false;
        int depth = 0, end = 0;
        do depth += rest[end] == '{' ? 1 : rest[end] == '}' ? -1 : 0; while (depth > 0 && ++end < rest.Length);
        return Regex.IsMatch(rest[..end], $@"\b{Regex.Escape(parts[1])}\s*[(:]");
    }
}
