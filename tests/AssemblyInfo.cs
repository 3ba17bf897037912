using Xunit;

// The product keeps process-wide singletons and one data folder per process: no parallel tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
