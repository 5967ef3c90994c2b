// The program's singletons (ResourceManager, UserSettings) are used from one UI thread, so the
// tests run one at a time too.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
