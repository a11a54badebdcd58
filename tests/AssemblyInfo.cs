using Xunit;

//the engine stand-in, CompetitionManager and ShareList keep static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]
