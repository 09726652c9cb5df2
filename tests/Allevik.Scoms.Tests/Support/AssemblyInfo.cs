// The app keeps its settings and menus in static ScomsConfig members that screens and tests both set,
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
