// The app keeps its settings and menus in static ScomsConfig members that screens and tests both set,
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allevik.Scoms.Tests
{
    internal static class WaitTimeout
    {
        // Screens wait on the in-process API and on each other's renders; a loaded build machine needs
        // more than bunit's default second for that.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Set() => Bunit.BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }
}
