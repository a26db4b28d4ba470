using Xunit;

// The text screen and the app's statics are one per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
