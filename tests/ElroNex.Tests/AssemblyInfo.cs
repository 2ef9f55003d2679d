using Xunit;

// The program keeps its settings, its links and the chip stand-in in process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
