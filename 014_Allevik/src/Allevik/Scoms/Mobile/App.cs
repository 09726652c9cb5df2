/*
 * Starts the mobile app with a single window showing a new MainPage.
 */
namespace Allevik.Scoms.Mobile;

public class App : Application
{
	protected override Window CreateWindow(IActivationState? activationState) => new(new MainPage());
}
