using Xunit;

// The game, like Unity, runs on one thread: its card definitions and the engine are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
