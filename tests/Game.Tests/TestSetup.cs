using Xunit;

// The engine stand-in, Messenger and the singletons are process-wide, as in one Unity player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
