/*
 * Checks how the toast service registered by AddNEAPESUI routes its messages. Warnings and errors
 * become dismissible alert elements inside a rendered CYRODEXAlertContainer. Success messages, and
 * any call made with useAlertContainer false, go out as JS interop calls that carry a timeout.
 * Each test renders the container first and then resolves IToastService from the same provider, so
 * the container and the test talk to one service instance.
 */
using Bunit;
using CYRODEX.UI.Components.Components.Alert;
using CYRODEX.UI.Components.Extensions;
using CYRODEX.UI.Components.Interface;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class ToastServiceTests : BunitContext
{
    public ToastServiceTests()
    {
        Services.AddNEAPESUI();
        // Loose mode lets the service's script calls complete without a setup for each identifier;
        // they are recorded instead of failing the test.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void WarningsAndErrorsAreRenderedInTheAlertContainerAndCloseOnClick()
    {
        var container = Render<CYRODEXAlertContainer>();
        var toast = Services.GetRequiredService<IToastService>();

        toast.ShowWarning("Fee is due");
        toast.ShowError("Save failed");

        var alerts = container.FindAll("div[role=alert]");
        Assert.Equal(2, alerts.Count);
        Assert.Contains("alert-warning", alerts.Single(a => a.TextContent.Contains("Fee is due")).ClassName);
        Assert.Contains("alert-danger", alerts.Single(a => a.TextContent.Contains("Save failed")).ClassName);

        // Clicking the first close button removes only that alert, so exactly one of the two
        // remains.
        container.FindAll("button.close")[0].Click();
        Assert.Single(container.FindAll("div[role=alert]"));
    }

    [Fact]
    public void SuccessAndScriptToastsGoToScriptWithTheDefaultTimeout()
    {
        var container = Render<CYRODEXAlertContainer>();
        var toast = Services.GetRequiredService<IToastService>();

        // The service calls script in the background, so each call arrives a moment later (one at a time:
        // bunit's record of calls is not thread-safe).
        toast.ShowSuccess("Saved");
        Assert.True(SpinWait.SpinUntil(() => JSInterop.Invocations.Count == 1, TimeSpan.FromSeconds(5)));
        toast.ShowError("Offline", useAlertContainer: false, timeout: 2000);
        Assert.True(SpinWait.SpinUntil(() => JSInterop.Invocations.Count == 2, TimeSpan.FromSeconds(5)));
        // No timeout was passed for the success toast, so 5000 is the service's own value; the
        // error call passes 2000 explicitly and gets it back unchanged.
        Assert.Equal(new object[] { "Saved", 5000 }, JSInterop.VerifyInvoke("showSuccess").Arguments);
        Assert.Equal(new object[] { "Offline", 2000 }, JSInterop.VerifyInvoke("showError").Arguments);
        // Neither message was rendered in the container, even though it is on the page.
        Assert.Empty(container.FindAll("div[role=alert]"));
    }
}
