// The app's registries (RulesFactory, Images, Application.Current) are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
