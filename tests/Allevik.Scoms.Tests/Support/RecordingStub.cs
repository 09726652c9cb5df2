using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>A service for a screen under test: records each call and answers from <see cref="Results"/> by method
/// name, else with an empty list (or null), as a Task or a ValueTask.</summary>
public class RecordingStub : DispatchProxy
{
    public Dictionary<string, object> Results { get; } = [];
    public List<(string Name, object?[] Args)> Calls { get; } = [];

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        Calls.Add((method!.Name, args ?? []));
        var type = method.ReturnType;
        if (!type.IsGenericType) return type == typeof(Task) ? Task.CompletedTask : null;
        var result = type.GetGenericArguments()[0];
        var value = Results.TryGetValue(method.Name, out var given) ? given : result.IsGenericType && !result.IsInterface ? Activator.CreateInstance(result) : null;
        if (type.GetGenericTypeDefinition() == typeof(ValueTask<>)) return value is null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, value);
        return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, [value]);
    }

    /// <summary>Registers a recording <typeparamref name="T"/> and returns its recorder.</summary>
    public static RecordingStub Add<T>(IServiceCollection services, Action<RecordingStub>? setup = null) where T : class
    {
        var proxy = DispatchProxy.Create<T, RecordingStub>();
        var stub = (RecordingStub)(object)proxy;
        setup?.Invoke(stub);
        services.AddSingleton(proxy);
        return stub;
    }
}
