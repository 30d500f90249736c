using Xunit;

// The engine stand-in is one static world: the tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
