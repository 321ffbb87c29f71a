using Xunit;

// The engine stand-in, the facade and the Lua state are process-wide, as in the player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
