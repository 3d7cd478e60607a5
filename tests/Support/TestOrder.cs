using Xunit;

// The tests share this machine's program runs, devices folders and the program's settings file:
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
