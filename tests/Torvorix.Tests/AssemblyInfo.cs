using Xunit;

// The tests share the registry, the database and libgdiplus, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
