using System.Reflection;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Runs the menu actions configured for a screen: an action names the screen's method to call
/// (Function) and the member that tells whether its button is disabled (Method).
/// </summary>
public static class ActionService
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Calls the component's parameterless method of that name and waits for it when it is
    /// asynchronous; a name the component does not have does nothing.
    /// </summary>
    public static async Task HandleActionClick(object component, string? function)
    {
        if (string.IsNullOrWhiteSpace(function)) return;
        if (component.GetType().GetMethod(function, Members, Type.EmptyTypes)?.Invoke(component, null) is Task task)
        {
            await task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reads the component's method or property of that name; the button is disabled only when it
    /// gives true, so no name or an unknown one leaves it enabled.
    /// </summary>
    public static bool DisableBtn(object component, string? method)
    {
        if (string.IsNullOrWhiteSpace(method)) return false;
        var type = component.GetType();
        var value = type.GetMethod(method, Members, Type.EmptyTypes)?.Invoke(component, null)
                    ?? type.GetProperty(method, Members)?.GetValue(component);
        return value is true;
    }
}
