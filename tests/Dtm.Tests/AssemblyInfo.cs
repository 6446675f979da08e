using Xunit;

// The frame's tests share the framework stand-in's static state (CoRoutine, Log): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
