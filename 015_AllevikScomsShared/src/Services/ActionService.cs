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
    /// Calls the component's method of that name that takes the row, for an action on one row of a list,
    /// and waits for it when it is asynchronous; a name the component does not have does nothing.
    /// </summary>
    public static async Task HandleActionClick(object component, string? function, object? item)
    {
        if (string.IsNullOrWhiteSpace(function)) return;
        var target = component.GetType().GetMethods(Members)
            .FirstOrDefault(m => m.Name == function && m.GetParameters().Length == 1
                                 && (item is null || m.GetParameters()[0].ParameterType.IsInstanceOfType(item)));
        if (target?.Invoke(component, new[] { item }) is Task task)
        {
            await task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// For an action on one row: calls the component's method of that name with the row's teacher name and
    /// approval status; without such a method it reads the member as <see cref="DisableBtn(object, string?)"/> does.
    /// </summary>
    public static bool DisableBtn(object component, string? method, string? teacherName, string? approvalStatus)
    {
        if (string.IsNullOrWhiteSpace(method)) return false;
        var target = component.GetType().GetMethod(method, Members, new[] { typeof(string), typeof(string) });
        return target is null ? DisableBtn(component, method) : target.Invoke(component, new object?[] { teacherName, approvalStatus }) is true;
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
